using System.Runtime.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models {
	//VellaNex Home API paging mode.
	[DataContract]
	public enum EnumVellaNexPage {
		/// <summary>
		/// Paging mode for the home API. The numbers are sent as they stand.
		/// </summary>
		[EnumMember]
		Featured = 0,

		[EnumMember]
		Spotlight = 1,

		[EnumMember]
		LeaderBoard = 2,
	}
}
