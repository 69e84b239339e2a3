/*
 * Splits a JPEG into a list of marker and marker-segment regions, up to and including the first
 * start-of-scan (SOS). Callers can then read, remove or add application (APPn) segments, and the
 * byte stream can be rebuilt from that list. Both constructors scan the input once and record
 * Success, the list in m_jpegElements, and two byte counts measured from the first SOF and SOS
 * markers to the end of the file. The segment methods work only on that list and flag it as
 * changed in m_touched; ReconstructJpeg then joins the regions in list order. When the scan fails
 * the list is null, so lookups return null and edits do nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Lumia.JpegApplicationDataParserLibrary
{
    /// <summary>
    /// Parser that can read a JPEG and split it to different markers and marker segments and script.
    /// </summary>
    public class JpegApplicationDataParser
    {
        #region Application marker signatures

        #region Public definitions

        /// <summary>
        /// Application markers
        /// </summary>
        public enum ApplicationMarkers
        {
                /// <summary>
                /// Each value is the second byte of an FF xx marker. InsertApplicationMarkerSegment
                /// writes the value straight into the segment header and uses it to choose where
                /// the segment goes.
                /// </summary>
                APP0 = 0xE0,
                APP1 = 0xE1,
                APP2 = 0xE2,
                APP3 = 0xE3,
                APP4 = 0xE4,
                APP5 = 0xE5,
                APP6 = 0xE6,
                APP7 = 0xE7,
                APP8 = 0xE8,
                APP9 = 0xE9,
                APPA = 0xEA,
                APPB = 0xEB,
                APPC = 0xEC,
                APPD = 0xED,
                APPE = 0xEE,
                APPF = 0xEF
        };

        /// <summary>
        /// Known application marker identifiers
        ///</summary>
        public enum KnownApplicationMarkers
        {
            /// <summary>
            /// These values only choose which identifier and which APPn marker the known-marker
            /// lookup searches for; they are never written to a file.
            /// </summary>
            JFIF = 0,
            EXIF = 1,
            XMP = 2
        };
 
        #endregion

        #region Private

        /// <summary>
        /// A segment matches when these bytes come right after its four-byte marker and length
        /// header, trailing zero bytes included. JFIF is looked up under APP0, and Exif and XMP
        /// under APP1.
        /// </summary>
        private static byte[] APP_MARKER_IDENTIFIER_JFIF = Encoding.UTF8.GetBytes("JFIF\0");
        private static byte[] APP_MARKER_IDENTIFIER_EXIF = Encoding.UTF8.GetBytes("Exif\0\0");
        private static byte[] APP_MARKER_IDENTIFIER_XMP = Encoding.UTF8.GetBytes("http://ns.adobe.com/xap/1.0/");
	
        #endregion
	
        #endregion

        #region Constants

        private const string APP_MARKER_IDENTIFIER_STRING_JFIF = "JFIF\0";
        private const string APP_MARKER_IDENTIFIER_STRING_EXIF = "Exif\0\0";
        private const string APP_MARKER_IDENTIFIER_STRING_XMP = "http://ns.adobe.com/xap/1.0/";

        /// <summary>
        /// Every marker starts with 0xFF, and the byte after it is the marker code.
        /// </summary>
        private const byte JPEG_MARKER_STARTCODE = 0xFF;
        private const byte JPEG_MARKER_SOS = 0xDA;
        /// <summary>
        /// SOF codes run from SOF0 to SOF15. DHT, JPG and DAC fall inside that range, so
        /// frame-header detection excludes them.
        /// </summary>
        private const byte JPEG_MARKER_SOF0 = 0xC0;
        private const byte JPEG_MARKER_SOF15 = 0xCF;
        private const byte JPEG_MARKER_DHT = 0xC4;
        private const byte JPEG_MARKER_JPG = 0xC8;
        private const byte JPEG_MARKER_DAC = 0xCC;
        private const byte JPEG_MARKER_SOI = 0xD8;
        private const byte JPEG_MARKER_EOI = 0xD9;
        private const int HEX_BASE = 16;
        
        /// <summary>
        /// Two bytes is both the size of a bare FF xx marker and the size of a length field. The
        /// four-byte constant is the marker plus the length field, which is the header in front of
        /// every segment payload.
        /// </summary>
        private const int JPEG_MARKER_LENGTH = 2;
        private const int JPEG_MARKER_LENGTH_INCLUDING_MARKER_SIZE = 4;
        /// <summary>
        /// The length field is 16 bits and counts its own two bytes. Capping the payload here keeps
        /// the written length (payload plus 2) at 65534 or below.
        /// </summary>
        private const int JPEG_MARKER_MAX_PAYLOAD_SIZE = 65532;

        #endregion       

        #region Data Members    

        /// <summary>
        /// The array the element regions point into. It holds the whole input after the byte-array
        /// constructor, but only the bytes up to the SOS header after the stream constructor.
        /// </summary>
        private byte[] m_data;
        /// <summary>
        /// The total input length seen by the scan, set even when the scan fails. ReconstructJpeg
        /// compares it with m_data.Length.
        /// </summary>
        private int m_jpegLength;
        /// <summary>
        /// Set by insert and delete, so that ReconstructJpeg builds a new array instead of
        /// returning m_data.
        /// </summary>
        private bool m_touched;
        /// <summary>
        /// Regions in file order. The list is null whenever the scan did not reach an SOS.
        /// </summary>
        private List<JpegMarkerOrSegment> m_jpegElements;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor to create an instance based on byte array.
        /// </summary>
        /// <param name="data">Jpeg-encoded byte array.</param>
        public JpegApplicationDataParser(byte[] data)
        {
            // The SOF count stays zero if no SOF marker appears before the SOS.
            ByteCountExcludingDataBeforeSOF = 0;
            m_data = data;
            // In the byte-array scan, the last element is the SOS together with everything after
            // it.
            this.Success = DetectJpegMarkersUntilSOS(data);      
        }

        /// <summary>
        /// Constructor to create an instance based on a stream.
        /// </summary>
        /// <param name="stream">Stream containing JPEG-encoded image.</param>
        public JpegApplicationDataParser(Stream stream)
        {
            ByteCountExcludingDataBeforeSOF = 0;
            // The stream scan keeps only the header bytes in memory, so this instance supports
            // lookups but not reconstruction.
            this.Success = DetectJpegMarkersUntilSOF(stream); 
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Returns a boolean field indicating if the initialization was successful.
        /// </summary>
        public bool Success { get; private set; }


        /// <summary>
        /// Returns size of JPEG file excluding data before SOF
        /// </summary>
        public int ByteCountExcludingDataBeforeSOF { get; private set; }


        /// <summary>
        /// Returns size of JPEG file excluding data before first SOS and the SOS itself
        /// </summary>
        public int ByteCountExcludingDataBeforeFirstSOS { get; private set; }

        /// <summary>
        /// Class ToString() overriding to print out information about the JPEG markers and marker segments
        /// </summary>
        /// <returns>String containing recognized markers and marker segments.</returns>
        public override string ToString()
        {
            // Appends each element's own description in list order. When the scan failed, only the
            // heading is returned.
            string jpegInfo = "Jpeg parser found the following markers or marker segments\n";
            if (m_jpegElements != null)
            {
                foreach (var element in m_jpegElements)
                {
                    if (element != null)
                    {
                        jpegInfo += element.ToString();
                    }
                }
            }
            return jpegInfo;
        }


        #endregion

        #region Public methods

        /// <summary>
        /// Method to insert data to an application marker segment
        /// </summary>
        /// <param name="applicationMarker">Application marker segment identifier, e.g. Exif</param>
        /// <param name="data">Data chunk to write to the application marker segment</param>
        /// <returns></returns>
        public bool InsertApplicationMarkerSegment(ApplicationMarkers applicationMarker, byte[] data)
        {
            bool inserted = false;
            // Insertion needs a successful scan with at least two elements and a payload that fits
            // the 16-bit length field. Otherwise nothing changes and false is returned.
            if (data != null && data.Length <= JPEG_MARKER_MAX_PAYLOAD_SIZE && m_jpegElements != null && m_jpegElements.Count >= 2)
            {
                // The segment is built as FF, the marker code, a big-endian length, then the
                // payload. For a 30-byte payload the length is 32, stored as 00 20, and the whole
                // segment is 34 bytes.
                byte[] markerSegment = new byte[data.Length + JPEG_MARKER_LENGTH_INCLUDING_MARKER_SIZE];
                if (markerSegment != null)
                {
                    // The length counts its own two bytes but not the FF xx marker in front of it.
                    int length = data.Length + JPEG_MARKER_LENGTH;
                    markerSegment[0] = JPEG_MARKER_STARTCODE;
                    markerSegment[1] = (byte)applicationMarker;
                    markerSegment[2] = (byte)((length >> 8) & 0xFF);
                    markerSegment[3] = (byte)(length & 0xFF);
                    Buffer.BlockCopy(data, 0, markerSegment, 4, data.Length);

                    // The new element owns its own array. The list can mix regions of this array
                    // with regions of m_data, and reconstruction copies from each array as needed.
                    JpegMarkerOrSegment jm = new JpegMarkerOrSegment(markerSegment);

                    int numberOfJpegElements = m_jpegElements.Count;

                    // Finds the last APPn element whose code is not above the new one and inserts
                    // right after it. With SOI, APP0, APP1, DQT and a new APPF, both APP0 and APP1
                    // qualify, so index 2 wins and the segment goes in at 3, after APP1. With no
                    // qualifying APPn, the segment goes in at 1, after the first element.
                    int indexToInsert = 0;
                    for (int i = 0; i < numberOfJpegElements; i++)
                    {
                        JpegMarkerOrSegment jme = m_jpegElements[i];
                        // The marker code is the byte after the 0xFF start code. Every element
                        // begins with that start code, whether it came from the scan or from an
                        // insert.
                        int jpegElementMarker = jme.Data[jme.Offset + 1];
                        if (jpegElementMarker >= (int)ApplicationMarkers.APP0 && jpegElementMarker <= (int)ApplicationMarkers.APPF)
                        {
                            // Application marker, we want to store the highest marker
                            if ((byte)applicationMarker >= jpegElementMarker)
                            {
                                indexToInsert = i;
                            }
                        }
                    }
                    m_jpegElements.Insert(indexToInsert + 1, jm);
                    // Flags the list as changed so that ReconstructJpeg builds a new array.
                    m_touched = true;
                    inserted = true;
                }
            }
            return inserted;
        }

        /// <summary>
	    /// Method to delete application marker segment
	    /// </summary>
 	    /// <param name="applicationMarker">Application marker segment identifier which to delete, e.g. Exif</param>
 	    /// <param name="identifier">Application marker segment identifier, e.g. Exif, XMP or JFIF</param>
        public void DeleteApplicationMarkerSegment(ApplicationMarkers applicationMarker, byte[] identifier)
        {
            // Removes only the first segment with this marker whose payload begins with
            // identifier. m_touched is set only when such a segment is found, so a call that finds
            // nothing leaves the image unchanged.
            if (identifier != null && m_jpegElements != null)
            {      
                int lenght = m_jpegElements.Count;
                int indexToDelete = -1;
                for (int i = 0; i < lenght; i++)
                {
                    if (m_jpegElements[i] != null && m_jpegElements[i].IsStartingWithIdentifier(applicationMarker, identifier))
                    {
                        m_touched = true;
                        indexToDelete = i;
                        break;
                    }
                }
                if (indexToDelete >= 0)
                {
                    m_jpegElements.RemoveAt(indexToDelete);
                }
            }
        }

        /// <summary>
        /// Getter to get data of an application marker segment identified with an enumerated
        /// marker type
        /// </summary>
        /// <param name="knownApplicationMarkers">Known application marker type</param>
        /// <returns></returns>
        public byte[] GetApplicationMarkerSegment(KnownApplicationMarkers knownApplicationMarkers)
        {
            // If the list is null or the enum value is unknown, identifier stays null and the
            // lookup below returns null.
            byte[] identifier = null;
            ApplicationMarkers applicationMarker = 0;

            if (m_jpegElements != null)
            {
                switch (knownApplicationMarkers)
                {
                    case KnownApplicationMarkers.JFIF:
                        identifier = APP_MARKER_IDENTIFIER_JFIF;
                        applicationMarker = ApplicationMarkers.APP0;
                        break;
                    case KnownApplicationMarkers.EXIF:
                        identifier = APP_MARKER_IDENTIFIER_EXIF;
                        applicationMarker = ApplicationMarkers.APP1;
                        break;
                    case KnownApplicationMarkers.XMP:
                        identifier = APP_MARKER_IDENTIFIER_XMP;
                        applicationMarker = ApplicationMarkers.APP1;
                        break;
                }
            }
            return GetApplicationMarkerSegment(applicationMarker, identifier);
        }

        /// <summary>
        /// Getter to get data of an application marker segment identified by
        /// application marker enumerator and textual identifier
        /// </summary>
 	    /// <param name="applicationMarker">Application marker segment indentifier</param>
 	    /// <param name="identifier">Application marker identifier</param>
        public byte[] GetApplicationMarkerSegment(ApplicationMarkers applicationMarker, byte[] identifier)
        {
            // Returns a copy of the payload after the four-byte header, starting with the
            // identifier itself. The loop does not stop at a match, so with duplicates the last
            // matching segment wins. Returns null when nothing matches.
            byte[] data = null;
            if (m_jpegElements != null)
            {
                int length = m_jpegElements.Count;
                for (int i = 0; i < length; i++)
                {
                    JpegMarkerOrSegment j = m_jpegElements[i];
                    if (j != null && j.IsStartingWithIdentifier(applicationMarker, identifier))
                    {
                        // A match guarantees the payload is at least as long as the identifier, so
                        // this size is never negative.
                        data = new byte[j.Length - JPEG_MARKER_LENGTH_INCLUDING_MARKER_SIZE];
                        if (data != null)
                        {
                            Buffer.BlockCopy(j.Data, j.Offset + JPEG_MARKER_LENGTH_INCLUDING_MARKER_SIZE, data, 0, j.Length - JPEG_MARKER_LENGTH_INCLUDING_MARKER_SIZE);
                        }
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// Method to reconstruct a full image if any of its parts have been altered, otherwise returns the original image
        /// </summary>
        /// <returns></returns>
        public byte[] ReconstructJpeg()
        {
            // Rebuilding needs m_data to still cover the whole scanned input. After the stream
            // constructor m_data holds only the header bytes, so this check throws.
            if (m_jpegLength != m_data.Length)
            {
                throw new IndexOutOfRangeException();
            }
            // With no edits, m_data itself is returned, not a copy.
            byte[] dataToReturn = m_data;

            if (m_touched && m_jpegElements != null)
            {
                
                // The first pass adds up the region lengths. The second copies each region from
                // its own backing array in list order, so original bytes and inserted segments
                // come out interleaved exactly as listed.
                int length = m_jpegElements.Count;
                int newSize = 0;

                for (int i = 0; i < length; i++)
                {
                    newSize += m_jpegElements[i].Length;
                }

                byte[] newData = new byte[newSize];
                int indexOnNewData = 0;
                for (int i = 0; i < length; i++)
                {
                    int eOffset = m_jpegElements[i].Offset;
                    int eLength = m_jpegElements[i].Length;
                    byte[] eData = m_jpegElements[i].Data;
                    Buffer.BlockCopy(eData, eOffset, newData, indexOnNewData, eLength);
                    indexOnNewData += eLength;
                }
                dataToReturn = newData;
            }

            return dataToReturn;
        }

        #endregion

        #region Private methods
        /// <summary>
        /// Walks data from offset 0 and records each marker or segment as a region of data until
        /// the first SOS, which takes in the rest of the file. Returns false and leaves the list
        /// null in three cases: the data does not start with SOI, a byte other than 0xFF appears
        /// where a marker should start, or no SOS is found.
        /// </summary>
        private bool DetectJpegMarkersUntilSOS(byte[] data)
        {
            bool success = false;
            // Recorded even when the scan fails, because ReconstructJpeg checks it against
            // m_data.Length.
            m_jpegLength = data != null ? data.Length : 0;
            if (data != null && data.Length > 2 && data[0] == JPEG_MARKER_STARTCODE && data[1] == JPEG_MARKER_SOI)
            {              
                m_jpegElements = new List<JpegMarkerOrSegment>();
                int lengthOfData = data.Length;

                // The scan stops nine bytes before the end, which keeps the length-byte reads at i
                // + 2 and i + 3 inside the array. An SOS that starts within those last bytes is
                // not found.
                for (int i = 0; i < lengthOfData-9; i++)
                {
                    // An 0xFF followed by 0xFF or 0x00 is not a marker. Such bytes are stepped
                    // over one at a time, and only the non-0xFF case below ends the scan.
                    if (data[i] == JPEG_MARKER_STARTCODE && data[i + 1] != JPEG_MARKER_STARTCODE && data[i+1] != 0x00)
                    { // Identify the false file header here like 0xFF00
                     
                        byte jpegMarker = data[i + 1];
                        int jpegElementOffset = i;

                        // The count covers the bytes from this SOF marker to the end; in a
                        // 1000-byte file with SOF at offset 300 it is 700. A later SOF before the
                        // SOS would overwrite it.
                        if(jpegMarker >= JPEG_MARKER_SOF0 && jpegMarker <= JPEG_MARKER_SOF15 && jpegMarker != JPEG_MARKER_DHT && jpegMarker != JPEG_MARKER_JPG && jpegMarker != JPEG_MARKER_DAC)
                        {
                            // the marker is SOF
                            ByteCountExcludingDataBeforeSOF = lengthOfData - jpegElementOffset;
                        }

                        // Example: FF DB 00 43 gives 0x43 + 2 = 69 bytes for the whole segment.
                        int jpegElementSize = (data[i + 2] << 8 | data[i + 3]) + JPEG_MARKER_LENGTH; // 2 length specific bytes + 2 StartCode bytes

                        if (jpegMarker == JPEG_MARKER_SOS)
                        {
                            // if the marker is SOS then the rest of the data is considered to be the part of the marker.
                            jpegElementSize = lengthOfData - jpegElementOffset;

                            // we'll constuct our known markers, the rest of the data won't be required
                            m_jpegElements.Add(new JpegMarkerOrSegment(data, jpegElementOffset, jpegElementSize));
                            // This is the number of bytes from the SOS marker to the end of the
                            // data.
                            ByteCountExcludingDataBeforeFirstSOS = jpegElementSize;
                            success = true;
                            break;
                        }

                        // For markers and marker segments having no length specific parameters
                        if (jpegMarker == JPEG_MARKER_SOI || jpegMarker == JPEG_MARKER_EOI)
                        {
                            // SOI and EOI have no length field, so the two bytes read above are
                            // discarded for them.
                            jpegElementSize = JPEG_MARKER_LENGTH;
                        }

                        m_jpegElements.Add(new JpegMarkerOrSegment(data, jpegElementOffset, jpegElementSize));
                        // Together with the loop's i++, this moves i to the first byte after the
                        // element.
                        i += jpegElementSize-1;
                    }
                    else if(data[i] != JPEG_MARKER_STARTCODE)
                    {
                        // Placement of data is wrong
                        m_jpegElements = null;
                        // Any non-0xFF byte between elements ends the scan as a failure.
                        return false;
                    }
                }
            }

            if (!success)
            {
                // Reaching the end without an SOS also throws away the partial list.
                m_jpegElements = null;
            }
            return success;
        }

        /// <summary>
        /// Same walk as the byte-array scan, but on a seekable stream, re-reading four bytes at
        /// each position. Positions are first collected with no backing array. On success, the
        /// bytes up to the SOS header are read into m_data and the regions are recreated over it.
        /// Exceptions are swallowed, and whatever success holds at that point is returned.
        /// </summary>
        private bool DetectJpegMarkersUntilSOF(Stream stream)
        {
            bool success = false;

            try
            {
                int lengthOfData = -1;
                int lengthOfFile = (int)stream.Length;
                m_jpegLength = lengthOfFile;
                byte[] temporaryBuffer = new byte[4];
                List<JpegMarkerOrSegment> tempJpegElements = new List<JpegMarkerOrSegment>();

                if (lengthOfFile > 2)
                {
                    stream.Seek(0, SeekOrigin.Begin);
                    // SOI is checked once up front and the loop starts at offset 2, so unlike the
                    // byte-array scan, SOI is not added to the list.
                    stream.Read(temporaryBuffer, 0, JPEG_MARKER_LENGTH);
                    if (temporaryBuffer[0] != JPEG_MARKER_STARTCODE || temporaryBuffer[1] != JPEG_MARKER_SOI)
                    {
                        return success;
                    }

                    for (int i = JPEG_MARKER_LENGTH; i < lengthOfFile - 9; i++)
                    {
                        // Each candidate position is read afresh through a seek, so i alone
                        // decides what is examined.
                        stream.Seek(i, SeekOrigin.Begin);
                        stream.Read(temporaryBuffer, 0, JPEG_MARKER_LENGTH_INCLUDING_MARKER_SIZE);

                        if (temporaryBuffer[0] == JPEG_MARKER_STARTCODE && temporaryBuffer[1] != JPEG_MARKER_STARTCODE && temporaryBuffer[1] != 0x00)
                        { // Identify the false file header here like 0xFF00

                            byte jpegMarker = temporaryBuffer[1];
                            int jpegElementSize = (temporaryBuffer[2] << 8 | temporaryBuffer[3]) + JPEG_MARKER_LENGTH; // 2 length specific bytes + 2 StartCode bytes

                            if (jpegMarker >= JPEG_MARKER_SOF0 && jpegMarker <= JPEG_MARKER_SOF15 && jpegMarker != JPEG_MARKER_DHT && jpegMarker != JPEG_MARKER_JPG && jpegMarker != JPEG_MARKER_DAC)
                            {
                                // the marker is SOF
                                ByteCountExcludingDataBeforeSOF = lengthOfFile - i;
                            }

                            if (jpegMarker == JPEG_MARKER_SOS)
                            {
                                // we'll constuct our known markers, the rest of the data won't be required
                                tempJpegElements.Add(new JpegMarkerOrSegment(null, i, jpegElementSize));
                                lengthOfData = i;
                                // Bytes from the SOS marker to the end of the stream, the same
                                // quantity the byte-array scan reports.
                                ByteCountExcludingDataBeforeFirstSOS = lengthOfFile - lengthOfData;
                                success = true;
                                break;
                            }

                            // For markers and marker segments having no length specific parameters
                            if (jpegMarker == JPEG_MARKER_SOI || jpegMarker == JPEG_MARKER_EOI)
                            {
                                jpegElementSize = JPEG_MARKER_LENGTH;
                            }

                            tempJpegElements.Add(new JpegMarkerOrSegment(null, i, jpegElementSize));
                            i += jpegElementSize - 1;
                        }
                        else if (temporaryBuffer[0] != JPEG_MARKER_STARTCODE)
                        {
                            // Placement of data is wrong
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
                        // Reads everything before the SOS plus the SOS marker and its two length
                        // bytes.
                        int size = lengthOfData + 4; // SOS marker and two bytes payload length
                        m_data = new byte[size];

                        stream.Seek(0, SeekOrigin.Begin);
                        stream.Read(m_data, 0, size);

                        int length = tempJpegElements.Count;
                        m_jpegElements = new List<JpegMarkerOrSegment>();

                        // Each region is rebuilt over m_data at the same offset, replacing the
                        // placeholder with no array behind it.
                        for (int i = 0; i < length; i++)
                        {
                            int eOffset = tempJpegElements[i].Offset;
                            int eLength = tempJpegElements[i].Length;
                            m_jpegElements.Add(new JpegMarkerOrSegment(m_data, eOffset, eLength));
                        }
                    }
                }
            }
            catch
            {
            }
            return success;
        }
        #endregion

        #region Private 

        /// <summary>
        /// A ByteArrayRegion that starts with an FF xx marker. The parser uses it to match
        /// identifiers and to print descriptions.
        /// </summary>
        private class JpegMarkerOrSegment : ByteArrayRegion
        {

            #region Constants

            /// <summary>
            /// Known JEPG marker codes
            /// </summary>
            public enum MarkerCodes
            {
                // SOF marker codes
                SOF0 = 0xC0, SOF1 = 0xC1, SOF2 = 0xC2, SOF3 = 0xC3,
                SOF5 = 0xC5, SOF6 = 0xC6, SOF7 = 0xC7,
                JPG = 0xC8,
                SOF9 = 0xC9, SOFA = 0xCA, SOFB = 0xCB,
                SOFD = 0xCD, SOFE = 0xCE, SOFF = 0xCF,
                DHT = 0xC4, DAC = 0xCC,

                // Restart marker code
                RST0 = 0xC0, RST1 = 0xC1, RST2 = 0xC2, RST3 = 0xC3,
                RST4 = 0xC4, RST5 = 0xC5, RST6 = 0xC6, RST7 = 0xC7,

                SOI = 0xD8, EOI = 0xD9, SOS = 0xDA,
                DQT = 0xDB, DNL = 0xDC, DRI = 0xDD,
                DHP = 0xDE, EXP = 0xDF,

                // Application markers
                APP0 = 0xE0, APP1 = 0xE1, APP2 = 0xE2, APP3 = 0xE3,
                APP4 = 0xE4, APP5 = 0xE5, APP6 = 0xE6, APP7 = 0xE7,
                APP8 = 0xE8, APP9 = 0xE9, APPA = 0xEA, APPB = 0xEB,
                APPC = 0xEC, APPD = 0xED, APPE = 0xEE, APPF = 0xEF,

                // Jpeg extension markers
                JPG0 = 0xF0, JPG1 = 0xF1, JPG2 = 0xF2, JPG3 = 0xF3,
                JPG4 = 0xF4, JPG5 = 0xF5, JPG6 = 0xF6, JPG7 = 0xF7,
                JPG8 = 0xF8, JPG9 = 0xF9, JPGA = 0xFA, JPGB = 0xFB,
                JPGC = 0xFC, JPGD = 0xFD,

                // Reserved markers
                COM = 0xFE, TEM = 0x01,
            };
            #endregion

            #region Public methods

            /// <summary>
            /// Constructor to create an instance based on byte array, data, offset and length of marker or marker segment
            /// </summary>
            /// <param name="data">Byte array into which the marker or marker segment belongs to.</param>
            /// <param name="offset">Offset of the first byte used.</param>
            /// <param name="length">Length of the region used.</param>
            public JpegMarkerOrSegment(byte[] data, int offset, int length)
                : base(data, offset, length)
            {
            }

            /// <summary>
            /// Constructor to create an instance based on byte array, data, offset and length of marker or marker segment
            /// </summary>
            /// <param name="data">Byte array into which the marker or marker segment belongs to.</param>
            public JpegMarkerOrSegment(byte[] data)
                : base(data)
            {
            }

            /// <summary>
            /// Method that is checking if the given application marker segment starts 
            /// with given identifier.
            /// </summary>
            /// <param name="applicationMarker">Application marker.</param>
            /// <param name="identifier">Identifier to be checked.</param>
            /// <returns>true if the given application marker segment is starting with the given identifier.</returns>
            public bool IsStartingWithIdentifier(JpegApplicationDataParser.ApplicationMarkers applicationMarker, byte[] identifier)
            {
                // Matches only when the element starts with FF followed by applicationMarker and
                // the payload after the four-byte header begins with every byte of identifier. The
                // length check keeps the comparison inside the region, and a null identifier never
                // matches.
                bool retVal = false;
                if (identifier != null && Length-JPEG_MARKER_LENGTH_INCLUDING_MARKER_SIZE >= identifier.Length && Data[Offset] == JPEG_MARKER_STARTCODE && Data[Offset + 1] == (int)applicationMarker)
                {
                    byte[] ourMarkerIdentifier = identifier;
                    int length = ourMarkerIdentifier.Length;
                    bool identifierMatches = true;
                    for (int j = 0; j < length; j++)
                    {
                        if (ourMarkerIdentifier[j] != Data[Offset + JPEG_MARKER_LENGTH_INCLUDING_MARKER_SIZE + j])
                        {
                            identifierMatches = false;
                            break;
                        }
                    }

                    retVal = identifierMatches;
                }
                return retVal;
            }

            /// <summary>
            /// Overridden ToString() method to print contents of marker or marker segment.
            /// </summary>
            /// <returns>String containing name of marker or marker segment.</returns>
            public override string ToString()
            {
                string jpegInfo = "";
                // Only regions that lie inside their array are described; any other region yields
                // an empty string.
                if (Data != null && Data.Length >= Offset + Length)
                {
                    // Two-byte regions are bare markers such as SOI and EOI.
                    if (Length == 2)
                    {
                        if (Data[Offset] == JPEG_MARKER_STARTCODE && Data[Offset + 1] != JPEG_MARKER_STARTCODE)
                        {
                            byte currentByte = Data[Offset + 1];
                            jpegInfo += CodeToString(currentByte) + " (" + Length + " bytes) \n";
                        }
                    }
                    else if (Length >= 4)
                    {
                        if (Data[Offset] == JPEG_MARKER_STARTCODE && Data[Offset + 1] != JPEG_MARKER_STARTCODE)
                        {
                            byte currentByte = Data[Offset + 1];
                            string com = CodeToString(currentByte);

                            // CodeToString returns the enum member's name, so this branch
                            // identifies the SOS element, which in the byte-array scan runs to the
                            // end of the file.
                            if (com.StartsWith("SOS"))
                            {
                                jpegInfo += com + " and rest of the data (" + Length + " bytes) ";
                            }
                            else
                            {
                                jpegInfo += CodeToString(currentByte) + " (" + Length + " bytes) ";
                            }

                            // Extra info for our known markers
                            if (currentByte == (int)JpegApplicationDataParser.ApplicationMarkers.APP0)
                            {
                                if (IsStartingWithIdentifier(JpegApplicationDataParser.ApplicationMarkers.APP0, JpegApplicationDataParser.APP_MARKER_IDENTIFIER_JFIF))
                                {
                                    jpegInfo += "JFIF";
                                }
                            }
                            else if (currentByte == (int)JpegApplicationDataParser.ApplicationMarkers.APP1)
                            {
                                if (IsStartingWithIdentifier(JpegApplicationDataParser.ApplicationMarkers.APP1, JpegApplicationDataParser.APP_MARKER_IDENTIFIER_EXIF))
                                {
                                    jpegInfo += "EXIF";
                                }
                                else if (IsStartingWithIdentifier(JpegApplicationDataParser.ApplicationMarkers.APP1, JpegApplicationDataParser.APP_MARKER_IDENTIFIER_XMP))
                                {
                                    jpegInfo += "XMP";
                                }
                            }
                            jpegInfo += "\n";
                        }
                    }
                    else
                    {
                        // Regions of 0, 1 or 3 bytes end up here.
                        jpegInfo += "Erraneous data";
                    }
                }
                return jpegInfo;
            }
            #endregion

            #region Private methods

            /// <summary>
            /// Convert known marker code to string marker description.
            /// </summary>
            /// <param name="markerCode">Marker code to convert.</param>
            /// <returns>Marker code as string.</returns>
            private string CodeToString(byte markerCode)
            {
                // Codes with no MarkerCodes member come out as their decimal number; for example,
                // 0xD0 prints as 208.
                MarkerCodes mc = (MarkerCodes)markerCode;
                return mc.ToString();
            }
            #endregion
        }
        #endregion
    }
}
