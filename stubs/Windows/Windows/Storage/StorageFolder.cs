// Stand-in for the phone's Windows.Storage.StorageFolder (Windows Runtime): a real folder on this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Windows.Foundation;
using Windows.Storage.FileProperties;

namespace Windows.Storage
{
    public sealed class StorageFolder : IStorageFolder
    {
        internal StorageFolder(string path)
        {
            Path = global::System.IO.Path.GetFullPath(path);
        }

        public string Name
        {
            get { return global::System.IO.Path.GetFileName(Path.TrimEnd(global::System.IO.Path.DirectorySeparatorChar)); }
        }

        public string DisplayName
        {
            get { return Name; }
        }

        public string Path { get; private set; }

        public DateTimeOffset DateCreated
        {
            get { return new DateTimeOffset(Directory.GetCreationTime(Path)); }
        }

        public static IAsyncOperation<StorageFolder> GetFolderFromPathAsync(string path)
        {
            return StorageItem.Run(() =>
            {
                // A path that is there as given (the phone's pictures folder, see MediaLibraryExtensions) stays as it is.
                string full = Directory.Exists(path) ? path : AppDataLocation.Normalize(path);
                if (!Directory.Exists(full))
                {
                    throw new FileNotFoundException("The folder does not exist.", path);
                }
                return new StorageFolder(full);
            });
        }

        public IAsyncOperation<StorageFile> CreateFileAsync(string desiredName)
        {
            return CreateFileAsync(desiredName, CreationCollisionOption.FailIfExists);
        }

        public IAsyncOperation<StorageFile> CreateFileAsync(string desiredName, CreationCollisionOption options)
        {
            return StorageItem.Run(() =>
            {
                string path = StorageItem.Target(Path, desiredName, options);
                if (path == null)
                {
                    return Existing<StorageFile>(desiredName);
                }
                File.Create(path).Dispose();
                return new StorageFile(path);
            });
        }

        public IAsyncOperation<StorageFolder> CreateFolderAsync(string desiredName)
        {
            return CreateFolderAsync(desiredName, CreationCollisionOption.FailIfExists);
        }

        public IAsyncOperation<StorageFolder> CreateFolderAsync(string desiredName, CreationCollisionOption options)
        {
            return StorageItem.Run(() =>
            {
                string path = StorageItem.Target(Path, desiredName, options);
                if (path == null)
                {
                    return Existing<StorageFolder>(desiredName);
                }
                Directory.CreateDirectory(path);
                return new StorageFolder(path);
            });
        }

        public IAsyncOperation<StorageFile> GetFileAsync(string name)
        {
            return StorageItem.Run(() => Existing<StorageFile>(name));
        }

        public IAsyncOperation<StorageFolder> GetFolderAsync(string name)
        {
            return StorageItem.Run(() => Existing<StorageFolder>(name));
        }

        public IAsyncOperation<IReadOnlyList<StorageFile>> GetFilesAsync()
        {
            return StorageItem.Run(() => (IReadOnlyList<StorageFile>)Directory.GetFiles(Path).OrderBy(p => p, StringComparer.Ordinal).Select(p => new StorageFile(p)).ToList());
        }

        public IAsyncOperation<IReadOnlyList<StorageFolder>> GetFoldersAsync()
        {
            return StorageItem.Run(() => (IReadOnlyList<StorageFolder>)Directory.GetDirectories(Path).OrderBy(p => p, StringComparer.Ordinal).Select(p => new StorageFolder(p)).ToList());
        }

        public IAsyncAction DeleteAsync()
        {
            return DeleteAsync(StorageDeleteOption.Default);
        }

        // There is no recycle bin: both options delete the folder and what it holds.
        public IAsyncAction DeleteAsync(StorageDeleteOption option)
        {
            return StorageItem.Run(() =>
            {
                if (!Directory.Exists(Path))
                {
                    throw new FileNotFoundException("The folder does not exist.", Path);
                }
                Directory.Delete(Path, true);
            });
        }

        public IAsyncOperation<BasicProperties> GetBasicPropertiesAsync()
        {
            return StorageItem.Properties(new DirectoryInfo(Path));
        }

        private T Existing<T>(string name) where T : class
        {
            string path = global::System.IO.Path.Combine(Path, AppDataLocation.Normalize(name));
            if (typeof(T) == typeof(StorageFile) && File.Exists(path))
            {
                return new StorageFile(path) as T;
            }
            if (typeof(T) == typeof(StorageFolder) && Directory.Exists(path))
            {
                return new StorageFolder(path) as T;
            }
            throw new FileNotFoundException("The item does not exist: " + name, path);
        }
    }
}
