/*
 * Gender values serialized by data contract; Male is zero, so an unset field reads Male.
 */
using System.Runtime.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models {
	[DataContract]
	public enum EnumGender {
		[EnumMember] Male = 0,
		[EnumMember]Female = 1
	}
}
