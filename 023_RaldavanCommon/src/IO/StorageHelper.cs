using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Windows.Storage;
using Microsoft.Phone.Shell;
using Newtonsoft.Json;
using Raldavan.Common.Serialization;

namespace Raldavan.Common.IO
{
    /// <summary>
    /// Helper class for serializing/deserializing to/from persistent storage
    /// </summary>
    public static class StorageHelper
    {
        /// <summary>
        /// The one lock shared by every settings read, write and delete below, sync and async
        /// alike. IsolatedStorageSettings.ApplicationSettings is a single app-wide dictionary, and
        /// a check-then-add or a Save can run on background threads, so any new settings access
        /// should take this same lock.
        /// </summary>
        private static object isoStoreSettingsLock = new object();

        #region Save & load (JSON)

        #region Save

        /// <summary>
        /// Saves the specified object to file in JSON format.
        /// </summary>
        /// <typeparam name="T">The type of the serializable object.</typeparam>
        /// <param name="value">The object to save.</param>
        /// <param name="path">The path.</param>
        /// <param name="throwException">Whether to cause an exception to be thrown.</param>
        /// <param name="serializerSettings">Optional callback for manipulating the serializer settings.</param>
        public static void SaveToFileInJson<T>(T value, string path, bool throwException = false, Action<JsonSerializerSettings> serializerSettings = null)
        {
            SaveToFileInJsonBase(value, path, serializerSettings, throwException);
        }
        

        /// <summary>
        /// Saves the specified object to file in JSON format (asynchronously).
        /// </summary>
        /// <typeparam name="T">The type of the serializable object.</typeparam>
        /// <param name="value">The object to save.</param>
        /// <param name="path">The path.</param>
        /// <param name="throwException">Whether to cause an exception to be thrown.</param>
        /// <param name="serializerSettings">Optional callback for manipulating the serializer settings.</param>
        public static async Task SaveToFileInJsonAsync<T>(T value, string path, bool throwException = false, Action<JsonSerializerSettings> serializerSettings = null)
        {
            // The work runs through DispatcherHelper.RunOnBackgroundThread so the UI thread is not
            // blocked by disk I/O. Exceptions follow the same throwException rule as the
            // synchronous version.
            await DispatcherHelper.RunOnBackgroundThread(() => SaveToFileInJsonBase(value, path, serializerSettings, throwException));
        }

        /// <summary>
        /// Saves an object to a file in JSON format.
        /// </summary>
        /// <typeparam name="T">The type of object to save.</typeparam>
        /// <param name="value">The value.</param>
        /// <param name="path">The path.</param>
        /// <param name="serializerSettings">The serializer settings.</param>
        private static void SaveToFileInJsonBase<T>(T value, string path, Action<JsonSerializerSettings> serializerSettings = null, bool throwException = false)
        {
            // With throwException false, every failure, including a bad path or a serializer
            // error, is swallowed and the caller gets no signal that nothing was saved.
            try
            {
                // The directory must exist before OpenFile, because FileMode.Create makes the file
                // but not its folder.
                CreateFileFromPath(path);
                using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // FileMode.Create truncates an existing file. A serialization failure part-way
                    // through can therefore leave a partial file in place of the old one.
                    using (var outStream = isoStore.OpenFile(path, FileMode.Create))
                    {
                        outStream.SerializeJsonToStream(value, serializerSettings, Newtonsoft.Json.Formatting.Indented);
                    }
                }
            }
            catch (Exception ex)
            {
                if (throwException)
                {
                    throw ex;
                }
            }
        }

        #endregion


        #region Load

        /// <summary>
        /// Loads a given object from a file.
        /// </summary>
        /// <typeparam name="T">The type of the serializable object.</typeparam>
        /// <param name="path">The path.</param>
        /// <param name="throwException">Indicates whether to throw contained exceptions.</param>
        /// <param name="serializerSettings">Optional callback for manipulating the serializer settings.</param>
        /// <returns>The deserialized object.</returns>
        public static T LoadJsonFromFile<T>(string path, bool throwException = false, Action<JsonSerializerSettings> serializerSettings = null)
        {
            // The "Async" in the callee's name is only a name. The call runs synchronously on the
            // caller's thread.
            return LoadJsonFromFileAsyncBase<T>(path, serializerSettings, throwException);
        }

