// Stand-in for the phone's Windows.Storage.IStorageFile (Windows Runtime).
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Storage
{
    public interface IStorageFile : IStorageItem
    {
        string FileType { get; }
        string ContentType { get; }
        IAsyncOperation<IRandomAccessStream> OpenAsync(FileAccessMode accessMode);
        IAsyncOperation<IRandomAccessStreamWithContentType> OpenReadAsync();
        IAsyncOperation<IInputStream> OpenSequentialReadAsync();
    }
}
