using Nokia.PngParser.Contracts;
using System;
using System.Text;

namespace Nokia.PngParser
{
    /// <summary>
    /// One PNG chunk as read from the stream. Type and Crc hold their four bytes packed big-endian,
    /// and Data holds only the payload, without the type or CRC.
    /// </summary>
    public class Chunk : IChunk
    {
        /// <summary>
        /// IDAT - Image Data;
        /// </summary>
        public const Int32 IDAT = 1229209940;
        /// <summary>
        /// IHDR - Image Header;
        /// </summary>
        public const Int32 IHDR = 1229472850;
        /// <summary>
        /// tEXt - Textual Field;
        /// </summary>
        public const Int32 tEXt = 1950701684;
        /// <summary>
        /// gAMA - Image Gamma;
        /// </summary>
        public const Int32 gAMA = 1732332865;
        /// <summary>
        /// pHYs - pHYs field;
        /// </summary>
        public const Int32 pHYS = 1883789683;
        /// <summary>
        /// bKGD - Background color;
        /// </summary>
        public const Int32 bKGD = 1649100612;
        /// <summary>
        /// PLTE - Palette;
        /// </summary>
        public const Int32 PLTE = 1347179589;

        /// <summary>
        /// The chunk type and the CRC each take four bytes around the payload. A chunk with Length
        /// 13 therefore reads 13 + 4 + 4 = 21 bytes after its length field.
        /// </summary>
        public const Byte CHUNK_TYPE_LENGHT = 4;
        public const Byte CHUNK_CRC_LENGTH = 4;

        public Int32 Type
        {
            set;
            get;
        }

        public UInt32 Length
        {
            set;
            get;
        }

        public Int32 Crc
        {
            set;
            get;
        }

        public Byte[] Data
        {
            set;
            get;
        }

        public override string ToString()
        {
            // Unpacks Type most significant byte first, so the text comes out in the order the
            // bytes appeared in the file.
            var tmp = new Byte[4] { (Byte)(Type >> 24), (Byte)(Type >> 16), (Byte)(Type >> 8), (Byte)Type };
            return Encoding.UTF8.GetString(tmp, 0, CHUNK_TYPE_LENGHT);
        }
    
    }
}
