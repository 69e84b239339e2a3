/*
 * Turns text into Base64 AES ciphertext and back for the storage classes, which pass in the key
 * from their GenerateEncryptionKey. Both methods treat a null key as no encryption and return
 * their input unchanged. Only the first 16 bytes of the key are used, as both the AES key and the
 * IV, so Decrypt reverses Encrypt only when it gets the same first 16 bytes.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace Nokia.Noa.Storage
{
    static class NoaCryptor
    {
        internal static string Encrypt(string data, byte[] key)
        {
            if (key == null)
            {
                return data;
            }

            var encryptedData = string.Empty;

            // Null or empty data yields an empty string, not the input.
            if (!String.IsNullOrEmpty(data))
            {
                var aesKey = new byte[16];

                // A key shorter than 16 bytes throws IndexOutOfRangeException here; a longer key
                // is cut to its first 16 bytes, which gives AES-128.
                for (var i = 0; i < 16; i++)
                {
                    aesKey[i] = key[i];
                }
                // We will use AesManaged
                using (var myAes = new AesManaged())
                {
                    myAes.Key = aesKey;
                    myAes.IV = myAes.Key;

                    // Create the encryptor
                    var encryptor = myAes.CreateEncryptor(myAes.Key, myAes.IV);

                    using (var encryptedStream = new MemoryStream())
                    {
                        using (var cryptoStream = new CryptoStream(encryptedStream, encryptor, CryptoStreamMode.Write))
                        {
                            using (var sw = new StreamWriter(cryptoStream))
                            {
                                sw.Write(data);
                            }

                            // By now the StreamWriter's disposal has closed the CryptoStream and
                            // written the final padded block, so ToArray holds the whole
                            // ciphertext; ToArray still works on the closed MemoryStream.
                            encryptedData = Convert.ToBase64String(encryptedStream.ToArray());


                        }

                    }
                }
            }


            return encryptedData;
        }

        internal static string Decrypt(string encryptedData, byte[] key)
        {
            if (key == null)
            {
                return encryptedData;
            }

            var data = string.Empty;

            var aesKey = new byte[16];

            // The key is copied before the try block, so a key shorter than 16 bytes still throws
            // to the caller.
            for (var i = 0; i < 16; i++)
            {
                aesKey[i] = key[i];
            }

            // Any failure, such as input that is not Base64 or was encrypted with other key bytes,
            // is swallowed and yields an empty string.
            try
            {
                if (!String.IsNullOrEmpty(encryptedData))
                {
                    // We will use AesManaged
                    using (var myAes = new AesManaged())
                    {
                        myAes.Key = aesKey;
                        myAes.IV = myAes.Key;

                        // Create the decryptor
                        var decryptor = myAes.CreateDecryptor(myAes.Key, myAes.IV);

                        using (var decryptedStream = new MemoryStream(Convert.FromBase64String(encryptedData)))
                        {
                            using (var cryptoStream = new CryptoStream(decryptedStream, decryptor, CryptoStreamMode.Read))
                            {
                                using (var sr = new StreamReader(cryptoStream))
                                {
                                    data = sr.ReadToEnd();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return data;
        }
    }
}
