/*
 * Moderation state; PendingOrRejected is its own value 3, not a bit combination.
 */
using System.Runtime.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models {
	[DataContract]
	public enum ModerationStatus {
		[EnumMember]
		Pending = 0,

		[EnumMember]
		Accepted = 1,

		[EnumMember]
		Rejected = 2,

		[EnumMember]
		PendingOrRejected = 3,
	}
}
