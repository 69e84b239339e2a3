using DraneNo.WindowsPhone8.Model.REST;
using System.Runtime.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models {
	/// <summary>
	/// The numeric values come from the feed data and are fixed, so members are never renumbered.
	/// New kinds take the next free number after 16.
	/// </summary>
	[DataContract]
	public enum EnumMyFeedEventType {

		/// <summary>
		/// Marked as the default value, so a feed event whose type is not known here maps to
		/// Unknown rather than failing.
		/// </summary>
		[EnumMember]
		[DefaultEnumValue]
		Unknown = 0,

		/// <summary>
		/// Append app(个人推荐)
		/// </summary>
		[EnumMember]
		AppendApp = 1,

		/// <summary>
		/// Thank list(赞应用列表)
		/// </summary>
		[EnumMember]
		ThankList = 2,

		/// <summary>
		/// Follow user(关注用户)
		/// </summary>
		[EnumMember]
		FollowUser = 3,

		/// <summary>
		/// Follow or Default list(关注App列表, 默认App列表)
		/// </summary>
		[EnumMember]
		FollowAppList = 4,

		/// <summary>
		/// Featured apps(精选App类型)
		/// </summary>
		[EnumMember]
		FeaturedApps = 5,

		/// <summary>
		/// Featured applists(精选App列表类型)
		/// </summary>
		[EnumMember]
		FeaturedAppLists = 6,

		/// <summary>
		/// Featured users(精选用户类型)
		/// </summary>
		[EnumMember]
		FeaturedUsers = 7,

		/// <summary>
		/// Leaderboard apps(排行榜App类型)
		/// </summary>
		[EnumMember]
		LeaderboardApps = 8,

		/// <summary>
		/// Leaderboard applists(排行榜App列表类型)
		/// </summary>
		[EnumMember]
		LeaderboardAppLists = 9,

		/// <summary>
		/// Leaderboard users(排行榜用户类型)
		/// </summary>
		[EnumMember]
		LeaderboardUsers = 10,

		/// <summary>
		/// Find my friends(好友会过来，欢迎加入) 
		/// </summary>
		[EnumMember]
		FindFriends = 11,

		/// <summary>
		/// Comment(自建的推送) - Community type
		/// </summary>
		[EnumMember]
		Comment = 12,

		/// <summary>
		/// User moderation(审核)
		/// </summary>
		[EnumMember]
		UserModeration = 13,

		/// <summary>
		/// Applist moderation(审核)
		/// </summary>
		[EnumMember]
		AppListModeration = 14,

		/// <summary>
		/// Item liked
		/// </summary>
		[EnumMember]
		AppListItemLiked = 15,

		/// <summary>
		/// Users worth following
		/// </summary>
		[EnumMember]
		UsersWorthFollowing = 16,
	}
}
