/*
 * Result object that ParseChunks fills as it walks the chunks. Properties it never touches keep
 * their defaults, so Gamma is 0 without a gAMA chunk and TextFields is null without any tEXt
 * chunk.
 */
using Nokia.PngParser.Contracts;
using System;
using System.Collections.Generic;

namespace Nokia.PngParser
{
    public class Metadata : IMetadata
    {
        public IDictionary<string, string> TextFields { set; get; }
        public Int32 ImageWidth { set; get; }
        public Int32 ImageHeight { set; get; }
        public float Gamma { set; get; }
        public Byte BitDepth { set; get; }
        public CompressionMethod Compression { set; get; }
        public FilterMethod Filtering { set; get; }
        public InterlaceMode Interlace { set; get; }
        public ColorMode ColorMode { set; get; }
    }
}
