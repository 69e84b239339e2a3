using Telnezo.Common.ServicesDefinition.IsolatedStorage;
using System.Collections;
using System.IO.IsolatedStorage;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Linq;
using System;
using System.ComponentModel;

namespace Telnezo.Services.Storage
{
    /// <summary>
    /// Stores credentials as encrypted files under one folder and keeps plain settings in the
    /// application settings store, so callers reach both through one service.
    /// </summary>
    public class IsolatedStorageService : IIsolatedStorageService
    {

        #region Constants

        /// <summary>
        /// Every credential file lives in this folder, which the Store methods create on demand.
        /// </summary>
        private const string directory = "lastUserCredentials";
        private const string passwordFile = "password.prot";
        private const string userNameFile = "username.prot";
        private const string usedIdFile = "userid.prot";
        private const string facebookTokenFile = "fbtoken.prot";
        /// <summary>
        /// This file is an empty marker: its presence alone puts GetProtectedCredentials into
        /// Facebook mode.
        /// </summary>
        private const string isFacebookFile = "isFacebookFile";

        #endregion

        #region Fields

        /// <summary>
        /// This stays null in the designer, so any settings member called there will throw.
        /// </summary>
        private IsolatedStorageSettings settings;

        #endregion

        #region Constructor

        public IsolatedStorageService()
        {
            // Application settings are only touched at run time, so the designer can build this
            // service without reaching device storage.
            if (!DesignerProperties.IsInDesignTool)
            {
                settings = IsolatedStorageSettings.ApplicationSettings;
            }
        }

        #endregion


        #region IIsolatedStorageService Members


        /// <summary>
        /// Deletes the Facebook id, the token and the marker but leaves the user name and password
        /// files in place. Each file is checked first, so a missing file is skipped.
        /// </summary>
        public void CleanFacebookCrendentials()
        {
            using (var storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                var fileName = Path.Combine(directory, usedIdFile);
                if (storage.FileExists(fileName))
                {
                    storage.DeleteFile(fileName);
                }

                fileName = Path.Combine(directory, facebookTokenFile);
                if (storage.FileExists(fileName))
                {
                    storage.DeleteFile(fileName);
                }

                
                fileName = Path.Combine(directory, isFacebookFile);
                if (storage.FileExists(fileName))
                {
                    storage.DeleteFile(fileName);
                }
            }
        }

        /// <summary>
        /// An empty or whitespace value deletes its file instead of storing it, so a stale id or
        /// token is never read back.
        /// </summary>
        public void StoreFacebookData(string usedId, string facebookToken)
        {
            using (var storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                #region Check if we have the directory

                // The directory must exist before ProtectString writes into it, because SaveToFile
                // does not create folders.
                if (!storage.DirectoryExists(directory))
                {
                    storage.CreateDirectory(directory);
                }

                #endregion

                if (string.IsNullOrWhiteSpace(usedId))
                {
                    RemoveFile(Path.Combine(directory, usedIdFile));
                }
                else
                {
                    #region Store User id
                    ProtectString(Path.Combine(directory, usedIdFile), usedId);
                    #endregion
                }

                if (string.IsNullOrWhiteSpace(facebookToken))
                {
                    RemoveFile(Path.Combine(directory, facebookTokenFile));
                }
                else
                {
                    #region Store Token

                    ProtectString(Path.Combine(directory, facebookTokenFile), facebookToken);

                    #endregion
                }


                // The marker is created even when both values were empty, so Facebook mode can be
                // reported with null id and token.
                storage.CreateFile(Path.Combine(directory, isFacebookFile)).Dispose();
            }
        }

        /// <summary>
        /// Stores the specified credentials protected in the file system
        /// </summary>
        /// <param name="userName">User name to store</param>
        /// <param name="password">Password to store</param>
        public void StoreProtectedCredentials(string userName, string password)
        {
            using (var storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                #region Check if we have the directory

                if (!storage.DirectoryExists(directory))
                {
                    storage.CreateDirectory(directory);
                }

                #endregion

                if (string.IsNullOrWhiteSpace(userName))
                {
                    RemoveFile(Path.Combine(directory, userNameFile));
                }
                else
                {
                    #region Store User name
                    ProtectString(Path.Combine(directory, userNameFile), userName);
                    #endregion
                }

                if (string.IsNullOrWhiteSpace(password))
                {
                    RemoveFile(Path.Combine(directory, passwordFile));
                }
                else
                {
                    #region Store password

                    ProtectString(Path.Combine(directory, passwordFile), password);

                    #endregion
                }

                // Dropping the marker makes the user name and password win in
                // GetProtectedCredentials. A failed delete is ignored, so the marker can survive
                // and still report Facebook mode.
                var fileName = Path.Combine(directory, isFacebookFile);
                if (storage.FileExists(fileName))
                {
                    try
                    {
                        storage.DeleteFile(fileName);
                    }catch{}
                }
            }
        }

