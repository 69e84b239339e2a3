/*
 * Keeps text files in the application's isolated storage and implements IStorage for the local
 * store that StorageFactory.LocalStore hands out. Every operation opens the user store for the
 * application, maps the backslash-separated name to a storage path through GenerateFilePath, and
 * disposes the store before it returns. Write creates the parent folder from GenerateFolderPath
 * when the file is missing and replaces any existing content, while Read returns null for a
 * missing file. Encryption goes through NoaCryptor with the key from GenerateEncryptionKey, which
 * is always null here, so text is stored and returned as given.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;

namespace Nokia.Noa.Storage
{
    class ApplicationStorage : IStorage
    {
        #region IStorage

        void IStorage.Write(string filename, string text, bool encrypt)
        {
            using (var storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                var path = GenerateFilePath(filename);
                // Folders are only made for a new file, since an existing file means its folder is
                // already there.
                if (!storage.FileExists(path))
                {
                    var folder = GenerateFolderPath(filename);
                    if (!String.IsNullOrEmpty(folder))
                    {
                        storage.CreateDirectory(folder);
                    }
                }

                // FileMode.Create truncates an existing file, so a write always replaces the old
                // content and never appends; disposing the writer flushes and closes the storage
                // stream.
                using (var sw = new StreamWriter(storage.OpenFile(path, FileMode.Create, FileAccess.Write)))
                {
                    if (encrypt)
                    {
                        byte[] encryptionKey = null;

                        // The key is always null here, so NoaCryptor.Encrypt hands the text back
                        // unchanged.
                        GenerateEncryptionKey(out encryptionKey);

                        var encryptedData = NoaCryptor.Encrypt(text, encryptionKey);

                        sw.Write(encryptedData);
                    }
                    else
                    {
                        sw.Write(text);
                    }
                }
            }
        }


        /// <summary>
        /// Returns null when the file is missing, while the shared store returns an empty string
        /// when it has no backing folder.
        /// </summary>
        string IStorage.Read(string filename, bool decrypt, bool largeFile)
        {
            var path = GenerateFilePath(filename);
            using (var storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (storage.FileExists(path))
                {
                    using (var sr = new StreamReader(storage.OpenFile(path, FileMode.Open)))
                    {
                        var encryptedData = sr.ReadToEnd();
                        
                        if (decrypt)
                        {
                            // Generate the encryption key
                            byte[] encryptionKey = null;

                            GenerateEncryptionKey(out encryptionKey);

                            // With a null key Decrypt returns the read text as it is, so files
                            // written with or without encryption by this class read back the same
                            // way.
                            return NoaCryptor.Decrypt(encryptedData, encryptionKey);
                        }
                        else
                        {
                            return encryptedData;
                        }
                        
                    }
                }
            }
            return null;
        }

        void IStorage.Delete(string filename)
        {
            var path = GenerateFilePath(filename);
            using (var storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (storage.FileExists(path))
                {
                    storage.DeleteFile(path);
                }
            }
        }

        bool IStorage.StoreExists(string filename)
        {
            var path = GenerateFilePath(filename);

            using (var storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                return storage.FileExists(path);
            }
        }

        #endregion

        #region Private methods

        private void GenerateEncryptionKey(out byte[] key)
        {
            key = null;
        }

        /// <summary>
        /// Builds the folder part of a backslash-separated name by joining every token but the last
        /// and skipping "." tokens. Example: a\.\b.txt splits into a, . and b.txt; the loop stops
        /// before b.txt and drops ".", which gives "a". A name with no backslash yields an empty
        /// string, so Write creates no folder.
        /// </summary>
        private string GenerateFolderPath(string filename)
        {
            var folderPath = string.Empty;

            if (filename.IndexOf("\\") > -1)
            {
                var tokens = filename.Split('\\');
                for (var i = 0; i < tokens.Length - 1; i++)
                {
                    if (tokens[i].CompareTo(".") != 0)
                    {
                        folderPath = Path.Combine(folderPath, tokens[i]);
                    }
                }
            }

            return folderPath;
        }

        /// <summary>
        /// Builds the full storage path the same way as GenerateFolderPath but keeps the last
        /// token, so a\.\b.txt becomes Path.Combine("a", "b.txt"). Names with no backslash come
        /// back unchanged. Both methods must split alike so that the file lands in the folder Write
        /// created.
        /// </summary>
        private string GenerateFilePath(string filename)
        {
            var returnPath = filename;

            if (filename.IndexOf("\\") > -1)
            {
                returnPath = string.Empty;
                string[] tokens = filename.Split('\\');
                foreach (var token in tokens)
                {
                    if (token.CompareTo(".") != 0)
                    {
                        returnPath = Path.Combine(returnPath, token);
                    }
                }
            }

            return returnPath;
        }

        #endregion

        #region IDisposable

        void IDisposable.Dispose()
        {
        }

        #endregion
    }
}
