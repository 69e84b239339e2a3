using System;
using System.Security.Cryptography;
using System.Text;

namespace libnca
{
	/// <summary>
	/// The NCA account a reader talks to the NCA with: sign gives the Authorization header for a
	/// request, "NCA user:signature", the signature being the Base64 HMAC-SHA256 of the url path
	/// under the account's secret.
	/// </summary>
	public class NCAServer
	{
		private readonly string _username;
		private readonly byte[] _secret;

		public NCAServer(string f_username, string f_secret)
		{
			_username = f_username;
			_secret = Encoding.UTF8.GetBytes(f_secret ?? string.Empty);
		}

		public string sign(string f_url)
		{
			using (HMACSHA256 hmac = new HMACSHA256(_secret))
			{
				byte[] signature = hmac.ComputeHash(Encoding.UTF8.GetBytes(f_url ?? string.Empty));
				return "NCA " + _username + ":" + Convert.ToBase64String(signature);
			}
		}
	}
}
