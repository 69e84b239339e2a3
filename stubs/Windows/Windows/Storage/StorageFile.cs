// Stand-in for the phone's Windows.Storage.StorageFile (Windows Runtime): a real file on this machine.
using System;
using System.Collections.Generic;
using System.IO;
using Windows.ApplicationModel;
using Windows.Foundation;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;

namespace Windows.Storage
{
    public sealed class StorageFile : IStorageFile
    {
        private static readonly Dictionary<string, string> ContentTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".jpg", "image/jpeg" },
            { ".jpeg", "image/jpeg" },
            { ".png", "image/png" },
            { ".gif", "image/gif" },
            { ".bmp", "image/bmp" },
            { ".mp4", "video/mp4" },
            { ".wmv", "video/x-ms-wmv" },
            { ".mp3", "audio/mpeg" },
            { ".wav", "audio/wav" },
            { ".txt", "text/plain" },
            { ".xml", "text/xml" },
            { ".json", "application/json" },
            { ".pdf", "application/pdf" },
        };

        internal StorageFile(string path)
        {
            Path = global::System.IO.Path.GetFullPath(path);
        }

        public string Name
        {
            get { return global::System.IO.Path.GetFileName(Path); }
        }

        public string DisplayName
        {
            get { return global::System.IO.Path.GetFileNameWithoutExtension(Path); }
        }

        public string Path { get; private set; }

        public string FileType
        {
            get { return global::System.IO.Path.GetExtension(Path); }
        }

        public string ContentType
        {
            get
            {
                string type;
                return ContentTypes.TryGetValue(FileType, out type) ? type : "application/octet-stream";
            }
        }

        public DateTimeOffset DateCreated
        {
            get { return new DateTimeOffset(File.GetCreationTime(Path)); }
        }

        public static IAsyncOperation<StorageFile> GetFileFromPathAsync(string path)
        {
            return StorageItem.Run(() =>
            {
                // A path that is there as given (the phone's pictures folder, see MediaLibraryExtensions) stays as it is.
                string full = File.Exists(path) ? path : AppDataLocation.Normalize(path);
                if (!File.Exists(full))
                {
                    throw new FileNotFoundException("The file does not exist.", path);
                }
                return new StorageFile(full);
            });
        }

        // ms-appx:/// names the app's installed files, ms-appdata:///local|roaming|temp/ its data folders.
        public static IAsyncOperation<StorageFile> GetFileFromApplicationUriAsync(Uri uri)
        {
            return StorageItem.Run(() =>
            {
                string relative = Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/');
                string folder;
                if (uri.Scheme == "ms-appx")
                {
                    folder = Package.Current.InstalledLocation.Path;
                }
                else if (uri.Scheme == "ms-appdata")
                {
                    int slash = relative.IndexOf('/');
                    string kind = slash < 0 ? relative : relative.Substring(0, slash);
                    relative = slash < 0 ? string.Empty : relative.Substring(slash + 1);
                    folder = kind == "local" ? ApplicationData.Current.LocalFolder.Path
                        : kind == "roaming" ? ApplicationData.Current.RoamingFolder.Path
                        : kind == "temp" ? ApplicationData.Current.TemporaryFolder.Path
                        : null;
                }
                else
                {
                    folder = null;
                }
                if (folder == null)
                {
                    throw new ArgumentException("The URI does not name an application file: " + uri);
                }
                string full = global::System.IO.Path.Combine(folder, AppDataLocation.Normalize(relative));
                if (!File.Exists(full))
                {
                    throw new FileNotFoundException("The file does not exist.", uri.ToString());
                }
                return new StorageFile(full);
            });
        }

        public IAsyncOperation<IRandomAccessStream> OpenAsync(FileAccessMode accessMode)
        {
            return StorageItem.Run(() => (IRandomAccessStream)Open(accessMode));
        }

        public IAsyncOperation<IRandomAccessStreamWithContentType> OpenReadAsync()
        {
            return StorageItem.Run(() => (IRandomAccessStreamWithContentType)Open(FileAccessMode.Read));
        }

        public IAsyncOperation<IInputStream> OpenSequentialReadAsync()
        {
            return StorageItem.Run(() => (IInputStream)Open(FileAccessMode.Read));
        }

        public IAsyncOperation<StorageFile> CopyAsync(IStorageFolder destinationFolder, string desiredNewName, NameCollisionOption option)
        {
            return StorageItem.Run(() =>
            {
                string target = Destination(destinationFolder, desiredNewName, option);
                File.Copy(Path, target, true);
                return new StorageFile(target);
            });
        }

        public IAsyncAction MoveAsync(IStorageFolder destinationFolder, string desiredNewName, NameCollisionOption option)
        {
            return StorageItem.Run(() =>
            {
                string target = Destination(destinationFolder, desiredNewName, option);
                File.Move(Path, target, true);
                Path = target;
            });
        }

        public IAsyncAction DeleteAsync()
        {
            return DeleteAsync(StorageDeleteOption.Default);
        }

        // There is no recycle bin: both options delete the file.
        public IAsyncAction DeleteAsync(StorageDeleteOption option)
        {
            return StorageItem.Run(() =>
            {
                if (!File.Exists(Path))
                {
                    throw new FileNotFoundException("The file does not exist.", Path);
                }
                File.Delete(Path);
            });
        }

        public IAsyncOperation<BasicProperties> GetBasicPropertiesAsync()
        {
            return StorageItem.Properties(new FileInfo(Path));
        }

        // A picture is its own thumbnail; other files have none to show here, so the answer is null.
        public IAsyncOperation<StorageItemThumbnail> GetThumbnailAsync(ThumbnailMode mode)
        {
            return StorageItem.Run(() =>
            {
                if (!ContentType.StartsWith("image/", StringComparison.Ordinal))
                {
                    return null;
                }
                return new StorageItemThumbnail(new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), ContentType);
            });
        }

        private StreamRandomAccess Open(FileAccessMode accessMode)
        {
            FileStream stream = accessMode == FileAccessMode.Read
                ? new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)
                : new FileStream(Path, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
            return new StreamRandomAccess(stream, ContentType);
        }

        private string Destination(IStorageFolder destinationFolder, string desiredNewName, NameCollisionOption option)
        {
            if (!File.Exists(Path))
            {
                throw new FileNotFoundException("The file does not exist.", Path);
            }
            string target = global::System.IO.Path.Combine(destinationFolder.Path, AppDataLocation.Normalize(desiredNewName));
            if (File.Exists(target))
            {
                if (option == NameCollisionOption.GenerateUniqueName)
                {
                    return StorageItem.UniqueName(target);
                }
                if (option == NameCollisionOption.FailIfExists)
                {
                    throw new IOException("Cannot create a file when that file already exists: " + desiredNewName);
                }
            }
            return target;
        }
    }
}
