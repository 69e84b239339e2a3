using System.Runtime.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models.Requests {
	/// <summary>
	/// Values 0 to 2 are fixed explicitly. They are the kind reported by IShareable.EntityType.
	/// </summary>
	[DataContract]
	public enum EntityType {
		/// <summary>
		/// 0
		/// AppList
		/// </summary>
		[EnumMember]
		AppList = 0,

		/// <summary>
		/// 1
		/// App
		/// </summary>
		[EnumMember]
		App = 1,

		/// <summary>
		/// 2
		/// User
		/// </summary>
		[EnumMember]
		User = 2,
	}
}
