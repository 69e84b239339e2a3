/*
 * Mutable holder for the IHDR header fields. ParseIHDR fills each property from fixed byte offsets
 * and returns it as the read-only IBasicInfo. ParseChunks then copies the values into Metadata.
 */
using Nokia.PngParser.Contracts;
using System;

namespace Nokia.PngParser
{
    public class BasicInfo : IBasicInfo
    {
        public Int32 ImageWidth
        {
            set;
            get;
        }

        public Int32 ImageHeight
        {
            set;
            get;
        }

        public Byte BitDepth
        {
            set;
            get;
        }

        public CompressionMethod Compression
        {
            set;
            get;
        }

        public ColorMode ColorMode
        {
            set;
            get;
        }

        public FilterMethod FilteringMode
        {
            set;
            get;
        }

        public InterlaceMode InterlaceMode
        {
            set;
            get;
        }
    }
}
