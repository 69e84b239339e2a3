using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using Ixnotia.Locker.Interfaces;

namespace Ixnotia.Locker.WP8.Common
{
    /// <summary>
    /// A Windows Phone 8 specific implementation of the <see cref="IStorageProvider"/> interface. Wraps an <see cref="IsolatedStorageFile"/>
    /// </summary>
    public class StorageProvider : IStorageProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StorageProvider"/> class.
        /// </summary>
        /// <param name="isoFile">The iso file.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="isoFile"/>is null</exception>
        public StorageProvider(IsolatedStorageFile isoFile) {
            if (isoFile == null) {
                throw new ArgumentNullException("isoFile");
            }

            // This provider takes ownership of the store and closes it in Dispose.
            _isoFile = isoFile;
        }

        #region Implementation of IStorageProvider

        /// <summary>
        /// Determines whether the specified file exists.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <returns>
        ///   <c>true</c> if the specified file exists; otherwise, <c>false</c>.
        /// </returns>
        public bool FileExists(string path) {
            return _isoFile.FileExists(path);
        }

        /// <summary>
        /// Opens the file using read only access.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <returns>A <see cref="Stream"/> with read only access to the specified file.</returns>
        public Stream OpenFile(string path) {
            return _isoFile.OpenFile(path, FileMode.Open, FileAccess.Read);
        }

        /// <summary>
        /// Opens the file using read and write access.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <returns>A <see cref="Stream"/> with read and write access to the specified file.</returns>
        public Stream OpenFileReadWrite(string path) {
            return _isoFile.OpenFile(path, FileMode.Open, FileAccess.ReadWrite);
        }

        /// <summary>
        /// Opens the file using write only access with append and overwrite permissions.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <returns>A <see cref="Stream"/> with write only access to the specified file.</returns>
        public Stream OpenFileAppendWrite(string path) {
            return _isoFile.OpenFile(path, FileMode.Append, FileAccess.Write);
        }

        /// <summary>
        /// FileShare.Write lets other streams write to the same file while this one is open. Append
        /// creates a missing file and starts writing at its end.
        /// </summary>
        public Stream OpenFileAppendWriteShared(string path) {
            return _isoFile.OpenFile(path, FileMode.Append, FileAccess.Write, FileShare.Write);
        }

        /// <summary>
        /// Creates a new file using read and write access with overwrite permissions.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <returns>A <see cref="Stream"/> with read and write access to the specified file.</returns>
        public Stream CreateFile(string path) {
            // FileMode.Create truncates an existing file to zero length.
            return _isoFile.OpenFile(path, FileMode.Create);
        }

        /// <summary>
        /// Opens a file or creates it if it doesn't exist using read and write access.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <returns>A <see cref="Stream"/> with read and write access to the specified file.</returns>
        public Stream OpenOrCreateFile(string path) {
            return _isoFile.OpenFile(path, FileMode.OpenOrCreate);
        }

        /// <summary>
        /// Deletes the specified file.
        /// </summary>
        /// <param name="path">The file path.</param>
        public void DeleteFile(string path) {
            _isoFile.DeleteFile(path);
        }

        /// <summary>
        /// Determines whether the specified directory exists.
        /// </summary>
        /// <param name="path">The path of the directory.</param>
        /// <returns>
        /// <c>true</c> if the specified directory exists; otherwise, <c>false</c>.
        /// </returns>  
        public bool DirectoryExists(string path)
        {
            return _isoFile.DirectoryExists(path);
        }

        /// <summary>
        /// Creates a directory.
        /// </summary>
        /// <param name="dir">The path of the directory to be created.</param>
        public void CreateDirectory(string dir)
        {
            _isoFile.CreateDirectory(dir);
        }

        /// <summary>
        /// Deletes a directory recursively.
        /// </summary>
        /// <param name="dir">The directory to be deleted.</param>
        public void DeleteDirectory(string dir)
        {
            // A missing directory is not an error, so deleting twice does nothing the second time.
            if (!_isoFile.DirectoryExists(dir)) {
                return;
            }

            // IsolatedStorageFile.DeleteDirectory only removes an empty directory, so subfolders
            // are emptied and removed first, then files, then the directory itself. The store
            // returns bare names, so each is joined back to dir before recursing.
            string[] folders = _isoFile.GetDirectoryNames(Path.Combine(dir, "*.*")).Select(folder => dir + "/" + folder).ToArray();

            foreach (string folder in folders) {
                DeleteDirectory(folder);
            }

            string[] files = _isoFile.GetFileNames(Path.Combine(dir, "*.*"));

            foreach (string file in files) {
                _isoFile.DeleteFile(Path.Combine(dir, file));
            }

            _isoFile.DeleteDirectory(dir);
        }

        /// <summary>
        /// Gets the date and time the file was created.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <returns>The creation date.</returns>
        public DateTime GetCreationTime(string path) {
            // Only the DateTime part is returned; the offset is dropped.
            return _isoFile.GetCreationTime(path).DateTime;
        }

