using System.Diagnostics.CodeAnalysis;

namespace Valraria.InfraStructure.Utilities.DataStorage
{
	/// <summary>
	/// Contains a list of the constants that are utilized for a the data storage settings.
	/// </summary>
	public class DataStorageConstants
	{
		/// <summary>
		/// Key names for stored settings; changing one means values saved under the old key are no
		/// longer found.
		/// </summary>
		public const string Email = "email";

		public const string UserName = "userName";

		public const string UserPw = "password";

		// For OAuth
		public const string Token = "token";

		/// <summary>
		/// The OAuth token secret is stored under its own key, separate from the token.
		/// </summary>
		public const string TokenSecret = "token_secret";

		public const string WiFiUpload = "wifi_upload";

		public const string UserId = "userId";

		public const string IsLoggedIn = "is_logged_in";

		public const string IsPlus = "is_plus";
	}
}
