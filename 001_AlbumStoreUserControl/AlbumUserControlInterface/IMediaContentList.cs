using Windows.Foundation;

namespace AlbumUserControlInterface
{
    /// <summary>
    /// The items that the control shows, in order.
    /// </summary>
    public interface IMediaContentList
    {
        IAsyncOperation<int> CountAsync();
        IAsyncOperation<IMediaContentItem> GetAtAsync(int index);
        void RemoveAt(int index);
    }
}
