using System.Runtime.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models {
	/// <summary>
	/// Status values 0 to 3 are fixed explicitly. A zero-initialized value reads as Pending.
	/// </summary>
	[DataContract]
	public enum PushNotificationStatus {
		/// <summary>
		/// Pending
		/// </summary>
		[EnumMember]
		Pending = 0,

		/// <summary>
		/// Sent
		/// </summary>
		[EnumMember]
		Sent = 1,

		/// <summary>
		/// Failed
		/// </summary>
		[EnumMember]
		Failed = 2,

		/// <summary>
		/// Rejected
		/// </summary>
		[EnumMember]
		Rejected = 3,
	}
}
