using System.Runtime.Serialization;
namespace DraneNo.WindowsPhone8.Model.Models
{
	/// <summary>
	/// Serialized as its position number, so new members go at the end to keep the numbers 0 to 2
	/// stable.
	/// </summary>
	[DataContract]
	public enum ActivityDetailType	{
		/// <summary> 0
		/// 	AppList 
		///  </summary>
		[EnumMember]
		AppList	,

		/// <summary> 1
		/// 	FollowedUser 
		///  </summary>
		[EnumMember]
		FollowedUser	,

		/// <summary> 2
		/// 	Application 
		///  </summary>
		[EnumMember]
		Application		
	}
}
