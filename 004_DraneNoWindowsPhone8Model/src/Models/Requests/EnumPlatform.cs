using System;
using System.Runtime.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models.Requests {

	/// <summary>
	/// Platform is a bitwise value, it is able to provide combined value of any web and client platforms.
	/// </summary>
	[DataContract]
	[Flags]
	public enum EnumPlatform : long {
		/// <summary>
		/// Web is 0, so combining it with other flags adds no bits and it cannot be detected inside
		/// a combination.
		/// </summary>
		[EnumMember]
		Web = 0,
		[EnumMember]
		iPhone = 2,
		[EnumMember]
		iPadAvailable = 4,
		[EnumMember]
		iPad = 8,
		[EnumMember]
		Android = 16,
		[EnumMember]
		Windows8_x86 = 32,
		[EnumMember]
		Windows8_x64 = 64,
		[EnumMember]
		Windows8_ARM = 128,
		[EnumMember]
		WP70 = 256,
		[EnumMember]
		WP71 = 512,
		[EnumMember]
		[CommonPlatform]
		WP80 = 1024,
		[EnumMember]
		WP81 = 2048,
		/// <summary>
		/// WP80 | WP81 gives 1024 + 2048 = 3072.
		/// </summary>
		[EnumMember]
		[CommonPlatform]
		WP8 = WP80 | WP81,
		/// <summary>
		/// WP7 uses bit 1, separate from the bits of WP70 (256) and WP71 (512).
		/// </summary>
		[EnumMember]
		[CommonPlatform]
		WP7 = 1,
		/// <summary>
		/// 32 + 64 + 128 = 224.
		/// </summary>
		[EnumMember]
		[CommonPlatform]
		Windows8 = Windows8_x64 | Windows8_ARM | Windows8_x86,
		/// <summary>
		/// 2 + 4 + 8 = 14.
		/// </summary>
		[EnumMember]
		[CommonPlatform]
		iOS = iPhone | iPadAvailable | iPad,
		/// <summary>
		/// 1 + 2 + 4 + 8 + 0 = 15. This value has no Windows 8 or WP8 bits.
		/// </summary>
		[EnumMember]
		CMS = WP7 | iPhone | iPadAvailable | iPad | Web
	}
}
