// Stands in for the phone's native single-photo viewer component: the images the viewer can show.
namespace SinglePhotoViewerComp
{
    public interface MediaContentList
    {
        MediaContentItem GetAt(int index);

        int SIZE { get; }
    }
}
