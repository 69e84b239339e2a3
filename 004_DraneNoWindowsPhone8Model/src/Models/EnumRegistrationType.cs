/*
 * Account origin for a user, serialized by data contract; Unknown is zero but, unlike several
 * neighbouring enums, carries no default-value marker.
 */
using System.Runtime.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models {
	[DataContract]
	public enum EnumRegistrationType {
		[EnumMember]
		Unknown = 0,

		[EnumMember]
		FacebookUser = 1,

		[EnumMember]
		EmailUser = 2,

		[EnumMember]
		DraneNoUser = 3,

		[EnumMember]
		TwitterUser = 4,

		[EnumMember]
		Anonymous = 5,

		[EnumMember]
		LocalCompanionUser = 6,

		[EnumMember]
		GlobalCompanionUser = 7,
	}
}
