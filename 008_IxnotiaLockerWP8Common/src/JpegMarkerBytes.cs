/*
 * Holds byte constants named after the JPEG SOI, SOS and APP1 markers.
 */
namespace Ixnotia.Locker.WP8.Common
{
    public static class JpegMarkerBytes
    {
        public const byte SOI = 0xD8;
        public const byte SOS = 0xDA;
        public const byte APP1 = 0xE1;
    }
}
