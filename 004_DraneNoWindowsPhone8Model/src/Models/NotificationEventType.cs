/*
 * Event kinds numbered from zero with no Unknown member, so a default-initialized field reads
 * AppendApp.
 */
using System.Runtime.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models {
	[DataContract]
	public enum NotificationEventType {

		[EnumMember]
		AppendApp = 0,

		[EnumMember]
		FollowAppList = 1,

		[EnumMember]
		FollowUser = 2,

		[EnumMember]
		Thank = 3,

		[EnumMember]
		Recommend = 4,

		[EnumMember]
		Relist = 5,
	}
}
