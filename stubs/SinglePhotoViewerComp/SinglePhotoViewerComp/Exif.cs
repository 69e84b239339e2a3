// Stands in for the phone's native single-photo viewer component: the Exif fields of the shown image that the
// metadata overlay reads. The stand-in reads no Exif, so the viewer's Exif is null.
namespace SinglePhotoViewerComp
{
    public sealed class Exif
    {
        public ExifTag<string> DateTimeDigitized { get; set; }

        public ExifTag<int> ISOSpeedRatings { get; set; }

        public ExifTag<ExifRational> ExposureTime { get; set; }

        public ExifTag<int> WhiteBalance { get; set; }

        public ExifTag<int> LightSource { get; set; }

        public ExifTag<ExifRational> ExposureBiasValue { get; set; }
    }
}
