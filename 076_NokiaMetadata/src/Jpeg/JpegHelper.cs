/*
 * Scans raw JPEG bytes into a list of markers, and builds or locates APP1 segments that carry a
 * named header. GetMarkersFromJpegData walks the data from just after the start-of-image pair. For
 * each marker it calls GetStartOfMarkerIndex to find the identifier byte and ParseNextMarker to
 * read the length, then jumps to the marker's end to look for the next one. FindMatchingApp1Marker
 * searches that list together with the same byte array, and FormMarker builds a new segment in the
 * same layout. The standalone-marker list filled by the constructor decides which identifiers have
 * no length field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Nokia.Metadata.Interface;

namespace Nokia.Metadata.Jpeg
{
    public class JpegHelper : IJpegHelper
    {
        #region constant

        /// <summary>
        /// Each identifier constant below is the second byte of a marker, the one that follows the
        /// 0xFF prefix.
        /// </summary>
        public const byte SOI = 0xD8;

        public const byte APP0 = 0xE0;

        public const byte EOI = 0xD9;

        public const byte APP1 = 0xE1;

        /// <summary>
        /// Holds the identifiers whose markers have no two-byte length field; it is set once in the
        /// constructor and read by ParseNextMarker.
        /// </summary>
        private IReadOnlyList<uint> standAloneMarkers;

        #endregion

        /// <summary>
        /// This function return specific marker with custom data in it
        /// </summary>
        /// <param name="header">Should be unique header we use identify marker (ex. XMP)</param>
        /// <param name="markerList">List of markers inside the given jpeg image</param>
        /// <param name="data">The Jpeg image</param>
        /// <returns>App1 marker in Jpg file with custom data</returns>
        public Marker FindMatchingApp1Marker(string header, List<Marker> markerList, byte[] data)
        {
            if (header == null)
            {
                throw new ArgumentNullException("header");
            }

            if (markerList == null)
            {
                throw new ArgumentNullException("markerList");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // targetBytes is reused for every candidate and sized to the header, so only that
            // prefix of each payload is compared.
            byte[] headerBytes = Encoding.UTF8.GetBytes(header);
            byte[] targetBytes = new byte[headerBytes.Length];
            var app1Markers = markerList.Where(x => x.Identifier == APP1).ToList();

            foreach (var marker in app1Markers)
            {
                // Skips segments too short to hold the header, so the copy below stays within the
                // declared segment length.
                if (marker.DataLength >= headerBytes.Length + Marker.MARKER_LENGTH_BYTES_COUNT)
                {
                    Buffer.BlockCopy(data, marker.Index + Marker.START_OF_MARKER_LENGTH, targetBytes, 0, targetBytes.Length);
                    if (headerBytes.SequenceEqual(targetBytes))
                    {
                        return marker;
                    }
                }
            }

            // null means no APP1 segment begins with the header; when several match, the first in
            // list order wins.
            return null;
        }

        public List<Marker> GetMarkersFromJpegData(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // Starts at 2 to step over the leading 0xFF 0xD8 start-of-image pair, which is never
            // added to the list.
            int currentStartSearchIndex = 2;
            List<Marker> markerList = new List<Marker>();

            while (currentStartSearchIndex < data.Length)
            {
                int targetMarkerIndex = this.GetStartOfMarkerIndex(data, currentStartSearchIndex);
                if (targetMarkerIndex == -1)
                {
                    break;
                }
                Marker marker = this.ParseNextMarker(data, targetMarkerIndex);
                // Stops and keeps the markers found so far when a marker would start before the
                // array or its declared length runs past the end.
                if (marker.Index < 0 || marker.EndIndex > data.Length)
                {
                    break;
                }
                markerList.Add(marker);
                // End-of-image ends the scan, so bytes after it are not examined.
                if (marker.Identifier == EOI)
                {
                    break;
                }
                // Resumes after the current segment so that 0xFF bytes inside its payload are not
                // taken for markers.
                currentStartSearchIndex = marker.EndIndex;
            }

            return markerList;
        }

        public static bool IsValidJpegStream(Stream imageStream)
        {
            byte[] data = new byte[Marker.MARKER_LENGTH_BYTES_COUNT];
            // Rewinds the stream first, which leaves the caller's position just after the bytes
            // read.
            imageStream.Seek(0, SeekOrigin.Begin);
            imageStream.Read(data, 0, data.Length);

            if (data[0] == 0xFF && data[1] == SOI)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns marker in byte[]
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <param name="data"></param>
        /// <returns>marker with segment data included</returns>
        public byte[] FormMarker(string name, byte value, byte[] data)
        {
            byte[] header = Encoding.UTF8.GetBytes(name);
            int dataLength = header.Length + data.Length + Marker.MARKER_LENGTH_BYTES_COUNT;

            // The length field is 16 bits and counts itself, the header and the data, so a larger
            // total cannot be encoded.
            if (dataLength > 65535)
            {
                throw new InvaliDataException("Marker data exceeds 65535byte limit");
            }

            byte[] marker = new byte[Marker.MARKER_INDETIFIER_COUNT + dataLength];

            marker[0] = 0xFF;
            marker[1] = value;

            // Writes the length big-endian: a dataLength of 300 gives 0x01 and then 0x2C.
            marker[2] = (byte)(dataLength >> 8);
            marker[3] = (byte)(dataLength & 0xFF);

            // Header and payload follow the two identifier bytes and the two length bytes,
            // starting at offset 4.
            Buffer.BlockCopy(header, 0, marker, 4, header.Length);
            Buffer.BlockCopy(data, 0, marker, 4 + header.Length, data.Length);

            return marker;
        }

        /// <summary>
        /// This method look for marker in given byte[] starting at certain index.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public virtual Marker ParseNextMarker(byte[] data, int index)
        {
            ushort length = 0;
            uint identifier = (uint)data[index];
            // Standalone markers keep length 0; every other marker reads a big-endian length from
            // the two bytes after its identifier, so 0x00 0x10 gives 16.
            if (!standAloneMarkers.Contains(identifier))
            {
                if (index + 2 >= data.Length)
                {
                    throw new InvaliDataException("Marker length exceeds image data");
                }
                length = (ushort)((data[index + 1] << 8) | data[index + 2]);
            }

            // pass the index of the preceding 0xFF
            return new Marker(identifier, length, index - 1);
        }

        /// <summary>
        /// JPEG image data are delimited with 0xFF, this function
        /// finds 0xFF start index starting from certain index value.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public int GetStartOfMarkerIndex(byte[] data, int index)
        {
            if (index < 0)
            {
                throw new ArgumentException("index can't be negative number");
            }

            // Stops at the next-to-last byte because each candidate 0xFF needs a byte after it;
            // 0xFF followed by 0x00 is a stuffed data byte, not a marker.
            for (int i = index; i < data.Length - 1; i++)
            {
                if (data[i] == 0xFF && data[i + 1] != 0x00)
                {
                    // Skips fill bytes: for FF FF E1 it returns the index of E1, the identifier,
                    // not the index of an 0xFF.
                    for (int j = i; j < data.Length; j++)
                    {
                        if (data[j] != 0xFF)
                        {
                            return j;
                        }
                    }
                }
            }

            // Returns -1 when no marker follows index, which ends the loop in
            // GetMarkersFromJpegData.
            return -1;
        }

        public JpegHelper()
        {
            List<uint> list = new List<uint>();

            // In JPEG, 0x01, the restart markers 0xD0 to 0xD7, and start and end of image have no
            // length field.
            list.Add(0x01);
            list.Add(0xD0);
            list.Add(0xD1);
            list.Add(0xD2);
            list.Add(0xD3);
            list.Add(0xD4);
            list.Add(0xD5);
            list.Add(0xD6);
            list.Add(0xD7);
            list.Add(0xD8);
            list.Add(0xD9);

            this.standAloneMarkers = list;
        }
    }
}
