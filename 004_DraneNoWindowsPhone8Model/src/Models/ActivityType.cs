using System.Runtime.Serialization;
namespace DraneNo.WindowsPhone8.Model.Models
{
	/// <summary>
	/// Each member's number is fixed by its position from 0; inserting or reordering members
	/// changes what stored or sent values mean.
	/// </summary>
	[DataContract]
	public enum ActivityType	{
		/// <summary> 0
		/// 	ThankList 
		///  </summary>
		[EnumMember]
		ThankList	,

		/// <summary> 1
		/// 	FollowUser 
		///  </summary>
		[EnumMember]
		FollowUser	,

		/// <summary> 2
		/// 	FollowList 
		///  </summary>
		[EnumMember]
		FollowList	,

		/// <summary> 3
		/// 	CreateAppList 
		///  </summary>
		[EnumMember]
		CreateAppList	,

		/// <summary> 4
		/// 	AppendAppToAppList 
		///  </summary>
		[EnumMember]
		AppendAppToAppList	,

		/// <summary> 5
		/// 	RemoveAppFromAppList 
		///  </summary>
		[EnumMember]
		RemoveAppFromAppList	,

		/// <summary> 6
		/// 	DeleteAppList 
		///  </summary>
		[EnumMember]
		DeleteAppList	,

		/// <summary> 7
		/// 	UnfollowList 
		///  </summary>
		[EnumMember]
		UnfollowList	,

		/// <summary> 8
		/// 	UnfollowUser 
		///  </summary>
		[EnumMember]
		UnfollowUser	,

		/// <summary> 9
		/// 	UnthankList 
		///  </summary>
		[EnumMember]
		UnthankList		
	}
}
