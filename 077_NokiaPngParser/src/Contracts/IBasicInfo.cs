/*
 * Read-only view of the decoded header that ParseIHDR returns and ParseChunks copies field by
 * field into Metadata.
 */
using System;

namespace Nokia.PngParser.Contracts
{
    public interface IBasicInfo
    {
        Int32 ImageWidth { get; }
        Int32 ImageHeight { get; }

        Byte BitDepth { get; }
        CompressionMethod Compression { get; }
        ColorMode ColorMode { get; }
        FilterMethod FilteringMode { get; }
        InterlaceMode InterlaceMode { get; }
    }
}
