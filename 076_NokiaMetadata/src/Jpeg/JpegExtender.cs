/*
 * Embeds and retrieves custom payloads in JPEG byte arrays as APP1 segments identified by a
 * leading header string. Both methods scan the image into a marker list with the shared
 * JpegHelper, then look for an APP1 segment whose data begins with the header bytes.
 * AddCustomMarker builds a new segment with FormMarker and splices it into a fresh array. It
 * replaces a matching segment, or inserts after the last APP1 (or the last APP0 if there is no
 * APP1). GetCustomMarkerData copies out the bytes that follow the header in the first matching
 * segment; input arrays are never modified.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Nokia.Metadata.Jpeg
{
    public static class JpegExtender
    {
        /// <summary>
        /// Its only state is the fixed list of length-less marker codes that its constructor fills.
        /// </summary>
        static JpegHelper _helper = new JpegHelper();

        #region XMP

        /// <summary>
        /// This function add custom data to the Jpeg image. It asumes imageData is valid Jpeg
        /// </summary>
        /// <param name="header">Should be unique header we use identify marker (ex. XMP)</param>
        /// <param name="data">Data to attache to Jpeg image</param>
        /// <param name="imageData">The Jpeg image</param>
        /// <returns>New Jpeg image containing attached data</returns>
        public static byte[] AddCustomMarker(string header, byte[] data, byte[] imageData)
        {
            if (imageData == null)
            {
                throw new ArgumentNullException("ImageData");
            }

            // The image must begin with FF D8, the start-of-image marker.
            if (imageData.Length < 2 || imageData[0] != 0xFF || imageData[1] != 0xD8)
            {
                throw new InvaliDataException("No Jpg data detected");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            if (header == null)
            {
                throw new ArgumentNullException("header");
            }

            // With header "XMP" this allows 1 to 65527 bytes of data. header.Length counts
            // characters, and FormMarker separately rejects a segment whose encoded length exceeds
            // 65535.
            if (data.Length == 0 || data.Length > Marker.MAX_DATA_LENGTH - header.Length * 2)
            {
                throw new InvaliDataException("combined size of header and data can't be more than " + Marker.MAX_DATA_LENGTH + " bytes");
            }

            int writingIndex = 0;
            int count = 0;

            List<Marker> markerList = _helper.GetMarkersFromJpegData(imageData);
            byte[] newApp1Marker = _helper.FormMarker(header, 0xE1, data);
            Marker markerToWorkWith = _helper.FindMatchingApp1Marker(header, markerList, imageData);

            byte[] returnData = null;

            // Without a match the new segment is added instead of swapped in, so the output grows
            // by its full size.
            if (markerToWorkWith == null) //no matching app1 marker found, insert data after the last APP1 or APP0 marker
            {
                Marker tempMarker = markerList.FindLast(x => x.Identifier == JpegHelper.APP1);
                if (tempMarker == null)
                {
                    tempMarker = markerList.FindLast(x => x.Identifier == JpegHelper.APP0);
                }

                markerToWorkWith = tempMarker;

                if (markerToWorkWith == null)
                {
                    throw new InvaliDataException("Image data is missing both Exif and XMP data");
                }

                // The copy runs up to EndIndex and the tail copy below resumes at EndIndex, so the
                // anchor segment stays intact and nothing is dropped.
                count = markerToWorkWith.EndIndex;  //copying all the data until end of that marker

                returnData = new byte[imageData.Length + newApp1Marker.Length];
            }
            else
            {
                // Here the copy stops before the matching segment and the tail copy resumes after
                // it, so the new segment takes its place. For a 1000-byte image with the old
                // segment at Index 20, Length 30, and a new 50-byte segment: bytes 0–19, then the
                // new segment, then bytes 50–999, giving 1020 bytes.
                count = markerToWorkWith.Index; // app1Marker found copy data before 

                returnData = new byte[imageData.Length + newApp1Marker.Length - markerToWorkWith.Length];
            }

            Buffer.BlockCopy(imageData, 0, returnData, writingIndex, count);
            writingIndex += count;
            count = newApp1Marker.Length;

            Buffer.BlockCopy(newApp1Marker, 0, returnData, writingIndex, count);
            writingIndex += newApp1Marker.Length;

            // The tail copy is shared by both branches: everything after the anchor or replaced
            // segment.
            count = imageData.Length - markerToWorkWith.EndIndex;

            Buffer.BlockCopy(imageData, markerToWorkWith.EndIndex, returnData, writingIndex, count);

            return returnData;
        }

        /// <summary>
        /// Use this function to get data in App1 segment.
        /// App1 segment is used to store other data in Jpeg.
        /// Note: that this method assumes that there is only one custom marker added
        /// </summary>
        /// <param name="header">Should be unique header we use identify marker (ex. XMP)</param>
        /// <param name="imageData">Jpg image data</param>
        /// <returns>Custom data embedded inside Jpg file</returns>
        public static byte[] GetCustomMarkerData(string header, byte[] imageData) 
        {
            if (imageData == null)
            {
                throw new ArgumentNullException("ImageData");
            }

            if (imageData.Length < 2 || (imageData[0] != 0xFF && imageData[1] != 0xD8))
            {
                throw new InvaliDataException("No Jpg data detected");
            }

            if (header == null)
            {
                throw new ArgumentNullException("header");
            }

            List<Marker> markerList = _helper.GetMarkersFromJpegData(imageData);

            Marker app1Marker = _helper.FindMatchingApp1Marker(header, markerList, imageData);

            if (app1Marker != null)
            {
                // Header bytes are counted in UTF-8, the same encoding FindMatchingApp1Marker and
                // FormMarker use.
                int headerLength = System.Text.UTF8Encoding.UTF8.GetByteCount(header);
                // DataLength counts the two length bytes, the header and the payload. For example,
                // a length field of 15 with header "XMP" leaves 10 payload bytes, read from Index
                // + 4 + 3.
                int dataLength = app1Marker.DataLength - headerLength - 2;
                byte[] wantedData = new byte[dataLength];
                Buffer.BlockCopy(imageData, app1Marker.Index + Marker.START_OF_MARKER_LENGTH + headerLength, wantedData, 0, wantedData.Length);
                return wantedData;
            }
            // Returns null, not an empty array, when no APP1 segment starts with the header.
            return null;
        }
          
        #endregion
    }


}
