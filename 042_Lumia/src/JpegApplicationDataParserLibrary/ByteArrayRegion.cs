/*
 * Describes a window into a byte array without copying it: Data refers to the caller's array, and
 * Offset and Length pick out the bytes in scope. The marker and segment elements of the JPEG
 * parser are built on it.
 */
using System;

namespace Lumia.JpegApplicationDataParserLibrary
{
    /// <summary>
    /// Helper class to describe a region in a byte array.
    /// </summary>
    class ByteArrayRegion
    {
        /// <summary>
        /// Constructor that takes given byte array region as ByteArrayRegion.
        /// </summary>
        /// <param name="data">Byte array.</param>
        /// <param name="offset">Zero offset.</param>
        /// <param name="length">Number of bytes to be taken in scope.</param>
        public ByteArrayRegion(byte[] data, int offset, int length)
        {
            Data = data;
            Offset = offset;
            Length = length;
        }

        /// <summary>
        /// Constructor that takes given byte array region as ByteArrayRegion. 
        /// Zero offset is assumed and entire byte array will be in scope.
        /// </summary>
        /// <param name="data">Byte array.</param>
        public ByteArrayRegion(byte[] data)
        {
            Data = data;
            // With a null array, Offset and Length keep their default of zero.
            if (data != null)
            {
                Offset = 0;
                Length = data.Length;
            }              
        }

        /// <summary>
        /// The array is stored by reference, so later writes to it show through every region that
        /// shares it.
        /// </summary>
        public byte[] Data { get; private set; }

        public int Offset { get; private set; }

        public int Length { get; private set; }


    }
}
