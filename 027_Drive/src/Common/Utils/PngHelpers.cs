/*
 * Describes the fields of a PNG image header and the four-letter chunk type identifiers defined by
 * the PNG format.
 */
using System.Windows;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.Zip.Compression;

namespace Drive.Common.Utils
{
    /// <summary>
    /// Mirrors the IHDR chunk: the pixel dimensions come first, followed by the single-byte format
    /// fields in their order within the chunk.
    /// </summary>
    sealed class PngHeader
    {
        public int Width;
        public int Height;
        public byte BitDepth;
        public byte ColorType;
        public byte CompressionMethod;
        public byte FilterMethod;
        public byte InterlaceMethod;
    }

    static class PngChunkTypes
    {
        public const string Header = "IHDR";
        public const string Palette = "PLTE";
        public const string Data = "IDAT";
        public const string End = "IEND";
        public const string PaletteAlpha = "tRNS";
        public const string Text = "tEXt";
        public const string Gamma = "gAMA";
        public const string Physical = "pHYs";
    }

}
