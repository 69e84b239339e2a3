/*
 * Screen resolutions with implicit values: WVGA 0, WXGA 1, HD720p 2.
 */
using System.Runtime.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models {
	[DataContract]
	public enum ScreenSize {
		[EnumMember]
		WVGA,
		[EnumMember]
		WXGA,
		[EnumMember]
		HD720p,
	}

}
