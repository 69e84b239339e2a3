using System;
using System.Runtime.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models {
	/// <summary>
	/// Flags over a long, so Free | Paid is 3 and means both. None (0) selects neither.
	/// </summary>
	[Flags]
	[DataContract]
	public enum EnumAppPrice : long {
		/// <summary>0
		/// None
		/// </summary>
		[EnumMember]
		None = 0,

		/// <summary>1
		/// Free
		/// </summary>
		[EnumMember]
		Free = 1,

		/// <summary>2
		/// Paid
		/// </summary>
		[EnumMember]
		Paid = 2,
	}
}
