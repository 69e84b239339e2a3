// Stands in for the phone's native single-photo viewer component: an Exif rational value.
namespace SinglePhotoViewerComp
{
    public struct ExifRational
    {
        public int Numerator { get; set; }

        public int Denominator { get; set; }
    }
}
