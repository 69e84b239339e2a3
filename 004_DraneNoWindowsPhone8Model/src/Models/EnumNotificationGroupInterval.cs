/*
 * Notification grouping interval; Unknown is zero and marked default, Day is 2 and Week is 1.
 */
using DraneNo.WindowsPhone8.Model.REST;
using System.Runtime.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models {
	[DataContract]
	public enum EnumNotificationGroupInterval {
		[EnumMember]
		[DefaultEnumValue]
		Unknown = 0,

		[EnumMember]
		Day = 2,

		[EnumMember]
		Week = 1,
	}

}
