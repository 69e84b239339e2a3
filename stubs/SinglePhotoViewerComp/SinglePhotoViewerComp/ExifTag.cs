// Stands in for the phone's native single-photo viewer component: one Exif field of the shown image.
namespace SinglePhotoViewerComp
{
    public sealed class ExifTag<T>
    {
        public bool HasTag { get; set; }

        public T Value { get; set; }
    }
}
