/*
 * Tile sizes with implicit values 0 to 2 in declaration order.
 */
using System.Runtime.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models {
	[DataContract]
	public enum EnumTileSize {
		[EnumMember]
		Small,	//173x187
		[EnumMember]
		Square,	//210x210
		[EnumMember]
		Wide	//432x210
	}
}
