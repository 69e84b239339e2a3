using System;
using System.IO;
using System.Text;

namespace Ixnotia.Locker.WP8.Common
{
    /// <summary>
    /// XMP in a JPEG: an APP1 segment whose payload starts with the XMP namespace and a zero byte,
    /// followed by the XMP packet (XML).
    /// </summary>
    public static class JpegSegmentXmp
    {
        private static readonly byte[] XmpNamespace = Encoding.ASCII.GetBytes("http://ns.adobe.com/xap/1.0/\0");

        public sealed class XmpSegmentCheck
        {
            public bool SegmentIsXmpSegment { get; set; }

            /// <summary>
            /// The payload bytes the check read; the rest of the segment is still to be skipped.
            /// </summary>
            public int PayloadBytesRead { get; set; }
        }

        /// <summary>
        /// Reads at most the namespace's length from the payload; the stream is then right after it.
        /// </summary>
        public static XmpSegmentCheck IsXmpSegment(this JpegSegment segment, ref Stream stream)
        {
            var check = new XmpSegmentCheck();
            if (segment.MarkerByte != JpegMarkerBytes.APP1 || segment.PayloadLength < XmpNamespace.Length)
                return check;
            var header = new byte[XmpNamespace.Length];
            check.PayloadBytesRead = ReadFully(stream, header);
            check.SegmentIsXmpSegment = check.PayloadBytesRead == header.Length && ((ReadOnlySpan<byte>)header).SequenceEqual(XmpNamespace);
            return check;
        }

        /// <summary>
        /// The XMP packet of a segment whose namespace IsXmpSegment has just read.
        /// </summary>
        public static string GetXmpXml(this JpegSegment segment, ref Stream stream)
        {
            var packet = new byte[segment.PayloadLength - XmpNamespace.Length];
            var read = ReadFully(stream, packet);
            return Encoding.UTF8.GetString(packet, 0, read);
        }

        private static int ReadFully(Stream stream, byte[] buffer)
        {
            int total = 0, read;
            while (total < buffer.Length && (read = stream.Read(buffer, total, buffer.Length - total)) > 0)
                total += read;
            return total;
        }
    }
}
