// Stands in for the phone's System.IO.IsolatedStorage.IsolatedStorageFile (Silverlight): the app's isolated store is
// a real folder, the same as Windows.Storage's LocalFolder (under PHONE_APPDATA, else the app's own data folder).
// Paths are relative to the store, with '\' or '/'; there is no quota.
using System.Collections.Generic;
using System.Linq;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageFile : IDisposable
    {
        private readonly string root;

        private IsolatedStorageFile(string root)
        {
            this.root = root;
        }

        /// <summary>The store's folder on this machine.</summary>
        internal static string Root { get { return global::Windows.Storage.ApplicationData.Current.LocalFolder.Path; } }

        public static bool IsEnabled { get { return true; } }

        public long AvailableFreeSpace { get { return new DriveInfo(root).AvailableFreeSpace; } }

        public long Quota { get { return long.MaxValue; } }

        public long UsedSize { get { return new DirectoryInfo(root).EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length); } }

        public static IsolatedStorageFile GetUserStoreForApplication()
        {
            return new IsolatedStorageFile(Root);
        }

        /// <summary>The machine's path of a path in the store.</summary>
        internal string FullPath(string path)
        {
            string relative = (path ?? "").Replace('\\', '/');
            // the store's own folder, as LocalFolder's Path gives it, names the same files
            if (relative.StartsWith(root + "/")) return relative;
            return Path.Combine(root, relative.TrimStart('/'));
        }

        public bool IncreaseQuotaTo(long newQuotaSize) { return true; }

        public bool FileExists(string path) { return File.Exists(FullPath(path)); }

        public bool DirectoryExists(string path) { return Directory.Exists(FullPath(path)); }

        public void CreateDirectory(string dir) { Directory.CreateDirectory(FullPath(dir)); }

        public IsolatedStorageFileStream CreateFile(string path) { return new IsolatedStorageFileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.None, this); }

        public IsolatedStorageFileStream OpenFile(string path, FileMode mode) { return new IsolatedStorageFileStream(path, mode, this); }

        public IsolatedStorageFileStream OpenFile(string path, FileMode mode, FileAccess access) { return new IsolatedStorageFileStream(path, mode, access, this); }

        public IsolatedStorageFileStream OpenFile(string path, FileMode mode, FileAccess access, FileShare share) { return new IsolatedStorageFileStream(path, mode, access, share, this); }

        public void DeleteFile(string file)
        {
            if (!FileExists(file)) throw new IsolatedStorageException("Unable to delete file.");
            File.Delete(FullPath(file));
        }

        /// <summary>Deletes an empty folder.</summary>
        public void DeleteDirectory(string dir)
        {
            if (!DirectoryExists(dir) || Directory.EnumerateFileSystemEntries(FullPath(dir)).Any()) throw new IsolatedStorageException("Unable to delete directory.");
            Directory.Delete(FullPath(dir));
        }

        public void CopyFile(string sourceFileName, string destinationFileName) { CopyFile(sourceFileName, destinationFileName, false); }

        public void CopyFile(string sourceFileName, string destinationFileName, bool overwrite) { File.Copy(FullPath(sourceFileName), FullPath(destinationFileName), overwrite); }

        public void MoveFile(string sourceFileName, string destinationFileName) { File.Move(FullPath(sourceFileName), FullPath(destinationFileName)); }

        public void MoveDirectory(string sourceDirectoryName, string destinationDirectoryName) { Directory.Move(FullPath(sourceDirectoryName), FullPath(destinationDirectoryName)); }

        public DateTimeOffset GetCreationTime(string path) { return new DateTimeOffset(File.GetCreationTime(FullPath(path))); }

        public DateTimeOffset GetLastAccessTime(string path) { return new DateTimeOffset(File.GetLastAccessTime(FullPath(path))); }

        public DateTimeOffset GetLastWriteTime(string path) { return new DateTimeOffset(File.GetLastWriteTime(FullPath(path))); }

        public string[] GetFileNames() { return GetFileNames("*"); }

        /// <summary>The names of the files that the pattern ("dir/*.txt", "*", a name) matches.</summary>
        public string[] GetFileNames(string searchPattern) { return Names(searchPattern, Directory.GetFiles); }

        public string[] GetDirectoryNames() { return GetDirectoryNames("*"); }

        public string[] GetDirectoryNames(string searchPattern) { return Names(searchPattern, Directory.GetDirectories); }

        private string[] Names(string searchPattern, Func<string, string, string[]> list)
        {
            string pattern = (searchPattern ?? "*").Replace('\\', '/');
            string dir = FullPath(Path.GetDirectoryName(pattern));
            string name = Path.GetFileName(pattern);
            return Directory.Exists(dir) ? list(dir, name.Length == 0 ? "*" : name).Select(Path.GetFileName).ToArray() : new string[0];
        }

        /// <summary>Removes the store and everything in it.</summary>
        public void Remove()
        {
            if (Directory.Exists(root)) Directory.Delete(root, true);
        }

        public void Close() { }

        public void Dispose() { }
    }
}
