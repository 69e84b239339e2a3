// Stands in for the phone's native single-photo viewer component: a region of interest (centre and size as
// fractions of the image's width and height, the size along the region's own axes; angle in radians).
using Windows.Foundation;

namespace SinglePhotoViewerComp
{
    public sealed class RegionOfInterestPRT
    {
        public Point Center { get; set; }

        public Size Size { get; set; }

        public float Angle { get; set; }
    }
}
