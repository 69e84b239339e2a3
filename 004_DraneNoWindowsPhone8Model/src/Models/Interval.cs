using System.Runtime.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models {
	/// <summary>
	/// Time ranges for lists, with fixed values 0 to 4. Trending and Official are also selected
	/// through this enum.
	/// </summary>
	[DataContract]
	public enum Interval {
		/// <summary>
		/// 0
		/// AllTime
		/// </summary>
		[EnumMember]
		AllTime = 0,

		/// <summary>
		/// 1
		/// LastMonth
		/// </summary>
		[EnumMember]
		LastMonth = 1,

		/// <summary>
		/// 2
		/// LastWeek
		/// </summary>
		[EnumMember]
		LastWeek = 2,

		/// <summary>
		/// 3
		/// Trending
		/// </summary>
		[EnumMember]
		Trending = 3,

		/// <summary>
		/// 4
		/// Official
		/// </summary>
		[EnumMember]
		Official = 4,
	}

}
