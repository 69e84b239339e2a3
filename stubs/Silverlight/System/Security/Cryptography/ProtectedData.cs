// Stands in for the phone's System.Security.Cryptography.ProtectedData (data protection under the phone's own key):
// AES under a key made from this machine's and this user's names, so that only they read the data back.
using System.IO;
using System.Text;

namespace System.Security.Cryptography
{
    public static class ProtectedData
    {
        public static byte[] Protect(byte[] userData, byte[] optionalEntropy)
        {
            using (var aes = Create(optionalEntropy))
            {
                aes.GenerateIV();
                var output = new MemoryStream();
                output.Write(aes.IV, 0, aes.IV.Length);
                byte[] cipher = aes.EncryptCbc(userData, aes.IV);
                output.Write(cipher, 0, cipher.Length);
                return output.ToArray();
            }
        }

        public static byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy)
        {
            using (var aes = Create(optionalEntropy))
            {
                byte[] iv = new byte[16];
                Array.Copy(encryptedData, iv, 16);
                return aes.DecryptCbc(new ReadOnlySpan<byte>(encryptedData, 16, encryptedData.Length - 16), iv);
            }
        }

        private static Aes Create(byte[] optionalEntropy)
        {
            var aes = Aes.Create();
            byte[] name = Encoding.UTF8.GetBytes(Environment.MachineName + "\n" + Environment.UserName + "\n");
            byte[] entropy = optionalEntropy ?? new byte[0];
            byte[] seed = new byte[name.Length + entropy.Length];
            name.CopyTo(seed, 0);
            entropy.CopyTo(seed, name.Length);
            aes.Key = SHA256.HashData(seed);
            return aes;
        }
    }
}
