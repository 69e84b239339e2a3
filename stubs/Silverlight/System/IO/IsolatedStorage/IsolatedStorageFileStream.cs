// Stands in for the phone's System.IO.IsolatedStorage.IsolatedStorageFileStream (Silverlight): a file of the app's
// isolated store (IsolatedStorageFile), opened as a real file.
namespace System.IO.IsolatedStorage
{
    public class IsolatedStorageFileStream : FileStream
    {
        public IsolatedStorageFileStream(string path, FileMode mode) : this(path, mode, null) { }

        public IsolatedStorageFileStream(string path, FileMode mode, FileAccess access) : this(path, mode, access, null) { }

        public IsolatedStorageFileStream(string path, FileMode mode, FileAccess access, FileShare share) : this(path, mode, access, share, null) { }

        public IsolatedStorageFileStream(string path, FileMode mode, IsolatedStorageFile isf)
            : this(path, mode, mode == FileMode.Append ? FileAccess.Write : FileAccess.ReadWrite, isf) { }

        public IsolatedStorageFileStream(string path, FileMode mode, FileAccess access, IsolatedStorageFile isf)
            : this(path, mode, access, access == FileAccess.Read ? FileShare.Read : FileShare.None, isf) { }

        public IsolatedStorageFileStream(string path, FileMode mode, FileAccess access, FileShare share, IsolatedStorageFile isf)
            : base(InStore(path, isf), mode, access, share) { }

        /// <summary>A PNG that the app encoded from a bitmap's pixels into the file reports the bitmap's text (see WriteableBitmap).</summary>
        protected override void Dispose(bool disposing)
        {
            string written = disposing && CanWrite ? Name : null;
            base.Dispose(disposing);
            if (written != null) System.Windows.Media.Imaging.WriteableBitmap.ReportEncoded(written);
        }

        /// <summary>The file's path on this machine; a folder that is not in the store is an error of the store.</summary>
        private static string InStore(string path, IsolatedStorageFile isf)
        {
            if (path == null) throw new ArgumentNullException("path");
            string full = (isf ?? IsolatedStorageFile.GetUserStoreForApplication()).FullPath(path);
            if (!Directory.Exists(Path.GetDirectoryName(full))) throw new IsolatedStorageException("Operation not permitted on IsolatedStorageFileStream.");
            return full;
        }
    }
}