        /// <summary>
        /// Gets the current stored credentials from the file system
        /// </summary>
        /// <param name="userName">Retrieved user name</param>
        /// <param name="password">Retieved password</param>
        /// <returns>Returns the type of credentials stored</returns>
        public CredentialsStorageMode GetProtectedCredentials(out string userName, out string password)
        {
            // The mode is first worked out from the user name and password files. Without a user
            // name it is None, with a user name but no password it is UserName, and with both it
            // is UserNamePassword.
            CredentialsStorageMode retMode = CredentialsStorageMode.None;
            password = UnprotectString(Path.Combine(directory, passwordFile));
            userName = UnprotectString(Path.Combine(directory, userNameFile));
            if (string.IsNullOrWhiteSpace(userName))
            {
                retMode = CredentialsStorageMode.None;
            }
            else if (string.IsNullOrWhiteSpace(password))
            {
                retMode = CredentialsStorageMode.UserName;
            }
            else
            {
                retMode = CredentialsStorageMode.UserNamePassword;
            }

            // The Facebook marker overrides the mode found above and replaces both out values.
            var fileName = Path.Combine(directory, isFacebookFile);
            using (var storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (storage.FileExists(fileName))
                {
                    retMode = CredentialsStorageMode.Facebook;

                    // In Facebook mode the password out value holds the stored user id and the
                    // user name out value holds the token, so callers must read them that way
                    // round.
                    password = UnprotectString(Path.Combine(directory, usedIdFile));
                    userName = UnprotectString(Path.Combine(directory, facebookTokenFile));
                }
            }


            return retMode;
        }

        /// <summary>
        /// Deletes the protected credentials in the file system
        /// </summary>
        public void DeleteProtectedCredentials()
        {
            // Only the password file is removed, so a later read still reports UserName mode when
            // a user name is stored.
            RemoveFile(Path.Combine(directory, passwordFile));
        }

        /// <summary>
        /// Saves a string using protection in the file system.
        /// WARNING: The string will be kept in memory for some time until it gets
        /// garbage collected, so it's not 100% safe. 
        /// </summary>
        /// <param name="filename">File name where the string will be stored</param>
        /// <param name="data">String to save</param>
        public void ProtectString(string filename, string data)
        {
            // Convert the string to a byte array
            byte[] bufferClear = Encoding.UTF8.GetBytes(data);

            // Encrypt it
            byte[] encrypted = ProtectedData.Protect(bufferClear, null);

            // Save it
            SaveToFile(encrypted, filename);
        }

        /// <summary>
        /// Gets a string that was saved in the file system using protection.
        /// WARNING: The string will be kept in memory for some time until it gets
        /// garbage collected, so it's not 100% safe. 
        /// </summary>
        /// <param name="filename">FIle name where the string was stored</param>
        /// <returns>Returns a string with the data from the file, or null if no
        /// stored data exists
        /// </returns>
        public string UnprotectString(string filename)
        {
            // Read the encrypted buffer from the file system
            byte[] encrypted = ReadFromFile(filename);
            // A missing file gives null here, which the callers treat as "not stored".
            if (encrypted == null)
            {
                return null;
            }

            // Decrypt it
            byte[] buffer = ProtectedData.Unprotect(encrypted, null);
            if (buffer == null)
            {
                return null;
            }
            // Convert it to string
            return Encoding.UTF8.GetString(buffer, 0, buffer.Length);
        }

        #endregion

        #region Storage Methods


        /// <summary>
        /// Determines wether the settings storage contains the specified value.
        /// </summary>
        /// <param name="key">Key under which the value is stored.</param>
        /// <returns></returns>
        public bool ContainsKey(string key)
        {
            return settings.Contains(key);
        }
        /// <summary>
        /// Returns a collection of all the keys
        /// </summary>
        public ICollection Keys
        {
            get
            {
                return settings.Keys;
            }
        }

        /// <summary>
        /// Clears all the data from the settings.
        /// </summary>
        public void Clear()
        {
            // Clear empties the whole settings store, not only keys this app wrote through Save,
            // and saves at once.
            settings.Clear();
            settings.Save();
        }

        /// <summary>
        /// Saves a value in the settings storage.
        /// </summary>
        /// <param name="key">Key under which the value is stored.</param>
        /// <param name="value">Value to save.</param>
        public void Save(string key, object value)
        {
            // Blank keys are ignored silently rather than throwing.
            if (string.IsNullOrWhiteSpace(key)) return;

            settings[key] = value;
            // Each write is saved straight away, so a value survives the app closing without an
            // explicit flush.
            settings.Save();
        }


        /// <summary>
        /// Removes a value from the settings storage.
        /// </summary>
        /// <param name="key">Key under which the value is stored.</param>
        public void Remove(string key)
        {
            if (string.IsNullOrWhiteSpace(key)) return;
            if (settings.Contains(key))
            {
                settings.Remove(key);
                settings.Save();
            }
        }

