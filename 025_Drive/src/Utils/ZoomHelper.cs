namespace Drive.Utils
{
    /// <summary>
    /// Preset map zoom levels; a larger value zooms closer.
    /// </summary>
    public static class ZoomHelper
    {
        /// <summary>
        /// Chain of constants denoting the zoomlevel.
        /// </summary>
        public const double Street = 17.41500;
        /// <summary>
        /// City, State and Country sit about 3 levels apart: 11.32 to 8.32 to 5.32.
        /// </summary>
        public const double City = 11.32404;
        public const double State = 8.32228;
        public const double Country = 5.32222;
    }
}
