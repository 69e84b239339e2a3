/*
 * Reads the orientation value from an Exif APP1 payload that starts with the Exif identifier, in
 * the form GetApplicationMarkerSegment returns. It checks the six identifier bytes, takes the byte
 * order from the TIFF header that follows, jumps to the first image directory (IFD0) and scans its
 * twelve-byte entries for tag 274. The two readers below decode integers in that byte order. Any
 * read past the array is caught, and 0 means no orientation was found.
 */
using System;

namespace Lumia.JpegEditDetectionLibrary    
{
    /// <summary>
    /// Helper class to detect and resolve Exif orientation from raw Exif byte array
    /// </summary>
    class ExifOrientationParser
    {
        /// <summary>
        /// Helper enum to determine the native endian of the given byte array
        /// </summary>
        private enum Endian
        {
            /// <summary>
            /// None means neither byte-order header was recognized, and parsing stops there.
            /// </summary>
            None,
            Little,
            Big
        }

        /// <summary>
        /// Method to resolve the value of Exif Orientation from Exif data
        /// </summary>
        /// <param name="exifData">Exif data as byte array</param>
        /// <returns>Returns value of Exif orientation, 0 if either the Exif byte array is invalid or Exif orientation could not be found.</returns>
        public static ushort GetExifOrientation(byte[] exifData)
        {
            // Zero is returned when the input is null, too short, unrecognized or has no usable
            // orientation entry.
            ushort orientation = 0;

            if (exifData != null)
            {
                try
                {
                    int offset = 0;
               
                    // Check if we have enough data
                    if (exifData.Length > 20)
                    {
                        // The && chain stops at the first mismatch. Only when all six bytes match
                        // does offset end at 6, the first byte of the TIFF header.
                        if (exifData[offset++] == 'E' &&
                            exifData[offset++] == 'x' &&
                            exifData[offset++] == 'i' &&
                            exifData[offset++] == 'f' &&
                            exifData[offset++] == 0x00 &&
                            exifData[offset++] == 0x00)
                        {
                            Endian endianness = Endian.None;

                            // Array check to determine endianness of the byte array
                            if (exifData[offset] == 'I' &&
                                exifData[offset + 1] == 'I' &&
                                exifData[offset + 2] == 0x2A &&
                                exifData[offset + 3] == 0x00)
                            {
                                endianness = Endian.Little;
                            }
                            else if (exifData[offset] == 'M' &&
                                     exifData[offset + 1] == 'M' &&
                                     exifData[offset + 2] == 0x00 &&
                                     exifData[offset + 3] == 0x2A)
                            {
                                endianness = Endian.Big;
                            }

                            if (endianness != Endian.None)
                            {
                                // Begin the parsing. Offset to IFD0 is read from the offset in start
                                // of the parsing
                                uint IFD0 = ReadUInt32(exifData, (uint)(offset + 4), endianness) + 6;

                                // Number of tags in IFD0 is read from the beginning of IFD0
                                ushort numberOfTags = ReadUInt16(exifData, IFD0, endianness);

                                // Every tag in IFD0 is a tuple of four values:
                                // - tag                  (bytes 0-1 of the 12 byte tuple)
                                // - data format          (bytes 2-3 of the 12 byte tuple)
                                // - number of components (bytes 4-7 of the 12 byte tuple)
                                // - value                (the rest)
                                //
                                // Loop through the tags until we find the tag "Orientation" with ID of 274 and data format of 3
                                for (int i = 2; i < numberOfTags * 12; i += 12)
                                {
                                    ushort tag = ReadUInt16(exifData, (uint)(IFD0 + i), endianness);
                                    if (tag == 274)
                                    {
                                        ushort format = ReadUInt16(exifData, (uint)(IFD0 + i + 2), endianness);
                                        uint components = ReadUInt32(exifData, (uint)(IFD0 + i + 4), endianness);
                                        // Format 3 with a single component keeps the value in the
                                        // first two bytes of the value field. The loop does not
                                        // stop here, so a later tag 274 entry would replace this
                                        // value.
                                        if (format == 3 && components == 1)
                                        {
                                            orientation = (ushort)(((uint)ReadUInt16(exifData, (uint)(IFD0 + i + 8), endianness)) & 0xFFFF);
                                        }
                                    } // End if (tag == 274)
                                } // End for loop
                            } // End if (endianness != Endian.None)
                        } // End array compare
                    } // End length check
                }
                catch
                {
                }
            }

            return orientation;
        }

 
        /// <summary>
        /// Private method to resolve a two byte integer from a given index of Exif byte array
        /// </summary>
        /// <param name="data">Exif data as byte array</param>
        /// <param name="index">Index of the byte array to read from</param>
        /// <param name="endian">Endianness of the byte array</param>
        /// <returns>Returns the resolved integer value</returns>
        private static ushort ReadUInt16(byte[] data, uint index, Endian endian)
        {
            // The first byte is the low byte in little-endian order: bytes 06 00 read as 6
            // little-endian and as 0x0600 big-endian.
            byte a = data[index];
            byte b = data[index + 1];
            return (ushort)(endian == Endian.Little ? ((b << 8) | a) : ((a << 8) | b));
        }

        /// <summary>
        /// Private method to resolve a four byte integer from a given index of Exif byte array
        /// </summary>
        /// <param name="data">Exif data as byte array</param>
        /// <param name="index">Index of the byte array to read from</param>
        /// <param name="endian">Endianness of the byte array</param>
        /// <returns>Returns the resolved integer value</returns>
        private static uint ReadUInt32(byte[] data, uint index, Endian endian)
        {
            // Bytes 08 00 00 00 read as 8 little-endian. The unchecked block lets a result with
            // the top bit set convert from int to uint without an overflow exception in checked
            // builds.
            byte a = data[index];
            byte b = data[index + 1];
            byte c = data[index + 2];
            byte d = data[index + 3];
            unchecked
            {
                return (endian == Endian.Little)
                       ? ((uint)((d << 24) | (c << 16) | (b << 8) | a))
                       : ((uint)((a << 24) | (b << 16) | (c << 8) | d));
            }
        }
    }
}
