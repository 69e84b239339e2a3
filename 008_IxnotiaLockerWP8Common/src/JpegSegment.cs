using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Storage.Streams;

namespace Ixnotia.Locker.WP8.Common
{
    /// <summary>
    /// Represents a JPEG segment as defined in exif 2.2  (http://www.exif.org/Exif2-2.PDF), pg 10, section 4.7.1
    /// </summary>
    /// <remarks>in case it's not obvoious:  JPEG is one of the file formats exif is built on</remarks>
    public class JpegSegment
    {
        const byte JpegMarker = 0xFF;
        /// <summary>
        /// This only sets the scratch buffer used when skipping payloads. Any positive size gives
        /// the same result.
        /// </summary>
        const int OptimizedSeekBufferSize = 28382; //the size of adobe photoshop's scan buffer - used for efficiency only
        
        /// <summary>
        /// retrieves all the JpegSegments in a .jpg file
        /// </summary>
        /// <param name="stream">the file to extract the JPEG segments from</param>
        /// <returns>a task representing the pending operation, with the results being an IEnumerable of all the JPEG segments in the .jpg file</returns>
        static public async Task<IEnumerable<JpegSegment>> GetAll(IRandomAccessStreamWithContentType stream)
        {
            var segments = new List<JpegSegment>();

            // Reading stops at the first null result or at the start-of-scan segment, so image
            // data after the headers is never walked.
            for (JpegSegment s = null; (s = await JpegSegment.Next(stream)) != null && !s.IsEntropyCoded;)
                segments.Add(s);

            return segments;
        }

        /// <summary>
        /// the single byte that signifies what segment type this segment is
        /// </summary>
        public byte MarkerByte { get; private set; }

        /// <summary>
        /// the starting position of the segment (including the JPEG Marker, which is 0xFF)
        /// </summary>
        public ulong Offset { get; private set; }

        /// <summary>
        /// the length of the segment (including the length bytes and the 2-byte MarkerByte)
        /// </summary>
        public int Length { get; private set; }
        public bool IsEntropyCoded { get { return MarkerByte == 0xda; } }

        /// <summary>
        /// the offset value that is associated with the segment's payload (all data after the length bytes)
        /// </summary>
        public ulong PayloadOffset { get { return Offset + 2 + 2; } }

        /// <summary>
        /// the size of the payload (all data after the length bytes)
        /// </summary>
        public int PayloadLength { get { return Length - 2; } }


        /// <summary>
        /// asynchronously retrieves the next segment
        /// </summary>
        /// <param name="stream">the stream from which to retrieve the next segment</param>
        /// <returns>a task representing the pending operation, with the result being an instance of a JpegSegment if found and otherwise null</returns>
        static public async Task<JpegSegment> Next(IRandomAccessStreamWithContentType stream)
        {
            if (stream == null) return null;
            if (!stream.CanRead) return null;
            // A stream already at or past its end returns null, and this ends the loop in GetAll.
            if (stream.Position >= stream.Size) return null;

            var offset = stream.Position;
            byte m = await stream.ReadByte();
            // A byte other than 0xFF means the stream does not sit on a segment boundary, so the
            // walk stops.
            if (m != JpegMarker) return null;
            
            var ret = new JpegSegment
            {
                Offset = offset,
                MarkerByte = await stream.ReadByte()
            };

            // Start-of-image has no length field, so Length stays 0 and the stream is left just
            // after the two marker bytes.
            if (ret.MarkerByte == 0xd8) return ret; //the d8 marker is just 2 bytes - 0xff and 0xd8
            // Start-of-scan has no length field that covers the compressed data after it, so its
            // size cannot be read here and null is returned.
            if (ret.IsEntropyCoded)     return null;

            byte[] len = new byte[2];
            await stream.ReadAsync(len.AsBuffer(), (uint)len.Length, Windows.Storage.Streams.InputStreamOptions.None);
            len = len.Reverse().ToArray(); //big-endian
            ret.Length = BitConverter.ToUInt16(len, 0);
            // A length below 2 cannot cover its own two bytes, so it is treated as the end of the
            // segment list.
            if (ret.Length < 2) return null; //the length includes its own 2 bytes
            // Skips the rest of the segment: the marker takes 2 bytes and Length counts the length
            // field plus the payload. For example, Offset 20 and Length 16 put the next marker at
            // 38.
            stream.Seek(ret.Offset + 2 + (ulong)ret.Length);

            return ret;
        }

        /// <summary>
        /// same as Next, but utilizes <see cref="System.IO.Stream"/>
        /// </summary>
        static JpegSegment Next(ref Stream stream)
        {
            if (stream == null) return null;
            if (!stream.CanRead) return null;

            int m = stream.ReadByte();
            if (m != JpegMarker) return null;

            var ret = new JpegSegment
            {
                MarkerByte = (byte)stream.ReadByte()
            };

            // Unlike the async version, Offset is never set here, so it stays 0.
            if (ret.MarkerByte == 0xd8) return ret; //the d8 marker is just 2 bytes - 0xff and 0xd8
            if (ret.IsEntropyCoded)     return null;

            byte[] len = new byte[2];
            stream.Read(len, 0, len.Length);
            // The length field is stored big-endian, so it is reversed before BitConverter reads
            // it on a little-endian platform.
            len = len.Reverse().ToArray(); //big-endian
            ret.Length = BitConverter.ToUInt16(len, 0);
            if (ret.Length < 2) return null; //the length includes its own 2 bytes

            return ret;
        }

        /// <summary>
        /// retrieves the XMP segment, reading the stream only as much as necessary and leaving the position
        /// of the stream at the beginning of the segment when returning. In the event that no XMP segment is
        /// found, this function will read the entire stream, leaving the stream's position at the end of the 
        /// stream when returning
        /// </summary>
        /// <param name="stream">the stream to extract the XMP segment from. The position will be left at the start of the XMP segment 
        /// if one was found, and if one wasn't found the position is left at the end of the stream</param>
        /// <returns>the first XMP segment found, null otherwise</returns>
        static public JpegSegment GetXmpSegment(ref Stream stream)
        {
            byte[] buffer = new byte[OptimizedSeekBufferSize];

            // Each loop pass needs the stream to sit on a marker. IsXmpSegment may read part of
            // the payload, so only the unread remainder is skipped below.
            for (JpegSegment segm; (segm = Next(ref stream)) != null && !segm.IsEntropyCoded;)
            {
                var xmpres = segm.IsXmpSegment(ref stream);
                
                if (xmpres.SegmentIsXmpSegment)
                {
                    buffer = null;
                    return segm;
                }

                // PayloadLength counts the payload bytes left after the length field. When the XMP
                // check has already read all of them, no skip is needed.
                if (segm.PayloadLength > xmpres.PayloadBytesRead)
                    stream.SeekReadTo(segm.PayloadLength - xmpres.PayloadBytesRead, buffer);
            }

            buffer = null;
            return null;
        }
    }
}
