using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace Lumia.JpegApplicationDataParserLibrary
{
    /// <summary>
    /// Jpeg marker or marker segment data is structured as follows
    /// - Jpeg marker starts with a start code of 2 bytes (0xFF0x<marker code>
    /// - Every Jpeg marker is within the Jpeg marker list is listed in the JpegMarerOrSegment class and they
    /// are identified by the MarkerCodes enumeration.
    /// - Application markers (0xFFE0-0xFFEF) contain tagged marker specific data
    /// - Some tagged application marker specific data shortly describes the contents of that marker, e.g. APP0 contains JFIF data so its tag would contain string "JFIF0"
    /// 
    /// Jpeg marker segments have fields up to four parts in the following order
    /// 1) Marker                                                                                   Type        Length
    ///     The Jpeg marker data                                                                    Byte[2]     JPEG_MARKER_LENGTH (2)
    /// 
    /// 2) Tag (Optional)
    ///     The content related to the Jpeg marker, e.g. JFIF data is placed within the JFIF marker 
    ///     APP0 and its tag is written as a sequence of ASCII-characters ending in Nul(byte zero).   Byte[*]     (6)
    ///                                                                                                 
    /// 3) Length (Optional)                                              
    ///     Length is a 2-byte value that gives the byte length of the
    ///     Jpeg marker segment, INCLUDING the two length bytes but NOT including the marker itself.    Uint16*      JPEG_MARKER_LENGTH (2)         
    /// 
    /// 4) Marker data (Optional)
    ///     The data following starts the actual marker segment data (binary)                       Byte[*]
    ///     
    /// Additional constants and parsing logic is introduced to the class according to the document    
    /// http://www.w3.org/Graphics/JPEG/jfif3.pdf
    /// </summary>
    public class JpegApplicationDataParser
    {
        public enum KnownApplicationMarkers
        { 
            JFIF,
            EXIF,
            XMP,
        }

        #region Constructors
        /// <summary>
        /// The constructor for JpegApplication data.
        /// </summary>
        /// <param name="data">The original entire JPEG data wrapped in byte array</param>
        public JpegApplicationDataParser(byte[] data)
        {
            ByteCountExcludingDataBeforeSOF = 0;
            
            this.m_data = data;

            //Detect the Jpeg markers and the marker segments in the data stream until SOS is hit
            Success = DetectJpegMarkersUntilSOS(data);
        }

        /// <summary>
        /// The constructor for JpegApplication data using a stream as an input.
        /// This alternative is available for performance reasons and may be used directly
        /// from user's code.
        /// Parser gets the Jpeg/Exif application data from the stream until start of stream hit
        /// is hit. This saves a lot of unnecessary reading in most cases.
        /// </summary>
        /// <param name="stream">Input file stream</param>
        public JpegApplicationDataParser(Stream stream)
        {
            ByteCountExcludingDataBeforeSOF = 0;

            //Detect the Jpeg markers and the marker segments in the data stream until SOS is hit
            Success = DetectJpegMarkersUntilSOF(stream);
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Tells if jpeg application data parsing was successful
        /// </summary>
        public bool Success { get; private set; }

        /// <summary>
        /// Tells how many bytes there are in the jpeg data until the start of frame
        /// which means all data before the picture data.
        /// </summary>
        public int ByteCountExcludingDataBeforeSOF { get; private set; }

        /// <summary>
        ///  Tells how many bytes there are in the jpeg data until the start of stream,
        /// i.e. the (compressed) picture data.
        /// </summary>
        public int ByteCountExcludingDataBeforeFirstSOS { get; private set; }
        #endregion
 

        #region Public methods

        /// <summary>
        /// Gets JpegApplication Data as human readable form mainly for testing and debugging purposes.
        /// </summary>
        /// <returns>JpegApplicationData as a human readable string</returns>
        public override string ToString()
        {
            string output = "Jpeg parser found the following markers or marker segments\n";
            if (m_jpegElements != null)
            {
                foreach (JpegMarkerOrSegment jpegElement in m_jpegElements)
                {
                    if (jpegElement != null)
                    {
                        output += jpegElement.ToString();
                    }
                }
            }
            return output;
        }

        /// <summary>
        /// Inserts the specified application marker segment.
        /// Note that the segment is inserted right after the last application
        /// segment whose marker code is not greater than the given one. In other case it is inserted
        /// right after the first marker.
        /// </summary>
        /// <param name="applicationMarker">Application marker enumeration</param>
        /// <param name="data">Application marker segment data byte array</param>
        /// <returns>Boolean if insertion succeeded</returns>
        public bool InsertApplicationMarkerSegment(ApplicationMarkers applicationMarker, byte[] data)
        {
            bool Success = false;
            // The Count of at least 2 makes sure there is an element after SOI to insert in front
            // of; the payload cap keeps size, which is payload plus 2, within the 16-bit length
            // field.
            if (data != null && data.Length <= JPEG_MARKER_MAX_PAYLOAD_SIZE && m_jpegElements != null && m_jpegElements.Count >= 2)
            {
                byte[] segment = new byte[data.Length + JPEG_MARKER_LENGTH_INCLUDING_MARKER_SIZE];
                if (segment != null)
                {
                    // The length field counts itself but not the marker, e.g. a 10-byte payload
                    // gives size 12, written big-endian as 0x00 0x0C.
                    int size = data.Length + JPEG_MARKER_LENGTH;

                    segment[0] = JPEG_MARKER_STARTCODE;
                    segment[1] = (byte)applicationMarker;
                    segment[2] = (byte)((size >> 8) & 0xff); segment[3] = (byte)((size >> 0) & 0xff);

                    // Copy data after the length field
                    Buffer.BlockCopy(data, 0, segment, JPEG_MARKER_LENGTH_INCLUDING_MARKER_SIZE, data.Length);

                    JpegMarkerOrSegment jpegElement = new JpegMarkerOrSegment(segment);

                    // Insert after the last application segment with an equal or lower marker code
                    int count = m_jpegElements.Count;
                    // Index 0 is the SOI element, so with no matching application segment the new
                    // one lands at position 1, right after SOI.
                    int index = 0;
                    for (int i = 0; i < count; i++)
                    {
                        JpegMarkerOrSegment jpegElementFound = m_jpegElements[i];
                        // The second byte of every element is its marker code, so this relies on
                        // each element starting with 0xFF.
                        int element = jpegElementFound.Data[jpegElementFound.Offset + 1];
                        if (element >= JPEG_MARKER_SEGMENT_APP0 && element <= JPEG_MARKER_SEGMENT_APP0 + 15)
                        {
                            // The loop keeps the last match rather than stopping, so an APP1 goes
                            // after the final APP0 or APP1 and before any higher APPn.
                            if ((byte)applicationMarker >= element)
                            {
                                index = i;
                            }
                        }
                    }
                    // Inserting into the element list leaves m_data unchanged; the new bytes only
                    // appear once ReconstructJpeg rebuilds the array.
                    m_jpegElements.Insert(index + 1, jpegElement);

                    // Mark the data array to be updated
                    m_touched = true;
                    Success = true;
                }
            }
            return Success;
        }

        /// <summary>
        /// Deletes the specified application segment.
        /// Marker identifiers such as JFIF. EXIF or XMP can be given as identifier
        /// to delete them.
        /// Use this and related overloaded algorithms as an alternative or in addition
        /// to KnownApplicationMarkers enumerated algorithms.
        /// </summary>
        /// <param name="applicationMarker">Application marker enumeration</param>
        /// <param name="identifier">The segment identifier bytes (ASCII string)</param>
        public void DeleteApplicationMarkerSegment(ApplicationMarkers applicationMarker, byte[] identifier)
        {
            if (identifier != null && m_jpegElements != null)
            {
                int count = m_jpegElements.Count;

                // Find the spesified application segment until SOS is hit (leave actual image data untouched)
                int removedSegmentIndex = -1;
                for (int i = 0; i < count; i++)
                {
                    // Only the first matching segment is removed; a second segment with the same
                    // marker and identifier stays in the list.
                    if (m_jpegElements[i] != null && m_jpegElements[i].IsStartingWithIdentifier(applicationMarker, identifier))
                    {
                        // Mark the data array to be updated
                        m_touched = true;
                        removedSegmentIndex = i;
                        break;
                    }
                }
                // Remove the specified application segment if found
                if (removedSegmentIndex >= 0)
                {
                    m_jpegElements.RemoveAt(removedSegmentIndex);
                }
            }
        }

        /// <summary>
        /// Gets the specified application marker segment.
        /// Known application marker segments JFIF, EXIF or XMP are the shortcut names of the most used
        /// known application segments.
        /// </summary>
        /// <param name="knownApplicationMarkers">Alias name of well known application marker</param>
        /// <returns>The sepcified application marker segment</returns>
        public byte[] GetApplicationMarkerSegment(KnownApplicationMarkers knownApplicationMarkers)
        {
            byte[] data = null;
            ApplicationMarkers applicationMarkerEnumeration = 0;
            // Try to find the specified segment until SOS is hit (leave actual image data untouched)
            if (m_jpegElements != null)
            {
                byte[] identifier = null;
                switch (knownApplicationMarkers)
                {
                    case KnownApplicationMarkers.JFIF:
                        {
                            identifier = APP_MARKER_IDENTIFIER_JFIF;
                            applicationMarkerEnumeration = ApplicationMarkers.APP0;
                            break;
                        }
                    case KnownApplicationMarkers.EXIF:
                        {
                            identifier = APP_MARKER_IDENTIFIER_EXIF;
                            applicationMarkerEnumeration = ApplicationMarkers.APP1;
                            break;
                        }
                    case KnownApplicationMarkers.XMP:
                        {
                            identifier = APP_MARKER_IDENTIFIER_XMP;
                            applicationMarkerEnumeration = ApplicationMarkers.APP1;
                            break;
                        }
                }

                // Both EXIF and XMP use APP1, so only the identifier bytes tell them apart.
                data = GetApplicationMarkerSegment(applicationMarkerEnumeration, identifier); 
            }
            return data;
        }

        /// <summary>
        /// Gets the specified application marker segment.
        /// Marker identifiers such as JFIF. EXIF or XMP can be given as identifier
        /// to read its data.
        /// Use this and related overloaded algorithms as an alternative or in addition
        /// to KnownApplicationMarkers enumerated algorithms.        
        /// </summary>
        /// <param name="applicationMarker">Application marker enumeration</param>
        /// <param name="identifier">The segment identifier bytes (ASCII string)</param>
        /// <returns>The sepcified application marker segment</returns>
        public byte[] GetApplicationMarkerSegment(ApplicationMarkers applicationMarker, byte[] identifier)
        {
            byte[] data = null;
            // Try to find the specified segment until SOS is hit (leave actual image data untouched)
            if (m_jpegElements != null)
            {
                int count = m_jpegElements.Count;
                for (int i = 0; i < count; i++)
                {
                    JpegMarkerOrSegment jpegElement = m_jpegElements[i];
                    // There is no break, so when several segments match, the last one found is
                    // returned.
                    if (jpegElement != null && jpegElement.IsStartingWithIdentifier(applicationMarker, identifier))
                    {
                        // Strip the overheads and return the pure data
                        data = new byte[jpegElement.Length - JPEG_MARKER_LENGTH_INCLUDING_MARKER_SIZE];
                        if (data != null)
                        {
                            Buffer.BlockCopy(jpegElement.Data, jpegElement.Offset + JPEG_MARKER_LENGTH_INCLUDING_MARKER_SIZE, data, 0, jpegElement.Length - JPEG_MARKER_LENGTH_INCLUDING_MARKER_SIZE);
                        }
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// Reconstructs the original Jpeg byte array with the changed Jpeg/Exif application data if any.
        /// (The original Jpeg byte array if no changes were made)
        /// If the original Jpeg was modified by segment insertion or removal then the original Jpeg data
        /// passed in the constructor IS invalidated.
        /// </summary>
        /// <returns>The Jpeg byte array</returns>
        public byte[] ReconstructJpeg()
        {
            // For a stream-built parser m_data holds only the header up to SOS, shorter than the
            // stream, so this throws unless the stream was already parsed that far.
            if (m_jpegLength != m_data.Length) { throw new IndexOutOfRangeException(); }

            byte[] data = m_data;

            // Update data only if the App data is changed. This saves some resources
            if (m_touched && m_jpegElements != null)
            {
                int count = m_jpegElements.Count;
                int length = 0;

                // Get the total size first
                int i;
                for (i = 0; i < count; i++)
                {
                    // The SOS element runs to the end of the data, so summing all elements gives
                    // the full image size, not just the header.
                    length += m_jpegElements[i].Length;
                }
                // Allocate all needed memory
                byte[] array = new byte[length];

                int j = 0;
                for (i = 0; i < count; i++)
                {
                    int offset = m_jpegElements[i].Offset;
                    int numberOfBytesToCopy = m_jpegElements[i].Length;
                    byte[] block = m_jpegElements[i].Data;

                    // Copy all markers and marker segments always
                    Buffer.BlockCopy(block, offset, array, j, numberOfBytesToCopy);

                    // Move to the next item..
                    j += numberOfBytesToCopy;
                }

                //Create the updated data array
                data = array;
            }
            return data;
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Detects the Jpeg markers and marker segments in the data until the spesified end marker is hit
        /// </summary>
        /// <param name="data">The full Jpeg image byte array</param>
        /// <returns>Boolean if the SOS marker was found</returns>
        private bool DetectJpegMarkersUntilSOS(byte[] data)
        {
            bool success = false;

            m_jpegLength = data != null ? data.Length : 0;

            if (data != null && data.Length > JPEG_MARKER_LENGTH)
            {
                if (data[0] == JPEG_MARKER_STARTCODE && data[1] == JPEG_MARKER_SOI)
                {
                    m_jpegElements = new List<JpegMarkerOrSegment>();

                    int length = data.Length;
                    // The margin of 9 keeps the reads of data[i+1] to data[i+3] inside the array;
                    // markers in the final 9 bytes are never looked at.
                    for (int i = 0; i < length - JPEG_MARKER_ANALYZE_DATA_REFERENCE_MARGIN; i++)
                    {
                        // Jpeg markers within the data
                        if (data[i] == JPEG_MARKER_STARTCODE)
                        {
                            // Marker codes 0xFF or 0x00 are allowed and should be ignored
                            if (data[i + 1] != JPEG_MARKER_STARTCODE && data[i + 1] != 0x00)
                            {
                                byte markerCode = data[i + 1];

                                // since the actual max length if JPEG_MARKER_MAX_LENGTH (=0xFFFF+2)
                                // it fits into int32 and it is okay to convert it to (int32)
                                int markerDataSize = (data[i + 2] << 8 | data[i + 3]) + JPEG_MARKER_LENGTH;
                                int offset = i;

                                // SOF0-15 RST0-RST7 (Start of Frame) indicates the beginning of the frame we are interested in.
                                //  SOF7(199)=0xFFC7, SOF8(200)=0xFFC8 are not defined so these are not included to the below values
                                if (markerCode >= JPEG_MARKER_SOF0 && markerCode <= JPEG_MARKER_SOF15 &&
                                    markerCode != JPEG_MARKER_DHT && markerCode != JPEG_MARKER_JPG && markerCode != JPEG_MARKER_DAC)
                                {
                                    // Marks the data length before the actual picture data
                                    // SOF  (start of frame) markers are not counted to this (header info)
                                    ByteCountExcludingDataBeforeSOF = (int)(length - offset);
                                }
                                else
                                {
                                    // We parse the data only until SOS (start of stream) marker is hit (=picture data)
                                    if (markerCode == JPEG_MARKER_SOS)
                                    {
                                        // SOS and all compressed data after it become one element,
                                        // so ReconstructJpeg copies the image data unchanged.
                                        markerDataSize = (int)(length - offset);
                                        m_jpegElements.Add(new JpegMarkerOrSegment(data, offset, markerDataSize));
                                        ByteCountExcludingDataBeforeFirstSOS = markerDataSize;

                                        success = true;
                                        break;
                                    }
                                    // Start and end of image markers are zero sized markers without additional length info
                                    if (markerCode == JPEG_MARKER_SOI ||
                                        markerCode == JPEG_MARKER_EOI)
                                    {
                                        // Zero length
                                        markerDataSize = JPEG_MARKER_LENGTH;
                                    }
                                }

                                // The marker segment must fit within the data
                                if (markerDataSize > length - offset)
                                {
                                    m_jpegElements = null;
                                    return false;
                                }

                                // Add marker or marker segment item
                                m_jpegElements.Add(new JpegMarkerOrSegment(data, offset, markerDataSize));

                                // Move to the next marker or marker segment and skip the (already parsed) segment bytes
                                i += markerDataSize - 1;
                            }
                        }
                        else if (data[i] != JPEG_MARKER_STARTCODE)
                        {
                            // Not a valid Jpeg marker or a trash byte
                            // Should never be here. Marker search or data parsing logic is broken
                            m_jpegElements = null;
                            // After a segment is skipped the next byte must be 0xFF; anything else
                            // makes the whole parse fail, not just skip the byte.
                            return false;
                        }
                    }
                }
            }
            if (!success)
            {
                m_jpegElements = null;
            }
            return success;
        }

        private bool DetectJpegMarkersUntilSOF(Stream stream)
        {
            bool success = false;
            int startOfScan = -1; // undefined

            // The cast assumes the stream is shorter than 2 GB.
            int streamLength = (int)stream.Length;

            m_jpegLength = streamLength;

            byte[] buffer = new byte[JPEG_MARKER_LENGTH_INCLUDING_MARKER_SIZE];

            //  Temporary list of application data which
            //  is stored when only start of frame and it tag is detected.
            //  This is needed for determining the length of application data block
            List<JpegMarkerOrSegment> jpegList = new List<JpegMarkerOrSegment>();

            if (streamLength > JPEG_MARKER_LENGTH)
            {
                // Read the marker and sublength first
                stream.Seek(0, SeekOrigin.Begin);
                // The count returned by Read is not checked; each read here assumes the stream
                // delivers all requested bytes at once.
                stream.Read(buffer, 0, JPEG_MARKER_LENGTH);

                if (buffer[0] != JPEG_MARKER_STARTCODE || buffer[1] != JPEG_MARKER_SOI)
                {
                    return false;
                }

                // Analyze the jpeg app data starting the from the third byte of the data stream
                for (int i = 2; i < streamLength - JPEG_MARKER_ANALYZE_DATA_REFERENCE_MARGIN; i++)
                {
                    // Read the marker (always) and sublength (start of frame only) for each marker
                    stream.Seek(i, SeekOrigin.Begin);
                    stream.Read(buffer, 0, JPEG_MARKER_LENGTH_INCLUDING_MARKER_SIZE);

                    if (buffer[0] == JPEG_MARKER_STARTCODE)
                    {
                        // Marker codes 0xFF or 0x00 are allowed and should be ignored
                        if (buffer[1] != JPEG_MARKER_STARTCODE && buffer[1] != 0x00)
                        {
                            byte markerCode = buffer[1];

                            // since the actual max length if JPEG_MARKER_MAX_LENGTH (=0xFFFF+2)
                            // it fits into int32 and it is okay to convert it to (int32)
                            int markerDataSize = (buffer[2] << 8 | buffer[3]) + JPEG_MARKER_LENGTH;
                            int offset = i;

                            // SOF0-15 RST0-RST7 (Start of Frame) indicates the beginning of the frame we are interested in.
                            //  SOF7(199)=0xFFC7, SOF8(200)=0xFFC8 are not defined so these are not included to the below values
                            if (markerCode >= JPEG_MARKER_SOF0 && markerCode <= JPEG_MARKER_SOF15 &&
                                markerCode != JPEG_MARKER_DHT && markerCode != JPEG_MARKER_JPG && markerCode != JPEG_MARKER_DAC)
                            {
                                // Marks the data length before the actual picture data
                                // SOF  (start of frame) markers are not counted to this (header info)
                                ByteCountExcludingDataBeforeSOF = (int)(streamLength - offset);
                            }
                            else
                            {
                                // We parse the data only until SOS (start of stream) marker is hit (=picture data)
                                if (markerCode == JPEG_MARKER_SOS)
                                {
                                    // Store data to the temporary list so that the array can be created
                                    // with the correct size
                                    jpegList.Add(new JpegMarkerOrSegment(null, offset, markerDataSize));

                                    // Holds the offset of the SOS marker.
                                    startOfScan = offset;
                                    ByteCountExcludingDataBeforeFirstSOS = (int)(streamLength - startOfScan);
                                    success = true;
                                    break;
                                }
                                // Start and end of image markers are zero sized markers without additional length info
                                if (markerCode == JPEG_MARKER_SOI ||
                                    markerCode == JPEG_MARKER_EOI)
                                {
                                    // Zero length
                                    markerDataSize = JPEG_MARKER_LENGTH;
                                }
                            }

                            // The marker segment must fit within the stream
                            if (markerDataSize > streamLength - offset)
                            {
                                m_jpegElements = null;
                                return false;
                            }

                            // Add marker or marker segment item
                            jpegList.Add(new JpegMarkerOrSegment(null, offset, markerDataSize));

                            // Move to the next marker or marker segment and skip the (already parsed) segment bytes
                            i += markerDataSize - 1;
                        }
                    }
                    else if (buffer[0] != JPEG_MARKER_STARTCODE)
                    {
                        // Not a valid Jpeg marker or a trash byte or an embedded Jpeg (=codes 0xFFD8 or 0xFFD9 ignored)
                        // Should never be here. Marker search or data parsing logic is broken
                        m_jpegElements = null;
                        return false;
                    }
                }

                if (!success)
                {
                    m_jpegElements = null;
                }
                else
                {
                    // Allocate memory always according to the length of the results
                    int dataLength = startOfScan + JPEG_MARKER_LENGTH_INCLUDING_MARKER_SIZE;
                    this.m_data = new byte[dataLength];

                    // Read the jpeg app data from the file stream
                    stream.Seek(0, SeekOrigin.Begin);
                    stream.Read(this.m_data, 0, dataLength);

                    int count = jpegList.Count;
                    m_jpegElements = new List<JpegMarkerOrSegment>();
                    for (int i = 0; i < count; i++)
                    {
                        int offset = jpegList[i].Offset;
                        int length = jpegList[i].Length;

                        // Copy array region memory addresses to the class structure to be able
                        // to use it instead of the entire array
                        m_jpegElements.Add(new JpegMarkerOrSegment(m_data, offset, length));
                    }
                }
            }
            return success;
        }
        #endregion

        #region Private member variables

        //Application marker internal marker segment identifiers.
        private static byte[] APP_MARKER_IDENTIFIER_JFIF = Encoding.UTF8.GetBytes(APP_MARKER_IDENTIFIER_STRING_JFIF);   //Optional APP0 internal identifier bytes
        private static byte[] APP_MARKER_IDENTIFIER_EXIF = Encoding.UTF8.GetBytes(APP_MARKER_IDENTIFIER_STRING_EXIF);   //APP1 internal identifier bytes
        private static byte[] APP_MARKER_IDENTIFIER_XMP = Encoding.UTF8.GetBytes(APP_MARKER_IDENTIFIER_STRING_XMP);    //Optional APP1 internal identifier bytes

        // JFIF tag content "JFIF\0"
        private const string APP_MARKER_IDENTIFIER_STRING_JFIF = "JFIF\0";
        // Exif tag content "Exif\0" and non-compressed embedded thumbnails "\0x00\0x00" -> "Exif\0\0"
        private const string APP_MARKER_IDENTIFIER_STRING_EXIF = "Exif\0\0"; 
        // XMP tag content "http://ns.adobe.com/xap/1.0/"
        private const string APP_MARKER_IDENTIFIER_STRING_XMP = "http://ns.adobe.com/xap/1.0/";


        /// <summary>
        /// Extends ByteArrayRegion class into Jpeg application specific data to parse
        /// all App0/App1 application markers and other Jpeg markers from the data.
        /// Actual marker segments structure is as follows
        /// <Jpeg marker code> + <Optional marker identifying tag> + <Length of the segment> + <Optional marker segment data>
        /// </summary>
        private class JpegMarkerOrSegment : ByteArrayRegion
        {
            /// <summary>
            /// The construtor with minimum and maximum initialization.
            /// This constuctor is used explicitly for detecting and for parsing all
            /// Jpeg Application markers from the Jpeg data.
            /// </summary>
            /// <param name="data">The original jpeg data byte array.</param>
            /// <param name="offset">Start of the image (FFD8) mark from the byte array beginning.</param>
            /// <param name="length">The length of the marker segment.</param>
            public JpegMarkerOrSegment(byte[] data, int offset, int length)
                :base(data, offset, length)
            {
                // Nothing to add to the base class
            }

            /// <summary>
            /// The default constructor for using Jpeg application markers.
            /// This constructor is used explicitly when a new application marker segment
            /// is created and added to the Jpeg structure. Because of that only data (in bytes)
            /// becomes initialized since the purpose of the constructor is to work as a container
            /// for the segment.
            /// </summary>
            /// <param name="data">The complete marker segment bytes</param>
            public JpegMarkerOrSegment(byte[] data) : base(data)
            {
                // Nothing to add to the base class
            }

            /// <summary>
            /// Checks that the current application marker segment starts with the specified identifier.
            /// Marker identifiers such as JFIF. EXIF or XMP can be given as parameter 
            /// if the segment is application segment.
            /// </summary>
            /// <param name="applicationMarker">Application marker enumeration</param>
            /// <param name="identifier">The segment identifier bytes (ASCII string)</param>
            /// <returns>Boolean if the marker segment contains the identifier</returns>
            public bool IsStartingWithIdentifier(ApplicationMarkers applicationMarker, byte[] identifier)
            {
                bool bolMatch = false;
                if (identifier != null)
                {
                    // Make sure that the marker segment data is long enough and according to generic requirements
                    if (Length - JPEG_MARKER_LENGTH_INCLUDING_MARKER_SIZE >= identifier.Length &&
                        Data[Offset] == JPEG_MARKER_STARTCODE && Data[Offset + 1] == (byte)applicationMarker)
                    {
                        // Detect string identifier correctness
                        int identifierLength = identifier.Length;
                        bool bolIdentifierMatch = true;
                        for (int i = 0; i < identifierLength; i++)
                        {
                            // The identifier is compared at offset 4, after the length field; a
                            // shorter identifier also matches as a prefix of a longer tag.
                            if (identifier[i] != Data[Offset + JPEG_MARKER_LENGTH_INCLUDING_MARKER_SIZE + i])
                            {
                                bolIdentifierMatch = false;
                                break;
                            }
                        }
                        bolMatch = bolIdentifierMatch;
                    }
                }
                return bolMatch;
            }

            /// <summary>
            /// Convert the instance of Jpeg marker or marker segment structre to
            /// a human readable string.
            /// </summary>
            /// <returns>Jpeg marker or marker segment as a human readable string</returns>
            public override string ToString()
            {
                string output = "";
                if (Data != null && Data.Length >= Offset + Length)
                {
                    if (Length == JPEG_MARKER_LENGTH)
                    {
                        // Single marker codes without additional payload size
                        if (Data[Offset] == JPEG_MARKER_STARTCODE && Data[Offset + 1] != JPEG_MARKER_STARTCODE)
                        {
                            byte markerCode = Data[Offset + 1];
                            output += CodeToString(markerCode) + " (" + Length + " bytes) \n"; 
                        }
                    }
                    else if (Length >= JPEG_MARKER_LENGTH_INCLUDING_MARKER_SIZE)
                    {
                        if (Data[Offset] == JPEG_MARKER_STARTCODE && Data[Offset + 1] != JPEG_MARKER_STARTCODE)
                        {
                            byte markerCode = Data[Offset + 1];
                            string markerString = CodeToString(markerCode);
                            // The name test relies on the enum giving "SOS" for 0xDA.
                            if (markerString.StartsWith("SOS"))
                            {
                                output += markerString + " and rest of the data (" + Length + " bytes) ";
                            }
                            else
                            {
                                output += CodeToString(markerCode) + " (" + Length + " bytes) ";
                            }
                            // Print also JPEG and EXIF identifier tag if these are available
                            if (markerCode == JPEG_MARKER_SEGMENT_APP0)
                            {
                                if (IsStartingWithIdentifier(ApplicationMarkers.APP0, APP_MARKER_IDENTIFIER_JFIF))
                                {
                                    output += "JFIF";
                                }
                            }
                            else if (markerCode == JPEG_MARKER_SEGMENT_APP0 + 1)
                            {
                                if (IsStartingWithIdentifier(ApplicationMarkers.APP1, APP_MARKER_IDENTIFIER_EXIF))
                                {
                                    output += "EXIF";
                                }
                                else if (IsStartingWithIdentifier(ApplicationMarkers.APP1, APP_MARKER_IDENTIFIER_XMP))
                                {
                                    output += "XMP";
                                }
                            }
                            output += "\n";
                        }
                    }
                    else
                    {
                        output += "Erraneous data";
                    }
                }
                return output;
            }

            /// <summary>
            /// Converts a marker code to its name
            /// </summary>
            /// <param name="markerCode">The marker code byte</param>
            /// <returns>The name of the marker code</returns>
            private string CodeToString(byte markerCode)
            {
                // Several names share a value (RST0 with SOF0 and others), so Enum.ToString may
                // return either name for those codes.
                MarkerCodes markerEnum = (MarkerCodes)markerCode;
                return markerEnum.ToString();
            }

            /// <summary>
            /// Jpeg marker codes
            /// </summary>
            public enum MarkerCodes
            {   
                SOF0 = JPEG_MARKER_SOF0,
                SOF1 = JPEG_MARKER_SOF0 + 1,
                SOF2 = JPEG_MARKER_SOF0 + 2,
                SOF3 = JPEG_MARKER_SOF0 + 3,
                SOF5 = JPEG_MARKER_SOF0 + 5,
                SOF6 = JPEG_MARKER_SOF0 + 6,
                SOF7 = JPEG_MARKER_SOF0 + 7,
                JPG = JPEG_MARKER_SOF0 + 8,
                SOF9 = JPEG_MARKER_SOF0 + 9,
                SOF10 = JPEG_MARKER_SOF0 + 10,
                SOF11 = JPEG_MARKER_SOF0 + 11,
                SOF13 = JPEG_MARKER_SOF0 + 13,
                SOF14 = JPEG_MARKER_SOF0 + 14,
                SOF16 = JPEG_MARKER_SOF0 + 15,

                DHT = JPEG_MARKER_DHT,
                DAC = JPEG_MARKER_DAC,

                /// <summary>
                /// These RST values coincide with the SOF values, not the usual restart marker
                /// codes.
                /// </summary>
                RST0 = JPEG_MARKER_SOF0,
                RST1 = JPEG_MARKER_SOF0 + 1,
                RST2 = JPEG_MARKER_SOF0 + 2,
                RST3 = JPEG_MARKER_SOF0 + 3,
                RST4 = JPEG_MARKER_SOF0 + 4,
                RST5 = JPEG_MARKER_SOF0 + 5,
                RST6 = JPEG_MARKER_SOF0 + 6,
                RST7 = JPEG_MARKER_SOF0 + 7,

                SOI = JPEG_MARKER_SOI,
                EOI = JPEG_MARKER_EOI,
                SOS = JPEG_MARKER_SOS,
                DQT = JPEG_MARKER_SOS + 1,
                DNL = JPEG_MARKER_SOS + 2,
                DRI = JPEG_MARKER_SOS + 3,
                DHP = JPEG_MARKER_SOS + 4,
                EXP = JPEG_MARKER_SOS + 5,
                
                COM = 0xfe,
                TEM = 0x01,

                APP0 = JPEG_MARKER_SEGMENT_APP0,
                APP1 = JPEG_MARKER_SEGMENT_APP0 + 1,
                APP2 = JPEG_MARKER_SEGMENT_APP0 + 2,
                APP3 = JPEG_MARKER_SEGMENT_APP0 + 3,
                APP4 = JPEG_MARKER_SEGMENT_APP0 + 4,
                APP5 = JPEG_MARKER_SEGMENT_APP0 + 5,
                APP6 = JPEG_MARKER_SEGMENT_APP0 + 6,
                APP7 = JPEG_MARKER_SEGMENT_APP0 + 7,
                APP8 = JPEG_MARKER_SEGMENT_APP0 + 8,
                APP9 = JPEG_MARKER_SEGMENT_APP0 + 9,
                APPA = JPEG_MARKER_SEGMENT_APP0 + 10,
                APPB = JPEG_MARKER_SEGMENT_APP0 + 11,
                APPC = JPEG_MARKER_SEGMENT_APP0 + 12,
                APPD = JPEG_MARKER_SEGMENT_APP0 + 13,
                APPE = JPEG_MARKER_SEGMENT_APP0 + 14,
                APPF = JPEG_MARKER_SEGMENT_APP0 + 15,
                
                JPG0 = JPEG_MARKER_SEGMENT_APP0 + 16,
                JPG1 = JPEG_MARKER_SEGMENT_APP0 + 17,
                JPG2 = JPEG_MARKER_SEGMENT_APP0 + 18,
                JPG3 = JPEG_MARKER_SEGMENT_APP0 + 19,
                JPG4 = JPEG_MARKER_SEGMENT_APP0 + 20,
                JPG5 = JPEG_MARKER_SEGMENT_APP0 + 21,
                JPG6 = JPEG_MARKER_SEGMENT_APP0 + 22,
                JPG7 = JPEG_MARKER_SEGMENT_APP0 + 23,
                JPG8 = JPEG_MARKER_SEGMENT_APP0 + 24,
                JPG9 = JPEG_MARKER_SEGMENT_APP0 + 25,
                JPGA = JPEG_MARKER_SEGMENT_APP0 + 26,
                JPGB = JPEG_MARKER_SEGMENT_APP0 + 27,
                JPGC = JPEG_MARKER_SEGMENT_APP0 + 28,
                JPGD = JPEG_MARKER_SEGMENT_APP0 + 29
            }
        }

        /// <summary>
        /// The values of the application markers in a non-zero-based enumeration
        /// </summary>
        public enum ApplicationMarkers
        {
            APP0  = JPEG_MARKER_SEGMENT_APP0,
            APP1  = JPEG_MARKER_SEGMENT_APP0 + 1,
            APP2  = JPEG_MARKER_SEGMENT_APP0 + 2,
            APP3  = JPEG_MARKER_SEGMENT_APP0 + 3,
            APP4  = JPEG_MARKER_SEGMENT_APP0 + 4,
            APP5  = JPEG_MARKER_SEGMENT_APP0 + 5,
            APP6  = JPEG_MARKER_SEGMENT_APP0 + 6,
            APP7  = JPEG_MARKER_SEGMENT_APP0 + 7,
            APP8  = JPEG_MARKER_SEGMENT_APP0 + 8,
            APP9  = JPEG_MARKER_SEGMENT_APP0 + 9,
            APPA  = JPEG_MARKER_SEGMENT_APP0 + 10,
            APPB  = JPEG_MARKER_SEGMENT_APP0 + 11,
            APPC  = JPEG_MARKER_SEGMENT_APP0 + 12,
            APPD  = JPEG_MARKER_SEGMENT_APP0 + 13,
            APPE  = JPEG_MARKER_SEGMENT_APP0 + 14,
            APPF  = JPEG_MARKER_SEGMENT_APP0 + 15
        }

        private const byte JPEG_MARKER_STARTCODE = 0xff;

        private const byte JPEG_MARKER_SOS = 0xda;      // Start of scan marker (beginning of compressed image data)
        private const byte JPEG_MARKER_SOF0 = 0xc0;     // Baseline
        private const byte JPEG_MARKER_SOF15 = 0xcf;    // Differenential lossless
        private const byte JPEG_MARKER_DHT = 0xc4;      // Specifies one or more Huffman tables
        private const byte JPEG_MARKER_JPG = 0xc8;      // Reserved for Jpeg extensions
        private const byte JPEG_MARKER_DAC = 0xcc;      // Arithmetic coding marker

        private const byte JPEG_MARKER_SOI = 0xd8;      // Start of image marker
        private const byte JPEG_MARKER_EOI = 0xd9;      // End of image marker

        private const byte JPEG_MARKER_SEGMENT_APP0 = 0xe0;     // First application marker

        private const int HEX_BASE = 16;
        private const int JPEG_MARKER_LENGTH = 2;

        /// <summary>
        /// Marker plus length field: the number of bytes before any segment payload or identifier.
        /// </summary>
        private const int JPEG_MARKER_LENGTH_INCLUDING_MARKER_SIZE = 4; // SOI, SOF0-SOF15 and size, EXIF, RSTx

        /// <summary>
        /// 0xFFFC leaves room for the 2-byte length field so the stored length never goes over
        /// 0xFFFF.
        /// </summary>
        private const int JPEG_MARKER_MAX_PAYLOAD_SIZE = 0xFFFC; // Maximum payload of an APP marker segment

        /// <summary>
        /// Enough bytes left so the four-byte marker-and-length read near the end stays within
        /// bounds.
        /// </summary>
        private const int JPEG_MARKER_ANALYZE_DATA_REFERENCE_MARGIN = 9; // Bytes left unanalyzed at the end of the data

        private byte[] m_data = null;
        /// <summary>
        /// Set to the full input length, which is compared with m_data.Length before rebuilding.
        /// </summary>
        private int m_jpegLength = 0;
        /// <summary>
        /// Set by insert or delete; until then ReconstructJpeg returns m_data itself instead of a
        /// copy.
        /// </summary>
        private bool m_touched = false;
        private List<JpegMarkerOrSegment> m_jpegElements = null;
        #endregion

    }
}
