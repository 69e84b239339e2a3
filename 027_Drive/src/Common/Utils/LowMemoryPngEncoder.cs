using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace Drive.Common.Utils
{
    /// <summary>
    /// Writes a bitmap as a PNG (8-bit RGBA, no filter), one row at a time, so no second copy of the
    /// image is held. Only the top-left part of the given size is written.
    /// </summary>
    public class LowMemoryPngEncoder
    {
        private static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        public void Encode(WriteableBitmap bitmap, Stream stream, Size cropSize)
        {
            var header = new PngHeader
            {
                Width = Math.Max(1, Math.Min(bitmap.PixelWidth, (int)cropSize.Width)),
                Height = Math.Max(1, Math.Min(bitmap.PixelHeight, (int)cropSize.Height)),
                BitDepth = 8,
                ColorType = 6
            };

            stream.Write(Signature, 0, Signature.Length);
            var ihdr = new MemoryStream();
            WriteInt(ihdr, header.Width);
            WriteInt(ihdr, header.Height);
            ihdr.Write(new[] { header.BitDepth, header.ColorType, header.CompressionMethod, header.FilterMethod, header.InterlaceMethod }, 0, 5);
            WriteChunk(stream, PngChunkTypes.Header, ihdr.ToArray());

            var data = new MemoryStream();
            using (var deflate = new DeflaterOutputStream(data, new Deflater(Deflater.BEST_COMPRESSION)) { IsStreamOwner = false })
            {
                var row = new byte[1 + header.Width * 4];
                int[] pixels = bitmap.Pixels;
                for (int y = 0; y < header.Height; y++)
                {
                    for (int x = 0; x < header.Width; x++)
                    {
                        int index = y * bitmap.PixelWidth + x;
                        int argb = pixels != null && index < pixels.Length ? pixels[index] : 0;
                        int a = (argb >> 24) & 0xFF;
                        // The bitmap's pixels are premultiplied; PNG keeps straight alpha.
                        row[1 + x * 4] = Straight((argb >> 16) & 0xFF, a);
                        row[2 + x * 4] = Straight((argb >> 8) & 0xFF, a);
                        row[3 + x * 4] = Straight(argb & 0xFF, a);
                        row[4 + x * 4] = (byte)a;
                    }
                    deflate.Write(row, 0, row.Length);
                }
            }
            WriteChunk(stream, PngChunkTypes.Data, data.ToArray());
            WriteChunk(stream, PngChunkTypes.End, new byte[0]);
        }

        private static byte Straight(int value, int alpha)
        {
            return (byte)(alpha == 0 ? 0 : Math.Min(255, value * 255 / alpha));
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            byte[] typeBytes = Encoding.ASCII.GetBytes(type);
            WriteInt(stream, data.Length);
            stream.Write(typeBytes, 0, 4);
            stream.Write(data, 0, data.Length);
            var crc = new Crc32();
            crc.Update(typeBytes);
            crc.Update(data);
            WriteInt(stream, (int)crc.Value);
        }

        private static void WriteInt(Stream stream, int value)
        {
            stream.Write(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }, 0, 4);
        }
    }
}
