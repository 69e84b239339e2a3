/*
 * Keeps the last login in the application's isolated storage, either as a username and password or
 * as a Facebook user id, token and expiry string. Each value is UTF-8 encoded, encrypted with
 * ProtectedData and written to its own file through ProtectString and SaveToFile, then read back
 * through ReadFromFile and UnprotectString. An empty marker file selects the Facebook mode:
 * StoreFacebookData creates it, while StoreProtectedCredentials and CleanFacebookCrendentials
 * delete it, and both getters check for it before deciding which files to read. The store methods
 * create the directory before writing, because ProtectString writes into it without checking that
 * it exists.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Security.Cryptography;
using System.Text;

namespace Telnezo.Api.Cache
{
    public class CredentialsProvider
    {
        /// <summary>
        /// Every file lives under this one directory in the isolated store, and each path is built
        /// with Path.Combine against it.
        /// </summary>
        private const string directory = "lastUserCredentials";
        private const string passwordFile = "password.prot";
        private const string userNameFile = "username.prot";
        private const string usedIdFile = "userid.prot";
        private const string facebookTokenFile = "fbtoken.prot";
        private const string facebookExpiryDateFile = "fbExpiryDate.prot";
        /// <summary>
        /// Only the presence of this marker file matters, not its content, and unlike the other
        /// files it is never encrypted.
        /// </summary>
        private const string isFacebookFile = "isFacebookFile";

        /// <summary>
        /// Instance creates this on first access, and the private constructor leaves Instance as
        /// the only way to get an object.
        /// </summary>
        private static CredentialsProvider instance;

        private CredentialsProvider() { }

        public static CredentialsProvider Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CredentialsProvider();
                }
                return instance;
            }
        }

        /// <summary>
        /// Each of the four Facebook files is deleted only if it exists, so calling this with
        /// nothing stored does nothing; the username and password files stay.
        /// </summary>
        public void CleanFacebookCrendentials()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                var filePath = Path.Combine(directory, usedIdFile);

                if (store.FileExists(filePath))
                {
                    store.DeleteFile(filePath);
                }
                filePath = Path.Combine(directory, facebookTokenFile);

                if (store.FileExists(filePath))
                {
                    store.DeleteFile(filePath);
                }
                filePath = Path.Combine(directory, facebookExpiryDateFile);
                if (store.FileExists(filePath))
                {
                    store.DeleteFile(filePath);
                }
                filePath = Path.Combine(directory, isFacebookFile);

                if (store.FileExists(filePath))
                {
                    store.DeleteFile(filePath);
                }
            }
        }

        public void StoreFacebookData(string usedId, string facebookToken, string facebookExpiryDateString)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.DirectoryExists(directory))
                {
                    store.CreateDirectory(directory);
                }
                // A null or whitespace argument deletes its file instead of writing it, so an old
                // value never outlives a blank new one; the same rule holds for the token and the
                // expiry.
                if (string.IsNullOrWhiteSpace(usedId))
                {
                    RemoveFile(Path.Combine(directory, usedIdFile));
                }
                else
                {
                    ProtectString(Path.Combine(directory, usedIdFile), usedId);
                }

                if (string.IsNullOrWhiteSpace(facebookToken))
                {
                    RemoveFile(Path.Combine(directory, facebookTokenFile));
                }
                else
                {
                    ProtectString(Path.Combine(directory, facebookTokenFile), facebookToken);
                }

                if (string.IsNullOrWhiteSpace(facebookExpiryDateString))
                {
                    RemoveFile(Path.Combine(directory, facebookExpiryDateFile));
                }
                else
                {
                    ProtectString(Path.Combine(directory, facebookExpiryDateFile), facebookExpiryDateString);
                }
                // The marker is created even when all three arguments are blank, so the getters
                // switch to Facebook mode regardless; Dispose closes the empty stream at once.
                store.CreateFile(Path.Combine(directory, isFacebookFile)).Dispose();
            }
        }

        public void StoreProtectedCredentials(string userName, string password)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.DirectoryExists(directory))
                {
                    store.CreateDirectory(directory);
                }
                // Uses the same rule as StoreFacebookData: a blank value removes its file.
                if (string.IsNullOrWhiteSpace(userName))
                {
                    RemoveFile(Path.Combine(directory, userNameFile));
                }
                else
                {
                    ProtectString(Path.Combine(directory, userNameFile), userName);
                }

                if (string.IsNullOrWhiteSpace(password))
                {
                    RemoveFile(Path.Combine(directory, passwordFile));
                }
                else
                {
                    ProtectString(Path.Combine(directory, passwordFile), password);
                }
                var filePath = Path.Combine(directory, isFacebookFile);

                // Removing the marker returns the getters to username and password mode; a failure
                // to delete it is swallowed, and then the Facebook mode stays in force.
                if (store.FileExists(filePath))
                {
                    try
                    {
                        store.DeleteFile(filePath);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        public CredentialsStorageMode GetProtectedCredentials(out string userName, out string password)
        {
            CredentialsStorageMode mode = CredentialsStorageMode.None;

            password = UnprotectString(Path.Combine(directory, passwordFile));
            userName = UnprotectString(Path.Combine(directory, userNameFile));
            // The mode follows the username first: with no username the result is None even if a
            // password is stored, a username alone gives UserName, and both give UserNamePassword.
            if (string.IsNullOrWhiteSpace(userName))
            {
                mode = CredentialsStorageMode.None;
            }
            else
            {
                if (string.IsNullOrWhiteSpace(password))
                {
                    mode = CredentialsStorageMode.UserName;
                }
                else
                {
                    mode = CredentialsStorageMode.UserNamePassword;
                }
            }
            var filePath = Path.Combine(directory, isFacebookFile);
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // The marker overrides the mode computed above and replaces both out values:
                // password receives the stored user id and userName receives the token, and either
                // is null when its file is absent.
                if (store.FileExists(filePath))
                {
                    mode = CredentialsStorageMode.Facebook;
                    password = UnprotectString(Path.Combine(directory, usedIdFile));
                    userName = UnprotectString(Path.Combine(directory, facebookTokenFile));
                }
            }
            return mode;
        }

        public DateTime GetFacebookExpiryDate()
        {
            // The default DateTime is returned when there is no marker or no stored expiry string.
            DateTime result = new DateTime();
            var filePath = Path.Combine(directory, isFacebookFile);
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (store.FileExists(filePath))
                {
                    var expirationDate = UnprotectString(Path.Combine(directory, facebookExpiryDateFile));
                    if (!string.IsNullOrWhiteSpace(expirationDate))
                    {
                        // Parse throws if the text that StoreFacebookData saved is not a date it
                        // can read.
                        result = DateTime.Parse(expirationDate);
                    }
                }
            }
            return result;
        }

        public void DeleteProtectedCredentials()
        {
            // Only the password is removed, so with no marker the next GetProtectedCredentials
            // call reports UserName mode.
            RemoveFile(Path.Combine(directory, passwordFile));
        }

        public void ProtectString(string filename, string data)
        {
            // The data is encrypted with no extra entropy, so UnprotectString must also pass null;
            // a null data argument throws in GetBytes.
            byte[] brData = Encoding.UTF8.GetBytes(data);
            byte[] enData = ProtectedData.Protect(brData, null);
            SaveToFile(enData, filename);
        }

        public string UnprotectString(string filename)
        {
            // A missing file gives null here, which the callers treat as nothing stored; Unprotect
            // throws on bytes that Protect did not produce.
            byte[] enData = ReadFromFile(filename);
            if (enData == null)
            {
                return null;
            }
            byte[] brData = ProtectedData.Unprotect(enData, null);
            if (brData == null)
            {
                return null;
            }
            return Encoding.UTF8.GetString(brData, 0, brData.Length);
        }

        public void RemoveFile(string filename)
        {
            var store = IsolatedStorageFile.GetUserStoreForApplication();
            // A file that is absent is ignored rather than treated as an error.
            if (store.FileExists(filename))
            {
                store.DeleteFile(filename);
            }
        }

        public void SaveToFile(byte[] data, string filename)
        {
            var store = IsolatedStorageFile.GetUserStoreForApplication();

            // The old file is deleted first, and FileMode.Create then writes a new file so that no
            // older, longer content remains.
            if (store.FileExists(filename))
            {
                RemoveFile(filename);
            }
            var isoStream = new IsolatedStorageFileStream(filename, FileMode.Create, FileAccess.Write, store);
            // The StreamWriter is used only to reach its BaseStream, which is isoStream itself, so
            // the encrypted bytes are written raw with no text encoding.
            var outStream = new StreamWriter(isoStream).BaseStream;

            outStream.Write(data, 0, data.Length);
            outStream.Close();
            isoStream.Close();
        }

        public byte[] ReadFromFile(string filename)
        {
            var store = IsolatedStorageFile.GetUserStoreForApplication();

            // Returns null when the file is absent; otherwise the buffer is sized to the stream's
            // length and filled from the start.
            if (store.FileExists(filename))
            {
                IsolatedStorageFileStream isoStream = new IsolatedStorageFileStream(filename, FileMode.Open, FileAccess.Read, store);
                Stream inStream = new StreamReader(isoStream).BaseStream;
                var retVal = new byte[inStream.Length];
                inStream.Read(retVal, 0, retVal.Length);
                inStream.Close();
                isoStream.Close();
                return retVal;
            }
            return null;
        }
    }
}
