using System.Security.Cryptography;
using System.Text;
using System.Diagnostics.CodeAnalysis;



namespace Valraria.InfraStructure.Utilities
{
	/// <summary>
	/// This class contains methods that encrypt and decrypt data.
	/// </summary>
	public class DataEncryption
	{
		/// <summary>
		/// Encrypts a given string into a blob using the user's security context.
		/// </summary>
		/// <param name="data">The string to encrypt.</param>
		/// <returns>A blob containing the encrypted information.</returns>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public static byte[] EncryptData(string data)
		{
			// Null or empty input returns null, not an empty blob.
			if (string.IsNullOrEmpty(data)) return null;

			try
			{
				// Text is UTF-8 encoded and protected without extra entropy, so decryption must
				// also pass null.
				return ProtectedData.Protect(Encoding.UTF8.GetBytes(data), null);
			}
			catch
			{
				// A protection failure is hidden and reported as null.
				return null;
			}
			
		}

		/// <summary>
		/// Decrypts a blob into a given string using the user's security context.
		/// </summary>
		/// <param name="data">The blob to decrypt.</param>
		/// <returns>A string containing the information in the blob.</returns>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public static string DecryptData(byte[] data)
		{
			// A null blob, or one that fails to unprotect, gives an empty string, so callers
			// cannot tell failure from empty data.
			if (data == null) return string.Empty;
			try
			{
				byte[] dataBytes = ProtectedData.Unprotect(data, null);
				return Encoding.UTF8.GetString(dataBytes, 0, dataBytes.Length);
			}
			catch
			{
				return string.Empty;
			}
			
		}
	}
}
