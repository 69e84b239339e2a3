// Stand-in for the phone's Windows.Storage.FileIO (Windows Runtime): whole-file writes.
using System.IO;
using Windows.Foundation;

namespace Windows.Storage
{
    public static class FileIO
    {
        public static IAsyncAction WriteBytesAsync(IStorageFile file, byte[] buffer)
        {
            return StorageItem.Run(() => File.WriteAllBytes(file.Path, buffer));
        }
    }
}
