namespace Lumia.JpegApplicationDataParserLibrary
{
    /// <summary>
    /// An internal class to represent a region of a byte (uint8) array.
    /// The region is represented by the array composed of the offset (starting position)
    /// and length of that specific region.
    ///
    /// Properties
    /// Data: The original global data array
    /// Offset: The starting position (zero-based) of the current region
    /// Length: The length of the region
    /// </summary>
    class ByteArrayRegion
    {
        /// <summary>
        /// Constructor with initialization
        /// </summary>
        /// <param name="data">The array representing a complete data of a specific type</param>
        /// <param name="offset">Offset from the beginning of the array</param>
        /// <param name="length">Length of a specific region</param>
        public ByteArrayRegion(byte[] data, int offset, int length)
        {
            // No bounds check is made here; callers must keep offset and length inside data,
            // because readers index Data[Offset .. Offset+Length-1] directly.
            Data = data;
            Offset = offset;
            Length = length;
        }

        /// <summary>
        /// Constructor with minimum initialization
        /// This version sets the length to the actual length of the data array
        /// and the offset to zero
        /// </summary>
        /// <param name="data">The array representing a complete data of a specific type</param>
        public ByteArrayRegion(byte[] data)
        {
            Data = data;

            // With a null array, Offset and Length stay at their default of zero, so the region is
            // empty rather than throwing.
            if (data != null)
            {
                Offset = 0;
                Length = data.Length;
            }
        }

        /// <summary>
        /// The data array that the current region object refers to
        /// </summary>
        public byte[] Data { get; private set; }

        //The offset (zero based) from the beginning of the array
        public int Offset { get; private set; }

        /// <summary>
        /// The length of the current region
        /// </summary>
        public int Length { get; private set; }
    }
}
