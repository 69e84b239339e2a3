/*
 * X, Y and Z values of the sRGB red, green and blue primaries; the three Y values sum to 1, so
 * full white has luminance 1.
 */
namespace TouchDisplaySettings
{
    public static class sRGB
    {
        public const double RedX = 0.4124;
        public const double RedY = 0.2126;
        public const double RedZ = 0.0193;
        public const double GreenX = 0.3576;
        public const double GreenY = 0.7152;
        public const double GreenZ = 0.1192;
        public const double BlueX = 0.1805;
        public const double BlueY = 0.0722;
        public const double BlueZ = 0.9505;
    }
}
