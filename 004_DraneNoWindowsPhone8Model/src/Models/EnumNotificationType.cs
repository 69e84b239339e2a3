/*
 * Notification categories serialized by data contract; Unknown is zero and carries the
 * default-value marker, and the other seven kinds are numbered 1 to 7.
 */
using System.Runtime.Serialization;
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models {
	[DataContract]
	public enum EnumNotificationType {
		[EnumMember]
		[DefaultEnumValue]
		Unknown = 0,
		[EnumMember]
		ThankList = 1,

		[EnumMember]
		FollowUser = 2,

		[EnumMember]
		FollowAppList = 3,

		[EnumMember]
		Comment = 4,

		[EnumMember]
		UserModeration = 5,

		[EnumMember]
		AppListModeration = 6,

		[EnumMember]
		AppListItemLiked = 7,
	}

}
