/*
 * Network interface kinds for requests, serialized by data contract, with explicit values numbered
 * consecutively from 0 to 27, none skipped or repeated.
 */
using System.Runtime.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models.Requests {
	/// <summary>
	/// Specifies the types of network interfaces made available by a computer system.
	/// </summary>
	[DataContract]
	public enum EnumNetworkInterfaceType {
		/// <summary>
		/// Zero, so an unset field reads None rather than Unknown.
		/// </summary>
		[EnumMember]
		None = 0,
		[EnumMember]
		Wireless80211 = 1,
		[EnumMember]
		MobileBroadbandGsm = 2,
		[EnumMember]
		MobileBroadbandCdma = 3,
		[EnumMember]
		Ethernet = 4,
		[EnumMember]
		AsymmetricDsl = 5,
		[EnumMember]
		Atm = 6,
		[EnumMember]
		BasicIsdn = 7,
		[EnumMember]
		Ethernet3Megabit = 8,
		[EnumMember]
		FastEthernetFx = 9,
		[EnumMember]
		FastEthernetT = 10,
		[EnumMember]
		Fddi = 11,
		[EnumMember]
		GenericModem = 12,
		[EnumMember]
		GigabitEthernet = 13,
		[EnumMember]
		HighPerformanceSerialBus = 14,
		[EnumMember]
		IPOverAtm = 15,
		[EnumMember]
		Isdn = 16,
		[EnumMember]
		Loopback = 17,
		[EnumMember]
		MultiRateSymmetricDsl = 18,
		[EnumMember]
		Ppp = 19,
		[EnumMember]
		PrimaryIsdn = 20,
		[EnumMember]
		RateAdaptDsl = 21,
		[EnumMember]
		Slip = 22,
		[EnumMember]
		SymmetricDsl = 23,
		[EnumMember]
		TokenRing = 24,
		[EnumMember]
		Tunnel = 25,
		/// <summary>
		/// Unknown is 26, not zero; a default value is None, so the two stay distinct values.
		/// </summary>
		[EnumMember]
		Unknown = 26,
		[EnumMember]
		VeryHighSpeedDsl = 27
	}
}
