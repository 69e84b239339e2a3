// Stand-in for the phone's Windows.Storage items: what a StorageFile and a StorageFolder share, over a real path on this machine.
using System;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.FileProperties;

namespace Windows.Storage
{
    internal static class StorageItem
    {
        public static IAsyncOperation<T> Run<T>(Func<T> work)
        {
            return new TaskAsyncOperation<T>(Task.Run(work));
        }

        public static IAsyncAction Run(Action work)
        {
            return new TaskAsyncAction(Task.Run(work));
        }

        public static IAsyncOperation<BasicProperties> Properties(FileSystemInfo info)
        {
            return Run(() =>
            {
                info.Refresh();
                if (!info.Exists)
                {
                    throw new FileNotFoundException("The item does not exist.", info.FullName);
                }
                return new BasicProperties(info);
            });
        }

        // The path a new item of that name takes in the folder, by the collision option.
        // Returns null when an existing item is to be opened as it is.
        public static string Target(string folder, string desiredName, CreationCollisionOption option)
        {
            string path = global::System.IO.Path.Combine(folder, AppDataLocation.Normalize(desiredName));
            if (!File.Exists(path) && !Directory.Exists(path))
            {
                return path;
            }
            switch (option)
            {
                case CreationCollisionOption.ReplaceExisting:
                    if (Directory.Exists(path))
                    {
                        Directory.Delete(path, true);
                    }
                    else
                    {
                        File.Delete(path);
                    }
                    return path;
                case CreationCollisionOption.OpenIfExists:
                    return null;
                case CreationCollisionOption.GenerateUniqueName:
                    return UniqueName(path);
                default:
                    throw new IOException("Cannot create a file when that file already exists: " + desiredName);
            }
        }

        public static string UniqueName(string path)
        {
            string folder = global::System.IO.Path.GetDirectoryName(path);
            string name = global::System.IO.Path.GetFileNameWithoutExtension(path);
            string extension = global::System.IO.Path.GetExtension(path);
            for (int n = 2; ; n++)
            {
                string candidate = global::System.IO.Path.Combine(folder, name + " (" + n + ")" + extension);
                if (!File.Exists(candidate) && !Directory.Exists(candidate))
                {
                    return candidate;
                }
            }
        }
    }
}
