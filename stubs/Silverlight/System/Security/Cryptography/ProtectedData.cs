// Stands in for the phone's data protection (System.Security.Cryptography.ProtectedData, DPAPI under the app's
// identity): data is encrypted with AES under a key made for the app on first use and kept in its data folder
// (beside, not in, its isolated store), mixed with the optional entropy; only that app's key opens it again.
using System.IO;
using System.Linq;

namespace System.Security.Cryptography
{
    public static class ProtectedData
    {
        public static byte[] Protect(byte[] userData, byte[] optionalEntropy)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key(optionalEntropy);
                aes.GenerateIV();
                byte[] cipher = aes.EncryptCbc(userData, aes.IV);
                return aes.IV.Concat(cipher).ToArray();
            }
        }

        public static byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key(optionalEntropy);
                return aes.DecryptCbc(encryptedData.Skip(16).ToArray(), encryptedData.Take(16).ToArray());
            }
        }

        private static byte[] Key(byte[] entropy)
        {
            string file = Path.Combine(Path.GetDirectoryName(IO.IsolatedStorage.IsolatedStorageFile.Root), "ProtectedData.key");
            lock (typeof(ProtectedData))
            {
                if (!File.Exists(file))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    File.WriteAllBytes(file, RandomNumberGenerator.GetBytes(32));
                }
                return SHA256.HashData(File.ReadAllBytes(file).Concat(entropy ?? new byte[0]).ToArray());
            }
        }
    }
}
