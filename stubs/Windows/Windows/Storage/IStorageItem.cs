// Stand-in for the phone's Windows.Storage.IStorageItem (Windows Runtime).
using System;
using Windows.Foundation;
using Windows.Storage.FileProperties;

namespace Windows.Storage
{
    public interface IStorageItem
    {
        string Name { get; }
        string Path { get; }
        DateTimeOffset DateCreated { get; }
        IAsyncAction DeleteAsync();
        IAsyncAction DeleteAsync(StorageDeleteOption option);
        IAsyncOperation<BasicProperties> GetBasicPropertiesAsync();
    }
}
