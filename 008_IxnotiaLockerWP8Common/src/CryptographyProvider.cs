/*
 * Provides the app's keyed hashing and data protection through one shared instance that is created
 * on first access to Instance. GetHexDigest computes an HMAC-SHA256 digest of a stream, and
 * AesEncrypt and AesDecrypt wrap the platform's ProtectedData, so bytes protected by one can be
 * restored by the other.
 */
using System.Security.Cryptography;
using System.Text;

namespace Ixnotia.Locker.WP8.Common
{
    public class CryptographyProvider : Ixnotia.Locker.Interfaces.ICryptographyProvider
    {
        private static CryptographyProvider _instance;

        public static CryptographyProvider Instance
        {
            get
            {
                if (_instance == null) _instance = new CryptographyProvider();
                return _instance;
            }
        }

        private CryptographyProvider() { }

        public string GetHexDigest(System.IO.Stream value, string key)
        {
            HMACSHA256 sha;
            // A null, empty or whitespace key falls through to the parameterless constructor,
            // which generates a random key for that instance.
            if (!string.IsNullOrWhiteSpace(key))
            {
                var keyBytes = Encoding.UTF8.GetBytes(key);
                sha = new HMACSHA256(keyBytes);
            }
            else
            {
                sha = new HMACSHA256();
            }

            var hash = sha.ComputeHash(value);
            // Removing the dashes from BitConverter's output leaves 64 uppercase hex characters
            // for the 32-byte hash.
            var b64 = System.BitConverter.ToString(hash).Replace("-", "");

            return b64;
        }


        public byte[] AesEncrypt(byte[] bytesIn)
        {
            return ProtectedData.Protect(bytesIn, null);
        }


        public byte[] AesDecrypt(byte[] bytesIn)
        {
            return ProtectedData.Unprotect(bytesIn, null);
        }
    }
}
