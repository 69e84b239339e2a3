/*
 * Push notification kind serialized by data contract; CustomNotification is zero and so is the
 * value of an unset field.
 */
using System.Runtime.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models {
	[DataContract]
	public enum PushNotificationType {
		/// <summary>
		/// CustomNotification
		/// </summary>
		[EnumMember]
		CustomNotification = 0,

		/// <summary>
		/// BroadcastNotification
		/// </summary>
		[EnumMember]
		BroadcastNotification = 1,
	}
}
