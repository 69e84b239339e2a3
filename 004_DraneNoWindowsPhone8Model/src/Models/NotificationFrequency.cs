/*
 * Notification frequency; Disabled is zero, so an unset field means disabled.
 */
using System.Runtime.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models {
	[DataContract]
	public enum NotificationFrequency {
		[EnumMember]
		Disabled = 0,
		[EnumMember]
		Aggregated = 1,
		[EnumMember]
		Weekly = 2,
	}
}
