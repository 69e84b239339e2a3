using System;
using System.Runtime.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models {
	/// <summary>
	/// A flags set whose values are powers of two, so several categories can be combined in one
	/// value. For example, Games | Social is 5. None is 0 and means no bits are set. Music and
	/// Video carry the same store category string, so reading from that string cannot tell them
	/// apart.
	/// </summary>
	[DataContract]
	[Flags]
	public enum EnumAppCategory {
		/// <summary>0
		/// None
		/// </summary>
		[EnumMember]
		None = 0,

		/// <summary>1
		/// Games
		/// </summary>
		[EnumMember]//Games
		[WP8AppCategory("windowsphone.Games")]
		Games = 1,

		/// <summary>2
		/// Productivity
		/// </summary>
		[EnumMember]//ToolsAndProductivity
		[WP8AppCategory("windowsphone.ToolsAndProductivity")]
		Productivity = 2,

		/// <summary>4
		/// Social
		/// </summary>
		[EnumMember] // Social
		[WP8AppCategory("windowsphone.Social")]
		Social = 4,

		/// <summary>8
		/// Music
		/// </summary>
		[EnumMember]//MusicAndVideo
		[WP8AppCategory("windowsphone.MusicAndVideo")]
		Music = 8,

		/// <summary>16
		/// Video
		/// </summary>
		[EnumMember]//MusicAndVideo
		[WP8AppCategory("windowsphone.MusicAndVideo")]
		Video = 16,

		/// <summary>32
		/// Travel
		/// </summary>
		[EnumMember] // Travel
		[WP8AppCategory("windowsphone.Travel")]
		Travel = 32,

		/// <summary>64
		/// Photo
		/// </summary>
		[EnumMember] // Photo
		[WP8AppCategory("windowsphone.Photo")]
		Photo = 64,
	}
}
