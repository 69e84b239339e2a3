using System;

namespace Nokia.PngParser.Contracts
{
    /// <summary>
    /// Represents basic chunk structure
    /// </summary>
    public interface IChunk
    {
        /// <summary>
        /// 4 bytes length
        /// </summary>
        Int32 Type
        {
            set;
            get;
        }
        /// <summary>
        /// 4 bytes length
        /// </summary>
        UInt32 Length
        {
            set;
            get;
        }
        /// <summary>
        /// 4 bytes length
        /// </summary>
        Int32 Crc { set; get; }
        /// <summary>
        /// Var length, up to 2^31 -1
        /// </summary>
        Byte[] Data
        {
            set;
            get;
        }
    }
}
