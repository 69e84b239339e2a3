using System.Runtime.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models.Requests {
	/// <summary>
	/// Explicit numbers 0 to 7. None is 4, not 0, so a zero value means WP7Marketplace.
	/// </summary>
	[DataContract]
	public enum EnumMarket {
		/// <summary>
		/// 0
		/// </summary>
		[EnumMember]
		WP7Marketplace = 0,

		/// <summary>
		/// 1
		/// </summary>
		[EnumMember]
		AndroidMarket = 1,

		/// <summary>
		/// 2
		/// </summary>
		[EnumMember]
		AppStore = 2,

		/// <summary>
		/// 3
		/// </summary>
		[EnumMember]
		Mixed = 3,

		/// <summary>
		/// 4
		/// </summary>
		[EnumMember]
		None = 4,

		/// <summary>
		/// 5
		/// </summary>
		[EnumMember]
		WindowsStore = 5,

		/// <summary>
		/// 6
		/// </summary>
		[EnumMember]
		Web = 6,

		/// <summary>
		/// 7
		/// </summary>
		[EnumMember]
		WP8Store = 7,
	}
}