        /// <summary>
        /// Retrieves a value from the settings storage. In case of error, or
        /// if the key doesn't exists, returns null.
        /// </summary>
        /// <param name="key">Key under the value is stored.</param>
        /// <returns>The value stored, otherwise null</returns>
        public object Load(string key)
        {
            // Any failure reading the settings, including a bad key, comes back as null.
            try
            {
                if (!string.IsNullOrWhiteSpace(key))
                {
                    if (settings.Contains(key))
                    {
                        return settings[key];
                    }
                }
            }
            catch (Exception)
            {
                // Hide the error and return null.
            }
            return null;
        }

        /// <summary>
        /// Retrieves a value from the settings storage.
        /// </summary>
        /// <typeparam name="T">Type of the value</typeparam>
        /// <param name="key">Key under which the value is stored.</param>
        /// <returns></returns>
        public T Load<T>(string key)
        {
            object value;
            // A missing key gives default(T), so for value types 0 or false cannot be told apart
            // from "not stored". A stored value of another type throws InvalidCastException.
            if(!settings.TryGetValue<object>(key, out value))
            {
                // The key is not present here, so this Remove has no effect on the store and
                // nothing is saved.
                settings.Remove(key);
                return default(T);
            }
            return (T)value;
        }

        public void ClearStorage(string keyStartWith)
        {
            // The keys are copied into a list before removing, because removing while iterating
            // settings would change the collection being enumerated.
            var dictionary = settings.ToDictionary(item => item.Key, item => item.Value);
            // Despite the parameter name, this matches the text anywhere in the key. For example,
            // "page" matches both "page1" and "homepage". Each match is removed and saved one at a
            // time through Remove.
            var keyList = dictionary.Where(kvp => kvp.Key.Contains(keyStartWith)).Select(kvp => kvp.Key).ToList();

            foreach (var key in keyList)
            {
                this.Remove(key);
            }
        }
        #endregion

        #region File storage

        /// <summary>
        /// Saves the specified data in the filesystem
        /// </summary>
        /// <param name="data">Array of bytes to save</param>
        /// <param name="filename">File name where it should be saved</param>
        public void SaveToFile(byte[] data, string filename)
        {
            // An existing file is deleted first, so a shorter payload leaves no trailing bytes
            // from the previous content.
            IsolatedStorageFile fs = IsolatedStorageFile.GetUserStoreForApplication();
            if (fs.FileExists(filename))
            {
                RemoveFile(filename);
            }

            IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream(filename, System.IO.FileMode.Create, System.IO.FileAccess.Write, fs);
            // Only the base stream is used; the StreamWriter adds no encoding, so the bytes are
            // written exactly as given.
            var writer = new StreamWriter(fileStream).BaseStream;
            writer.Write(data, 0, data.Length);
            writer.Close();
            fileStream.Close();
        }


        /// <summary>
        /// Reads all the contents from the file
        /// </summary>
        /// <param name="filename">Filename to read</param>
        /// <returns>Returns an array of bytes with the file, otherwise it returns null</returns>
        public byte[] ReadFromFile(string filename)
        {
            IsolatedStorageFile fs = IsolatedStorageFile.GetUserStoreForApplication();
            if (fs.FileExists(filename))
            {
                IsolatedStorageFileStream readFileStream = new IsolatedStorageFileStream(filename, FileMode.Open, FileAccess.Read, fs);
                // The file is read whole into a buffer sized to the stream length. An empty file
                // returns an empty array, not null.
                var reader = new StreamReader(readFileStream).BaseStream;
                byte[] buffer = new byte[reader.Length];
                reader.Read(buffer, 0, buffer.Length);
                reader.Close();
                readFileStream.Close();
                return buffer;
            }
            return null;
        }


        /// <summary>
        /// Removes a file in the file system
        /// </summary>
        /// <param name="filename">File name to remove</param>
        public void RemoveFile(string filename)
        {
            IsolatedStorageFile fs = IsolatedStorageFile.GetUserStoreForApplication();
            if (fs.FileExists(filename))
            {
                fs.DeleteFile(filename);
            }
        }

        public void CreateDirectory(string directoryName)
        {
            IsolatedStorageFile fs = IsolatedStorageFile.GetUserStoreForApplication();
            if (!fs.DirectoryExists(directoryName))
                fs.CreateDirectory(directoryName);
        }

        public void DeleteDirectory(string directoryName)
        {
            IsolatedStorageFile fs = IsolatedStorageFile.GetUserStoreForApplication();
            if (fs.DirectoryExists(directoryName))
                fs.DeleteDirectory(directoryName);
        }


        public bool FileExists(string filename)
        {
            IsolatedStorageFile fs = IsolatedStorageFile.GetUserStoreForApplication();
            return fs.FileExists(filename);
        }

        /// <summary>
        /// Deletes the whole isolated store for this app, including the credential files and
        /// settings data.
        /// </summary>
        public void ClearIsolatedStorageFiles()
        {
                IsolatedStorageFile fs = IsolatedStorageFile.GetUserStoreForApplication();
                fs.Remove();
        }
        #endregion
    }
}
