using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Tests.Imaging
{
    /// <summary>
    /// Builds small JPEG and PNG byte streams with the marker and chunk layout the parsers read.
    /// The scan and IDAT bytes are filler: no pixel decoder runs in these tests.
    /// </summary>
    internal static class TestImages
    {
        public static readonly byte[] ScanData = { 0x12, 0x34, 0x56, 0x78, 0x9A, 0xBC, 0xDE, 0x01, 0x23, 0x45, 0x67, 0x89, 0xAB, 0xCD, 0xEF, 0x10 };

        /// <summary>SOI, JFIF APP0, the given segments, DQT, SOF0 (width x height), SOS, scan bytes, EOI.</summary>
        public static byte[] Jpeg(int width, int height, params byte[][] segments)
        {
            var s = new MemoryStream();
            s.Write(new byte[] { 0xFF, 0xD8 });
            s.Write(Segment(0xE0, Concat(Encoding.ASCII.GetBytes("JFIF\0"), new byte[] { 1, 1, 0, 0, 1, 0, 1, 0, 0 })));
            foreach (byte[] segment in segments)
            {
                s.Write(segment);
            }
            var dqt = new byte[65];
            Array.Fill(dqt, (byte)1, 1, 64);
            s.Write(Segment(0xDB, dqt));
            s.Write(Segment(0xC0, new byte[] { 8, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width, 1, 1, 0x11, 0 }));
            s.Write(Segment(0xDA, new byte[] { 1, 1, 0, 0, 0x3F, 0 }));
            s.Write(ScanData);
            s.Write(new byte[] { 0xFF, 0xD9 });
            return s.ToArray();
        }

        /// <summary>A marker segment: 0xFF, code, big-endian length (payload + 2), payload.</summary>
        public static byte[] Segment(byte code, byte[] payload)
        {
            int length = payload.Length + 2;
            return Concat(new byte[] { 0xFF, code, (byte)(length >> 8), (byte)length }, payload);
        }

        /// <summary>An Exif APP1 payload ("Exif\0\0", big-endian TIFF) whose IFD0 holds only Orientation.</summary>
        public static byte[] ExifWithOrientation(ushort orientation)
        {
            return Concat(Encoding.ASCII.GetBytes("Exif\0\0"),
                new byte[] { (byte)'M', (byte)'M', 0, 0x2A, 0, 0, 0, 8, 0, 1,
                             0x01, 0x12, 0, 3, 0, 0, 0, 1, (byte)(orientation >> 8), (byte)orientation, 0, 0,
                             0, 0, 0, 0 });
        }

        /// <summary>PNG signature followed by the given chunks (CRC left zero; the parser does not check it).</summary>
        public static byte[] Png(params (string Type, byte[] Data)[] chunks)
        {
            var s = new MemoryStream();
            s.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            foreach (var (type, data) in chunks)
            {
                s.Write(new byte[] { (byte)(data.Length >> 24), (byte)(data.Length >> 16), (byte)(data.Length >> 8), (byte)data.Length });
                s.Write(Encoding.ASCII.GetBytes(type));
                s.Write(data);
                s.Write(new byte[4]);
            }
            return s.ToArray();
        }

        /// <summary>IHDR payload: width, height, bit depth, colour type, then zero compression/filter/interlace.</summary>
        public static byte[] Ihdr(int width, int height, byte bitDepth, byte colorType)
        {
            return new byte[] { (byte)(width >> 24), (byte)(width >> 16), (byte)(width >> 8), (byte)width,
                                (byte)(height >> 24), (byte)(height >> 16), (byte)(height >> 8), (byte)height,
                                bitDepth, colorType, 0, 0, 0 };
        }

        public static byte[] Concat(params byte[][] parts)
        {
            var list = new List<byte>();
            foreach (byte[] part in parts)
            {
                list.AddRange(part);
            }
            return list.ToArray();
        }
    }
}
