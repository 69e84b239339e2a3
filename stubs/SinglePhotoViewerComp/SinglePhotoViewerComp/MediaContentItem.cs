// Stands in for the phone's native single-photo viewer component: one image to show, by path or in memory.
using Windows.Storage.Streams;

namespace SinglePhotoViewerComp
{
    public interface MediaContentItem
    {
        string Uri { get; }

        string Extension { get; }

        IBuffer Buffer { get; }
    }
}
