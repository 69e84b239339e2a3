using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Resources;

namespace Alrovia.Foundation.IO
{
    /// <summary>
    /// The application's isolated store with one file open at a time (Open, then Read or Write, then Close), and
    /// helpers that move a whole file between the store, a buffer and the application package.
    /// </summary>
    public class IsolatedStorageFileEx
    {
        private IsolatedStorageFileStream _stream;

        private static IsolatedStorageFile Store
        {
            get { return IsolatedStorageFile.GetUserStoreForApplication(); }
        }

        public bool FileExists(string path)
        {
            return Store.FileExists(path);
        }

        public bool DirectoryExists(string dir)
        {
            return Store.DirectoryExists(dir);
        }

        public void CreateDirectory(string dir)
        {
            Store.CreateDirectory(dir);
        }

        public void DeleteFile(string path)
        {
            Store.DeleteFile(path);
        }

        /// <summary>Opens the file; false when it can't be opened.</summary>
        public bool Open(string path, FileMode mode)
        {
            try
            {
                _stream = Store.OpenFile(path, mode);
                return true;
            }
            catch (Exception e) when (e is IOException || e is IsolatedStorageException || e is UnauthorizedAccessException)
            {
                _stream = null;
                return false;
            }
        }

        public long Length()
        {
            return _stream.Length;
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            return _stream.ReadAtLeast(new Span<byte>(buffer, offset, count), count, false);
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            _stream.Write(buffer, offset, count);
        }

        public void Close()
        {
            if (_stream != null)
            {
                _stream.Dispose();
                _stream = null;
            }
        }

        /// <summary>The file's bytes, or null when it is not in the store.</summary>
        public static void LoadBufferFromFile(string path, out byte[] buffer)
        {
            buffer = null;
            IsolatedStorageFileEx file = new IsolatedStorageFileEx();
            if (file.FileExists(path) && file.Open(path, FileMode.Open))
            {
                buffer = new byte[file.Length()];
                file.Read(buffer, 0, buffer.Length);
                file.Close();
            }
        }

        public static void SaveBufferToFile(string path, byte[] buffer)
        {
            IsolatedStorageFileEx file = new IsolatedStorageFileEx();
            if (file.Open(path, FileMode.Create))
            {
                file.Write(buffer, 0, buffer.Length);
                file.Close();
            }
        }

        /// <summary>Copies a file of the application package into the store.</summary>
        public static void CopyResFile(string resourcePath, string path)
        {
            StreamResourceInfo resource = Application.GetResourceStream(new Uri(resourcePath, UriKind.Relative));
            if (resource != null)
            {
                using (Stream input = resource.Stream)
                using (MemoryStream data = new MemoryStream())
                {
                    input.CopyTo(data);
                    SaveBufferToFile(path, data.ToArray());
                }
            }
        }
    }
}
