/*
 * Decrypts a Base64 AES ciphertext with the given Base64 IV, and returns the first 32 characters
 * of the UTF-8 plaintext as the PDF password.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace FenreVo.Util
{
    public class CryptoUtils
    {
        public static string GetPdfPassword(string init, string password, string deviceId, string uuid)
        {
            // If each four-character slice is ASCII, the key is 16 bytes. These Substring calls
            // sit outside the try, so a deviceId or uuid shorter than 4 characters throws to the
            // caller.
            string p = "KEY1" + deviceId.Substring(0, 4) + "KEY2" + uuid.Substring(0, 4);
            byte[] key = Encoding.UTF8.GetBytes(p);
            byte[] encryptedVal = System.Convert.FromBase64String(password);
            byte[] iv = System.Convert.FromBase64String(init);
            try
            {
                using (Aes aes = new AesManaged())
                {
                    aes.Key = key;
                    aes.IV = iv;
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, aes.CreateDecryptor(), CryptoStreamMode.Write))
                        {
                            cryptoStream.Write(encryptedVal, 0, encryptedVal.Length);
                            cryptoStream.Flush();
                        }
                        memoryStream.ToString();
                        // Read only after the CryptoStream is disposed, because disposing writes
                        // the final block and strips padding.
                        byte[] data = memoryStream.ToArray();
                        // Plaintext shorter than 32 characters throws here, and the catch turns
                        // that, like any bad key, IV or padding, into an empty string.
                        string res = Encoding.UTF8.GetString(data, 0, data.Length).Substring(0, 32);
                        return res;
                    }
                }
            }
            catch (System.Exception)
            {
                return "";
            }

        }
    }
}