        /// <summary>
        /// Deletes any common-list caches that exist within the specified directory path.
        /// </summary>
        /// <param name="dir">The directory path.</param>
        /// <param name="cacheKey">The cache key.</param>
        public void DeleteCommonListFiles(string dir, string cacheKey) {
            // A null or empty key deletes nothing.
            if (string.IsNullOrEmpty(cacheKey)) {
                return;
            }

            if (!_isoFile.DirectoryExists(dir)) {
                return;
            }

            // Cached files are named by GetUniqueTempPathFromUri, which starts each name with the
            // key's 40-character hash. This pattern therefore matches every file cached under this
            // key, whatever its URI.
            string[] fileNames = _isoFile.GetFileNames(Path.Combine(dir, GetHashedString(cacheKey) + "*.*"));

            foreach (string fileName in fileNames) {
                DeleteFile(Path.Combine(dir, fileName));
            }
        }

        /// <summary>
        /// Generates a unique path from a URI and cache key for temporary storage within a specified directory path.
        /// </summary>
        /// <param name="dir">The directory path.</param>
        /// <param name="cacheKey">The cache key.</param>
        /// <param name="uri">The URI.</param>
        /// <param name="fileExtension">Optional file extension.</param>
        /// <returns>A file path.</returns>
        public string GetUniqueTempPathFromUri(string dir, string cacheKey, Uri uri, string fileExtension) {
            if(!DirectoryExists(dir)) {
                CreateDirectory(dir);
            }

            // The name is 40 hex characters from the key, then 40 from the absolute URI, then
            // fileExtension as given. No dot is added, so callers pass ".jpg" rather than "jpg".
            // The same key and URI always give the same path. The directory is created first, so
            // the path can be opened for writing at once.
            return Path.Combine(dir, (GetHashedString(cacheKey) + GetHashedString(uri.AbsoluteUri)) + fileExtension);
        }

        /// <summary>
        /// Deletes any expired cached files within the specified directory path.
        /// </summary>
        /// <param name="dir">The directory path.</param>
        /// <param name="timeToLiveMinutes">The cache time-to-live in minutes.</param>
        public void DeleteDeadFiles(string dir, int timeToLiveMinutes) {
            if (!_isoFile.DirectoryExists(dir)) {
                return;
            }

            // Grab all files which have expired
            string[] results = _isoFile.GetFileNames(Path.Combine(dir, "*.*")).Where(fileName => _isoFile.GetCreationTime(Path.Combine(dir, fileName)) <= DateTime.Now.AddMinutes(-1 - timeToLiveMinutes)).ToArray();
            // A file is removed only when it was created at least timeToLiveMinutes plus one
            // minute ago. With 60, a file must be 61 minutes old. The query is copied to an array
            // before any deletion, so deleting does not disturb the listing.
            foreach (string fileName in results) {
                // Delete each file which has expired
                _isoFile.DeleteFile(Path.Combine(dir, fileName));
            }
        }

        /// <summary>
        /// Determines whether the specified space is available.
        /// </summary>
        /// <param name="length">The space required.</param>
        /// <returns>
        ///   <c>true</c> if the space is available; otherwise, <c>false</c>.
        /// </returns>
        public bool HasRoomFor(double length)
        {
            return _isoFile.AvailableFreeSpace >= length;
        }

        /// <summary>
        /// Requests extra storage space.
        /// </summary>
        /// <param name="length">The space required.</param>
        /// <param name="padding">Additional padding to prevent immenent storage request.</param>
        /// <returns>
        ///   <c>true</c> if the requested space is available; otherwise, <c>false</c>.
        /// </returns>
        public bool RequestRoomFor(double length, double padding = 131072)
        {
            // The quota is grown so that length plus padding is free afterwards. With length
            // 1,000,000, padding 131072 (128 KiB) and 200,000 free, req is 931,072 and the new
            // quota is the old quota plus 931,072. The cast drops any fraction.
            double req = (length + padding) - _isoFile.AvailableFreeSpace;
            if (req <= 0) {
                return true;
            }
            return _isoFile.IncreaseQuotaTo(_isoFile.Quota + (long)req);
        }

        /// <summary>
        /// Computes a SHA1 hash for an input string
        /// </summary>
        /// <param name="inputString">Input string</param>
        /// <returns>Hashed string</returns>
        private static string GetHashedString(string inputString)
        {
            StringBuilder sb = new StringBuilder();
            // Each of SHA-1's 20 bytes becomes two uppercase hex digits, giving a 40-character
            // name that is safe in file names. UTF-8 makes the same input always give the same
            // name.
            lock (Sha1) {
                Array.ForEach(Sha1.ComputeHash(Encoding.UTF8.GetBytes(inputString)), b => sb.Append(b.ToString("X2")));
            }
            return sb.ToString();
        }

        #endregion

        #region Implementation of IDisposable

        /// <summary>
        /// Releases the resources used by this instance.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the resources used by this instance.
        /// </summary>
        /// <param name="disposing"><c>true</c> when disposing, else <c>false</c></param>
        protected virtual void Dispose(bool disposing) {
            // Clearing the field makes further Dispose calls do nothing.
            if(disposing && _isoFile != null) {
                _isoFile.Dispose();
                _isoFile = null;
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// The underlying <see cref="IsolatedStorageFile"/> instance
        /// </summary>
        private IsolatedStorageFile _isoFile;
        private static readonly System.Security.Cryptography.SHA1Managed Sha1 = new System.Security.Cryptography.SHA1Managed();

        #endregion
    }
}
