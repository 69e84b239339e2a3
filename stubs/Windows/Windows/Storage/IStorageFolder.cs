// Stand-in for the phone's Windows.Storage.IStorageFolder (Windows Runtime).
using Windows.Foundation;

namespace Windows.Storage
{
    public interface IStorageFolder : IStorageItem
    {
        IAsyncOperation<StorageFile> CreateFileAsync(string desiredName, CreationCollisionOption options);
        IAsyncOperation<StorageFolder> CreateFolderAsync(string desiredName, CreationCollisionOption options);
        IAsyncOperation<StorageFile> GetFileAsync(string name);
        IAsyncOperation<StorageFolder> GetFolderAsync(string name);
    }
}
