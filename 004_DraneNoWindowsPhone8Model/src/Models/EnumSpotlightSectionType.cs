/*
 * Section kinds for a spotlight view, serialized by data contract; Unknown is zero and carries the
 * default-value marker.
 */
using DraneNo.WindowsPhone8.Model.REST;
using System.Runtime.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models {
	[DataContract]
	public enum EnumSpotlightSectionType {
		/// <summary>
		/// Default value
		/// </summary>
		[EnumMember]
		[DefaultEnumValue]
		Unknown = 0,

		[EnumMember]
		TopApps = 1,

		[EnumMember]
		RisingStars = 2,

		[EnumMember]
		Featured = 3,
	}
}
