/*
 * Notification delivery medium with implicit values: Push is 0 and marked default, InApp is 1.
 */
using System.Runtime.Serialization;
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models {
	[DataContract]
	public enum EnumNotificationMedium {
		/// <summary>
		/// For push notification
		/// </summary>
		[EnumMember]
		[DefaultEnumValue]
		Push,

		[EnumMember]
		InApp,
	}

}
