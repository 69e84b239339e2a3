namespace SharpGIS.ZLib {

    internal static class ZlibConstants {
        /// <summary>
        /// The maximum allowable window bits.
        /// </summary>
        public const int WindowBitsMax = 15; // 32K LZ77 window
        /// <summary>
        /// The default window bits.
        /// </summary>
        public const int WindowBitsDefault = WindowBitsMax;

        /// <summary>
        /// Status codes returned by the codec. Negative values are errors.
        /// </summary>
        public const int Z_OK = 0;
        public const int Z_STREAM_END = 1;
        public const int Z_NEED_DICT = 2;
        public const int Z_STREAM_ERROR = (-2);
        public const int Z_DATA_ERROR = (-3);
        public const int Z_BUF_ERROR = (-5);

        /// <summary>
        /// The default working buffer is 8192 bytes.
        /// </summary>
        public const int WorkingBufferSizeDefault = 1024*8;
        /// <summary>
        /// Smallest working buffer allowed.
        /// </summary>
        public const int WorkingBufferSizeMin = 128;
    }
}