        /// <summary>
        /// Loads a given object from a file; Asynchronous.
        /// </summary>
        /// <typeparam name="T">The type of the serializable object.</typeparam>
        /// <param name="path">The path.</param>
        /// <param name="throwException">Indicates whether to throw contained exceptions.</param>
        /// <param name="serializerSettings">Optional callback for manipulating the serializer settings.</param>
        /// <returns>The deserialized object.</returns>
        public static async Task<T> LoadJsonFromFileAsync<T>(string path, bool throwException = false, Action<JsonSerializerSettings> serializerSettings = null)
        {
            return await DispatcherHelper.RunOnBackgroundThread(() => LoadJsonFromFileAsyncBase<T>(path, serializerSettings, throwException));
        }


        /// <summary>
        /// Loads an object from a file in JSON format.
        /// </summary>
        /// <typeparam name="T">The type of object to be loaded.</typeparam>
        /// <param name="path">The path.</param>
        /// <returns>The loaded object.</returns>
        private static T LoadJsonFromFileAsyncBase<T>(string path, Action<JsonSerializerSettings> serializerSettings = null, bool throwException = false)
        {
            // A missing file, unreadable JSON or a type mismatch all return default(T) when
            // throwException is false. A caller cannot tell these apart from a file that really
            // held null or a default value.
            T t = default(T);

            try
            {
                using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // FileMode.Open throws when the file is missing, so a missing file takes the
                    // catch path rather than creating anything.
                    using (var inStream = isoStore.OpenFile(path, FileMode.Open))
                    {
                        t = inStream.DeserializeJsonFromStream<T>(serializerSettings);
                    }
                }
            }
            catch (Exception ex)
            {
                if (throwException)
                {
                    throw ex;
                }
            }
            return t;

        }

        #endregion


        #endregion


        #region Save & load (Text)


        #region Save

        /// <summary>
        /// Saves the specified string to file.
        /// </summary>
        /// <param name="text">The text to save.</param>
        /// <param name="path">The path.</param>
        /// <param name="throwException">Whether to cause an exception to be thrown.</param>
        public static void SaveTextToFile(string text, string path, bool throwException = false)
        {
            SaveTextToFileBase(text, path, throwException);
        }


        /// <summary>
        /// Saves the specified string to file (asynchronously).
        /// </summary>
        /// <param name="text">The text to save.</param>
        /// <param name="path">The path.</param>
        /// <param name="throwException">Whether to cause an exception to be thrown.</param>
        public static async Task SaveTextToFileAsync(string text, string path, bool throwException = false)
        {
            await DispatcherHelper.RunOnBackgroundThread(() => SaveTextToFileBase(text, path, throwException));
        }


        /// <summary>
        /// Saves the specified string to file.
        /// </summary>
        /// <param name="text">The text to save.</param>
        /// <param name="path">The path.</param>
        private static void SaveTextToFileBase(string text, string path, bool throwException = false)
        {
            try
            {
                // As with JSON saves, the folder is created first, because
                // SerializationHelper.SaveText writes to the full path.
                CreateFileFromPath(path);
                SerializationHelper.SaveText(text, path);
            }
            catch (Exception ex)
            {
                if (throwException)
                {
                    throw ex;
                }
            }
        }

        #endregion
        

        #region Load

        /// <summary>
        /// Loads text from a given file.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="throwException">Indicates whether to throw contained exceptions.</param>
        /// <returns>The loaded string.</returns>
        public static string LoadTextFromFile(string path, bool throwException = false)
        {
            return LoadTextFromFileBase(path, throwException);
        }

        /// <summary>
        /// Loads text from a given file; Asynchronous.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="throwException">Indicates whether to throw contained exceptions.</param>
        /// <returns>The loaded string.</returns>
        public static async Task<string> LoadTextFromFileAsync(string path, bool throwException = false)
        {
            return await DispatcherHelper.RunOnBackgroundThread(() => LoadTextFromFileBase(path, throwException));
        }

        /// <summary>
        /// Loads text from a given file.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="throwException">Indicates whether to throw contained exceptions.</param>
        /// <returns>The loaded string.</returns>
        public static string LoadTextFromFileBase(string path, bool throwException = false)
        {
            // The empty string is returned on any failure when throwException is false, which
            // makes a missing file look the same as an empty one.
            string result = string.Empty;

            try
            {
                result = result = SerializationHelper.LoadText(path);
            }
            catch (Exception ex)
            {
                if (throwException)
                {
                    throw ex;
                }
            }
            return result;

        }

        #endregion


        #endregion

        #region File Management

        /// <summary>
        /// Checks whether or not a file exists.
        /// </summary>
        /// <param name="path">Path to the file.</param>
        /// <returns><c>true</c> if the file exists; otherwise, <c>false</c>.</returns>
        public static bool IsFileExists(string path)
        {
            var exists = false;
            // Any failure to open the store or query it is reported as "does not exist".
            try
            {
                using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    exists = isoStore.FileExists(path);
                }
            }
            catch (Exception)
            {
                exists = false;
            }
            return exists;
        }

        /// <summary>
        /// Deletes the specified file.
        /// </summary>
        /// <param name="path">The path and name of the file to delete.</param>
        public static void DeleteFile(string path)
        {
            // Deleting a missing file, or one that is still open, fails silently, so callers get
            // no confirmation that the file is gone.
            try
            {
                using (IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    isoStore.DeleteFile(path);
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Deletes a given directory on persistent storage.  With the option of deleting the original folder or just its content.
        /// </summary>
        /// <param name="directoryName">
        /// Name of the directory.
        /// </param>
        /// <param name="deleteOnlyContents">
        /// Optional argument that when set to <c>True</c> only deletes the content, preserving the root directory.
        /// </param>
        public static void DeleteDirectory(string directoryName, bool deleteOnlyContents = false, bool throwException = false)
        {
            try
            {
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // A null or empty name means the whole store. Each top-level folder is emptied
                    // by DeleteAll, but DeleteAll does not remove the folder it is given. The
                    // top-level folders therefore remain afterwards as empty directories, and only
                    // root-level files are removed.
                    if (string.IsNullOrEmpty(directoryName))
                    {
                        //deleting the root folder and all it's contents
                        foreach (string folder in store.GetDirectoryNames())
                        {
                            DeleteAll(store, folder);
                        }

                        // GetFileNames with no pattern lists only files at the store root. Files
                        // in subfolders were already handled by DeleteAll above.
                        foreach (string filename in store.GetFileNames())
                        {
                            store.DeleteFile(filename);
                        }
                        // done
                        return;
                    }

                    // does the folder exist?
                    if (!store.DirectoryExists(directoryName))
                    {
                        // folder does not exist - return
                        return;
                    }

                    // deleting all the files in the folder...
                    foreach (string filename in store.GetFileNames(string.Format("{0}/*", directoryName)))
                    {
                        store.DeleteFile(string.Format("{0}/{1}", directoryName, filename));
                    }

                    // deleting all the subfolders that name contains folderName as prefix including
                    // their files
                    foreach (string folder in store.GetDirectoryNames(string.Format("{0}/*", directoryName)))
                    {
                        // The subfolder is emptied first, because
                        // IsolatedStorageFile.DeleteDirectory fails on a directory that still has
                        // contents. Swapping these two lines would make the delete throw.
                        DeleteAll(store, string.Format("{0}/{1}", directoryName, folder));
                        store.DeleteDirectory(string.Format("{0}/{1}", directoryName, folder));
                    }

                    // should we delete the directory too
                    if (deleteOnlyContents == false)
                    {
                        // removing the folder itself
                        store.DeleteDirectory(directoryName);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure part-way through stops the walk and leaves whatever was not yet
                // deleted. With throwException false, the caller is not told.
                if (throwException)
                {
                    throw ex;
                }
            }

        }


        /// <summary>
        /// Deletes the content of a given directory recursively
        /// </summary>
        /// <param name="root">
        /// The root (<see cref="IsolatedStorageFile"/> obtained by<br/>
        /// IsolatedStorageFile.GetUserStoreForApplication()
        /// </param>
        /// <param name="directoryName">Name of the directory.</param>
        private static void DeleteAll(IsolatedStorageFile root,
          string directoryName, bool throwException = false)
        {
            // This recurses depth-first and deletes each child folder only after its own contents,
            // so the folder given as directoryName is emptied but never removed here. The
            // recursive calls use the default throwException of false, so a failure deep in the
            // tree stops only that branch.
            try
            {
                // does the folder exist?
                if (!root.DirectoryExists(directoryName))
                {
                    // folder does not exist - return
                    return;
                }

                // deleting all the files in the folder...
                foreach (string filename in root.GetFileNames(string.Format("{0}/*", directoryName)))
                {
                    root.DeleteFile(string.Format("{0}/{1}", directoryName, filename));
                }

                // deleting all the subfolders that name contains folderName as prefix including
                // their files
                foreach (string folder in root.GetDirectoryNames(string.Format("{0}/*", directoryName)))
                {
                    DeleteAll(root, string.Format("{0}/{1}", directoryName, folder));
                    root.DeleteDirectory(string.Format("{0}/{1}", directoryName, folder));
                }
            }
            catch (Exception ex)
            {
                if (throwException)
                {
                    throw ex;
                }
            }
        }

        #endregion


        #region Directory Management

        /// <summary>
        /// Creates a file from a given path.  If the directory or file does not exists, it will be created.
        /// </summary>
        /// <param name="path">The path.</param>
        private static void CreateFileFromPath(string path)
        {
            var dir = string.Empty;

            var dirArray = path.Split('/');

            string file;
            int directoryIndex;

            // With no '/' in the path the file sits at the store root and there is nothing to
            // create. Only the directory part is created here. The file itself is created by the
            // caller's OpenFile with FileMode.Create.
            if (dirArray.Length > 1)
            {
                // file is computed but not read after this point.
                file = string.Format("/{0}", dirArray.LastOrDefault());
                // This is the index of the last '/'. For "a/b/c.json" (length 10), the last part
                // "c.json" has length 6, so directoryIndex = 10 - 1 - 6 = 3.
                directoryIndex = path.Length - 1 - dirArray.LastOrDefault().Length;
                // This removes the '/' plus the file name, so "a/b/c.json" becomes "a/b". A path
                // with a leading slash such as "/c.json" gives an empty dir.
                dir = path.Remove(directoryIndex, dirArray.LastOrDefault().Length + 1);
            }
            else
            {
                return;
            }

            using (var storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // The directory is created only when it is missing, so saving repeatedly to the
                // same folder costs one existence check each time.
                if (!storage.DirectoryExists(dir))
                {
                    storage.CreateDirectory(dir);
                }
            }
        }


        #endregion


        #region BitmapImage and Isostore

        #region BitmapImage

        /// <summary>
        /// Loads the image from a WinRT <see cref="StorageFile"/>.
        /// </summary>
        /// <param name="image">
        /// The image.
        /// </param>
        /// <param name="file">
        /// The file.
        /// </param>
        /// <returns>
        /// A <see cref="Task"/> which represents the loading operation.
        /// </returns>
        public static async Task LoadFromFile(this BitmapImage image, StorageFile file)
        {
            // The WinRT stream is adapted to a .NET Stream for SetSource. It is disposed right
            // after SetSource, so decoding must have consumed it by then.
            using (var stream = await file.OpenReadAsync())
            {
                image.SetSource(stream.AsStreamForRead());
            }
        }
        /// <summary>
        /// Loads the image from an application resource (rc, content) that might be compressed.
        /// </summary>
        /// <param name="image">
        /// The image.
        /// </param>
        /// <param name="uri">
        /// The URI to load it from. This would generally be a 'relative' URI in the form /path/to/file.ext.
        /// </param>
        /// <returns>
        /// A <see cref="Task"/> which represents the loading operation.
        /// </returns>
        public static async Task LoadFromResource(this BitmapImage image, Uri uri)
        {
            // Application.GetResourceStream returns null for an unknown URI, so a bad URI fails
            // here on .Stream rather than inside SetSource.
            using (var stream = Application.GetResourceStream(uri).Stream)
            {
                image.SetSource(stream);
            }
        }

        /// <summary>
        /// Loads the image from an array of bytes that are assumed to be an image.
        /// </summary>
        /// <param name="image">
        /// The image.
        /// </param>
        /// <param name="data">
        /// The array of bytes, assumed to be BMP, PNG, GIF or JPEG image data.
        /// </param>
        /// <returns>
        /// A <see cref="Task"/> which represents the loading operation.
        /// </returns>
        public static async Task LoadFromMemory(this BitmapImage image, byte[] data)
        {
            // data must not be null; the MemoryStream constructor throws on null.
            using (var stream = new MemoryStream(data))
            {
                image.SetSource(stream);
            }
        }

        /// <summary>
        /// Loads the image from the IsoStore.
        /// </summary>
        /// <param name="image">
        /// The image.
        /// </param>
        /// <param name="path">
        /// The path.
        /// </param>
        /// <returns>
        /// A <see cref="Task"/> which represents the loading operation.
        /// </returns>
        public static async Task LoadFromIsoStoreAsync(this BitmapImage image, string path)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // A missing file is reported as ArgumentException rather than the file-not-found
                // error OpenFile would raise.
                if (!store.FileExists(path))
                {
                    throw new ArgumentException();
                }
            
                using (var stream = store.OpenFile(path, FileMode.Open))
                {
                    image.SetSource(stream);
                }
            }
        }

        #endregion

        #region AppData

        /// <summary>
        /// Loads text from the IsoStore.
        /// </summary>
        /// <param name="path">
        /// The path.
        /// </param>
        /// <returns>
        /// A <see cref="Task{T}"/> which represents the async operation, containing the loaded data
        /// as a <see cref="string"/>.
        /// </returns>
        public static async Task<string> LoadTextFromIsoStoreAsync(string path)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // A missing file throws ArgumentException here, unlike LoadTextFromFile, which
                // returns an empty string.
                if (!store.FileExists(path))
                {
                    throw new ArgumentException();
                }

                // The store and the stream stay open until ReadToEndAsync finishes, because the
                // using blocks span the await.
                using (var stream = store.OpenFile(path, FileMode.Open))
                using (var reader = new StreamReader(stream))
                {
                    return await reader.ReadToEndAsync();
                }
            }
        }

        /// <summary>
        /// Saves the text to the IsoStore.
        /// </summary>
        /// <param name="path">
        /// The path.
        /// </param>
        /// <param name="text">
        /// The text.
        /// </param>
        public static void SaveToIsoStore(string path, string text)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var stream = store.OpenFile(path, FileMode.Create))
            using (var writer = new StreamWriter(stream))
            {
                writer.Write(text);
            }
        }


        /// <summary>
        /// Saves the bytes to the IsoStore.
        /// </summary>
        /// <param name="path">
        /// The path.
        /// </param>
        /// <param name="bytes">
        /// The bytes.
        /// </param>
        public static void SaveToIsoStore(string path, byte[] bytes)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var stream = store.OpenFile(path, FileMode.Create))
            {
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// Saves the text to the IsoStore.
        /// </summary>
        /// <param name="path">
        /// The path.
        /// </param>
        /// <param name="text">
        /// The text.
        /// </param>
        public static async Task SaveToIsoStoreAsync(string path, string text)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var stream = store.OpenFile(path, FileMode.Create))
            using (var writer = new StreamWriter(stream))
            {
                await writer.WriteAsync(text);
            }
        }


        /// <summary>
        /// Saves the bytes to the IsoStore.
        /// </summary>
        /// <param name="path">
        /// The path.
        /// </param>
        /// <param name="bytes">
        /// The bytes.
        /// </param>
        public static async Task SaveToIsoStoreAsync(string path, byte[] bytes)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var stream = store.OpenFile(path, FileMode.Create))
            {
                await stream.WriteAsync(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// Opens a <see cref="Stream"/> over the stream for a given file in
        /// the IsoStore for reading.
        /// </summary>
        /// <param name="path">
        /// The path.
        /// </param>
        /// <returns>
        /// The stream.
        /// </returns>
        public static Stream OpenFromIsoStore(string path)
        {
            // The store is disposed on return while the returned stream stays open. The caller
            // owns the stream and must dispose it.
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                return store.OpenFile(path, FileMode.Open, FileAccess.Read);
            }
        }

        /// <summary>
        /// Reads the text of a given file in the IsoStore; To be used with
        /// known, small-size files.
        /// </summary>
        /// <param name="path">
        /// The path.
        /// </param>
        /// <returns>
        /// The text.
        /// </returns>
        public static string ReadFromIsoStore(string path)
        {
            // This reads the whole file into one string, so it suits only small files.
            // FileMode.Open throws when the file is missing.
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var stream = store.OpenFile(path, FileMode.Open, FileAccess.Read))
            using (var sr = new StreamReader(stream))
            {
                return sr.ReadToEnd();
            }
        }

        /// <summary>
        /// Reads the text of a given file in the IsoStore; To be used with
        /// known, small-size files.
        /// </summary>
        /// <param name="path">
        /// The path.
        /// </param>
        /// <returns>
        /// A <see cref="Task{T}"/> which represents the async operation, containing the loaded data
        /// as a <see cref="string"/>.
        /// </returns>
        public static async Task<string> ReadFromIsoStoreAsync(string path)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var stream = store.OpenFile(path, FileMode.Open, FileAccess.Read))
            using (var sr = new StreamReader(stream))
            {
                return await sr.ReadToEndAsync();
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Sets the source from a resource image file.
        /// </summary>
        /// <param name="image">
        /// The image.
        /// </param>
        /// <param name="uri">
        /// The URI of the resource to load the image from.
        /// </param>
        /// <returns>
        /// A Task which represents the loading operation
        /// </returns>
        public static async Task SetSourceFromResource(this WriteableBitmap image, Uri uri)
        {
            using (var stream = Application.GetResourceStream(uri).Stream)
            {
                image.SetSource(stream);
            }
        }


        /// <summary>
        /// Checks whether a file exist in the IsoStore.
        /// </summary>
        /// <param name="path">
        /// The path.
        /// </param>
        /// <returns>
        /// <c>true</c> if the file exists; otherwise, <c>false</c>.
        /// </returns>
        public static bool FileExistsIsoStore(string path)
        {
            // Unlike IsFileExists, an error while opening the store propagates to the caller
            // instead of returning false.
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                return store.FileExists(path);
            }
        }


        #region Isolated Settings Storage Helpers


        /// <summary>
        /// Adds or updates a setting with the given key and value.
        /// </summary>
        /// <param name="key">
        /// The key for this <paramref name="value"/>.
        /// </param>
        /// <param name="value">
        /// The value to store in <paramref name="key"/>.
        /// </param>
        public static void AddOrUpdateInSettings(string key, object value)
        {
            try
            {
                lock (isoStoreSettingsLock)
                {
                    var settings = IsolatedStorageSettings.ApplicationSettings;
                    // Contains and then Add or the indexer must run under the lock. Without it,
                    // two threads adding the same new key could both see it missing, and the
                    // second Add would throw.
                    if (!settings.Contains(key))
                    {
                        settings.Add(key, value);
                    }
                    else
                    {
                        settings[key] = value;
                    }

                    // Save writes the whole settings dictionary to storage. Without it, the change
                    // stays in memory only. A failed Save is swallowed, so the value may exist in
                    // memory but not on disk.
                    settings.Save();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Adds or updates a setting with the given key and value, asynchronously.
        /// </summary>
        /// <param name="key">
        /// The key for this <paramref name="value"/>.
        /// </param>
        /// <param name="value">
        /// The value to store in <paramref name="key"/>.
        /// </param>
        /// <returns>
        /// A <see cref="Task"/> which represents the async operation.
        /// </returns>
        public static async Task AddOrUpdateInSettingsAsync(string key, object value)
        {
            // Task.Run moves the lock wait and the Save off the calling thread. Errors are still
            // swallowed, so the returned task always completes without fault.
            await Task.Run(() =>
            {
                try
                {
                    lock (isoStoreSettingsLock)
                    {
                        var settings = IsolatedStorageSettings.ApplicationSettings;
                        if (!settings.Contains(key))
                        {
                            settings.Add(key, value);
                        }
                        else
                        {
                            settings[key] = value;
                        }

                        settings.Save();
                    }
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// Reads a value from isolated settings storage or default T.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="key">The key.</param>
        /// <returns>The requested (or default) value.</returns>
        /// <exception cref="System.Exception">Generically catches exceptions and returns default.</exception>
        public static T ReadFromSettings<T>(string key)
        {

            try
            {
                // The stored value is unboxed with a plain cast. A value stored as int and read as
                // long throws InvalidCastException, which lands here and yields default(T).
                return ReadFromSettingsBase(key, default(T));
            }
            catch (Exception)
            {
            }
            return default(T);

        }

        /// <summary>
        /// Reads a value from isolated settings storage or a default value.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The requested (or default) value.</returns>
        /// <exception cref="System.Exception">Generically catches exceptions and returns defaultValue.</exception>
        public static T ReadFromSettings<T>(string key, T defaultValue)
        {

            try
            {
                return ReadFromSettingsBase(key, defaultValue);
            }
            catch (Exception)
            {
            }
            return defaultValue;

        }

        /// <summary>
        /// Reads a value from isolated settings storage or a default value.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The requested (or default) value.</returns>
        private static T ReadFromSettingsBase<T>(string key, T defaultValue)
        {

            // This takes the same lock as the writers, so a read never sees a half-finished
            // add-or-update. The cast can throw, and callers rely on the public wrappers to catch
            // it.
            lock (isoStoreSettingsLock)
            {
                var settings = IsolatedStorageSettings.ApplicationSettings;
                if (settings.Contains(key))
                {
                    return (T)settings[key];
                }
                else
                {
                    return defaultValue;
                }
            }
        }

        /// <summary>
        /// Reads a value from isolated settings storage on a background thread and returns its value asynchronously.
        /// </summary>
        /// <typeparam name="T">The return type.</typeparam>
        /// <param name="key">The key.</param>
        /// <returns>A <see cref="Task"/> that represents the value requested from isolated setttings.</returns>
        public static Task<T> ReadFromSettingsAsync<T>(string key)
        {
            // The result is delivered through a TaskCompletionSource filled from Task.Run. The
            // returned task never faults, because a failure inside completes it with default(T)
            // instead.
            TaskCompletionSource<T> tcs = new TaskCompletionSource<T>();

            Task.Run(() =>
            {
                bool failed = false;

                try
                {
                    T result = default(T);
                    lock (isoStoreSettingsLock)
                    {
                        var settings = IsolatedStorageSettings.ApplicationSettings;

                        if (settings.Contains(key))
                        {
                            // A type mismatch throws here, before SetResult, so the catch path is
                            // the only one that sets the result in that case.
                            result = (T)settings[key];
                        }
                        else
                        {
                            result = default(T);
                        }
                    }
                    tcs.SetResult(result);
                }
                catch (Exception)
                {
                    // The flag marks that an exception occurred. The default is
                    // then set outside the catch.
                    failed = true;
                }

                if (failed)
                {
                    tcs.SetResult(default(T));
                }
            });

            return tcs.Task;
        }


        /// <summary>
        /// Reads a value from isolated settings storage or default value.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="key">The key.</param>
        /// <returns>The requested (or default) value.</returns>
        /// <exception cref="System.Exception">Generically catches exceptions and returns the default value.</exception>
        public static T GetValueOrDefaultFromSettings<T>(string Key, T defaultValue)
        {

            try
            {
                lock (isoStoreSettingsLock)
                {
                    var settings = IsolatedStorageSettings.ApplicationSettings;
                    if (settings.Contains(Key))
                    {
                        // This is the same rule as ReadFromSettings(key, defaultValue). A missing
                        // key or a failed cast both return defaultValue.
                        return (T)settings[Key];
                    }
                    else
                    {
                        return defaultValue;
                    }
                }
            }
            catch (Exception)
            {
            }
            return defaultValue;

        }

        /// <summary>
        /// Reads a value from isolated settings storage or default value, asynchronously (on a background thread).
        /// </summary>
        /// <typeparam name="T">The return type.</typeparam>
        /// <param name="key">The key.</param>
        /// <returns>A <see cref="Task"/> that represents the async operation.</returns>
        public static Task<T> GetValueOrDefaultFromSettingsAsync<T>(string Key, T defaultValue)
        {
            TaskCompletionSource<T> tcs = new TaskCompletionSource<T>();

            Task.Run(() =>
            {
                bool failed = false;

                try
                {
                    lock (isoStoreSettingsLock)
                    {
                        var settings = IsolatedStorageSettings.ApplicationSettings;
                        if (settings.Contains(Key))
                        {
                            // SetResult is called inside the lock, so any continuation that runs
                            // synchronously runs while the settings lock is held.
                            tcs.SetResult((T)settings[Key]);
                        }
                        else
                        {
                            tcs.SetResult(defaultValue);
                        }
                    }
                }
                catch (Exception)
                {
                    // The flag marks a failure, such as an invalid cast before SetResult, and
                    // leads to completing with defaultValue below.
                    failed = true;
                }

                if (failed)
                {
                    tcs.SetResult(defaultValue);
                }
            });

            return tcs.Task;
        }


        /// <summary>
        /// Deletes the key from settings.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <exception cref="System.Exception">Generically catches exceptions and performs no action.</exception>
        public static void DeleteKeyFromSettings(string key)
        {


            try
            {
                lock (isoStoreSettingsLock)
                {
                    var settings = IsolatedStorageSettings.ApplicationSettings;
                    // Save runs only when a key was actually removed, so deleting a missing key
                    // does not touch storage.
                    if (settings.Contains(key))
                    {
                        settings.Remove(key);
                        settings.Save();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Deletes the key from settings on a background thread.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>
        /// A <see cref="Task" /> that represents the async operation.
        /// </returns>
        /// <exception cref="System.Exception">Generically catches exceptions and performs no action.</exception>
        public static async Task DeleteKeyFromSettingsAsync(string key)
        {
            // This is the same as DeleteKeyFromSettings but off the calling thread. The task
            // always completes without fault.
            await Task.Run(() =>
            {
                try
                {
                    lock (isoStoreSettingsLock)
                    {
                        var settings = IsolatedStorageSettings.ApplicationSettings;
                        if (settings.Contains(key))
                        {
                            settings.Remove(key);
                            settings.Save();
                        }
                    }
                }
                catch (Exception)
                {
                }
            });
        }


        #endregion


        #region WinRT Helpers

        /// <summary>
        /// Gets the file if it exists; otherwise, null.
        /// </summary>
        /// <param name="name">
        /// The name.
        /// </param>
        /// <returns>
        /// A <see cref="Task" /> which represents the asynchronous operation.
        /// </returns>
        public static async Task<StorageFile> GetFileOrNullAsync(this StorageFolder folder, string name)
        {
            try
            {
                // GetFileAsync throws when the file is missing. Every exception, including access
                // errors, is turned into null, so null does not prove the file is absent.
                var file = await folder.GetFileAsync(name);
                return file;
            }
            catch
            {
                return null;
            }
        }

        #endregion

    }
}
