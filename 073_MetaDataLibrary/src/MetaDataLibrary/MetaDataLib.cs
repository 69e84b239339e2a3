using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using ExifLibrary;
using System.Xml; 
using System.Xml.Linq;   
using System.Globalization; 
using System.Device.Location;

namespace MetaDataLibrary
{
    public class MetaDataLib
    {
        #region CONSTRUCTOR
        public MetaDataLib()
        {
            PoiList = new List<PointOfInterest>();
        }
        #endregion CONSTRUCTOR

        #region PUBLIC PROPERTIES
        public List<PointOfInterest> PoiList { get; set; }

        public int Width
        {
            get
            {
                int ret = 0;
                if ( mJpegMarkerSet != null )
                {
                    ret = mJpegMarkerSet.Width;
                }
                return ret;
            }
        }

        public int Height
        {
            get
            {
                int ret = 0;
                if ( mJpegMarkerSet != null )
                {
                    ret = mJpegMarkerSet.Height;
                }
                return ret;
            }
        }
        #endregion PUBLIC PROPERTIES

        #region PRIVATE MEMBERS
        private static XNamespace NsXmp = "adobe:ns:meta/";
        private static XNamespace NsNokia = "Nokia:ns:imaging/1.0/";
        private static XNamespace NsRdf = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
        private static XNamespace NsStdim = "http://ns.adobe.com/xap/1.0/sType/Dimensions#";
        private static XNamespace NsMwg = "http://www.metadataworkinggroup.com/schemas/regions/";
        private static XNamespace NsStArea = "http://ns.adobe.com/xmp/sType/Area#";


        private byte[] mDataArray;

        // constants for Jpeg Markers 
        const byte JPEG_MARKER_STARTCODE = 0xFF;
        const byte JPEG_MARKER_APP0 = 0xE0;
        const byte JPEG_MARKER_APP1 = 0xE1;
        const byte JPEG_MARKER_SOF0 = 0xc0;
        const byte JPEG_MARKER_DHT = 0xc4;
        const byte JPEG_MARKER_JPG = 0xc8;
        const byte JPEG_MARKER_DAC = 0xcc;
        const byte JPEG_MARKER_SOF15 = 0xcf;
        private const byte JPEG_MARKER_SOI = 0xd8;
        private const byte JPEG_MARKER_EOI = 0xd9;
        const int JPEG_MARKER_LENGTH = 2;
        const int JPEG_MARKER_LENGTH_INCLUDING_MARKER_SIZE = 4;
        private const int SOF_WIDTH_OFFSET = 7;
        private const int SOF_HEIGHT_OFFSET = 5;

        const int BYTE_MASK = 0xFF;
        const int MAX_16BIT_VALUE = 65535;
        const int HEX_BASE = 16;

        const string identifierJfif = "JFIF" + "\0";
        const string identifierExif = "Exif" + "\0" + "\0";
        const string identifierXmp = "http://ns.adobe.com/xap/1.0/";

        private MetaDataLibrary.MetaDataLib.JpegMarkerSet mJpegMarkerSet;
        private Exif mExif;
        private byte[] mXmpByteArray;
        private XDocument mDocXmp = null;

        private NokiaImagingXmpContainer mNokiaImagingXmpContainer = new NokiaImagingXmpContainer( NsNokia, null );

        private static string NokiaNs_CameraLocationDescription = "CameraLocationDescription";

        private enum MetaDataType
        {
            None = 0,
            Jfif = 1,
            Exif = 2,
            Xmp = 4,
        }
        #endregion PRIVATE MEMBERS

        #region NAME: OutputText of class MetaData 
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            if (PoiList != null && PoiList.Count > 0)
            {
                foreach (PointOfInterest poi in PoiList)
                {
                    sb.Append(poi.ToString());
                }
            }
            return sb.ToString();
        }
        #endregion NAME: OutputText of class MetaData

        #region PRIVATE METHODS

        private void Error(string errorString)
        {
        }

        public void Reset()
        {
            PoiList.Clear();
            mDataArray = null;
            mJpegMarkerSet = null;
            mExif = null;
            mXmpByteArray = null;
            mDocXmp = null;
        }

        #endregion PRIVATE METHODS

        #region PUBLIC METHODS
        /// <summary>
        /// Loads the image and the metadata from the given JPEG formatted image stream 
        /// </summary>
        public bool LoadImageAndMetaData ( Stream imageStream )
        {
            // clear previous data first
            Reset();

            bool isSuccessFull = false;
            
            if ( imageStream != null )
            {
                try
                {
                    isSuccessFull = Load( imageStream, true );
                }
                catch
                {
                    isSuccessFull = false;
                }
            }
            return isSuccessFull;
        }

        /// <summary>
        /// Loads the image (incl. metadata) from the given byte array containing a JPEG formatted image
        /// </summary>
        public bool LoadImageAndMetaData ( byte[] data )
        {
            // clear previous data first
            Reset();

            bool success = false;
            try
            {
                if ( data != null )
                {
                    mDataArray = data;
                    success = this.ExtractMetaData( mDataArray, MetaDataType.Exif | MetaDataType.Xmp );
                }
            }
            catch
            {
            }

            return success;
        }

        /// <summary>
        /// Loads metadata that is embedded in the given JPEG formatted image stream
        /// </summary>
        /// <param name="imageStream"></param>
        /// <returns></returns>
        public bool LoadMetaData ( Stream imageStream )
        {
            // Clear the previous data first
            Reset();

            bool isSuccessFull = false;
            if ( imageStream != null )
            {
                try
                {
                    isSuccessFull = Load( imageStream, false );
                }
                catch
                {
                    isSuccessFull = false;
                }
            }
            return isSuccessFull;
        }

        /// <summary>
        /// If a JPEG image does not have an EXIF header this function can be used to create a new one.
        /// Example: Windows Phone does not add a EXIF header to JPEG files stored to its photo library
        /// </summary>
        /// <param name="cameraMaker">Name of the manufacturer to store in EXIF header. (Note: If the string is not null-terminated a null is added at the end)</param>
        /// <param name="width">The width of the image to be stored in EXIF header</param>
        /// <param name="height">The height of the image to be stored in EXIF header</param>
        /// <param name="dpi">The resolution of the image to be stored in EXIF header</param>
        public void CreateBasicExif ( string cameraMaker, ushort width, ushort height, uint dpi )
        {
            mExif = new Exif( cameraMaker, width, height, dpi );
        }





        /// <summary>
        /// Replaces the image data stored in this object with the data from given byte array
        /// The byte array is supposed to contian a valid image
        /// 
        /// Note. It is possible to replace the image while retaining some key metadata contents
        /// </summary>
        /// <param name="imageData">The Jpeg image to be stored inside this object</param>
        /// <returns></returns>

        public bool LoadNewImageData ( byte[] imageData )
        {
            using ( MemoryStream imageStream = new MemoryStream( imageData ) )
            {
                return LoadNewImageData( imageStream );
            }
        }

        /// <summary>
        /// Replaces the image data stored in this object with the stream data from given stream
        /// The stream is supposed to contain a valid image
        /// 
        /// Note. It is possible to replace the image while retaining some key metadata contents
        /// </summary>
        /// <param name="imageStream">The Jpeg image stream to be stored inside this object</param>
        /// <returns></returns>
        public bool LoadNewImageData ( Stream imageStream )
        {
            bool isSuccessFull = false;
            try
            {
                // The stream must be seekable because Length and Position are used to read it in
                // one go.
                if ( imageStream != null && imageStream.Length > 0 && imageStream.CanRead && imageStream.CanSeek )
                {
                    imageStream.Position = 0;
                    int byteLength = (int)imageStream.Length;
                    mDataArray = new byte[byteLength];

                    // A single Read call is relied on to fill the whole array.
                    imageStream.Read( mDataArray, 0, byteLength );
                    mJpegMarkerSet = new JpegMarkerSet( mDataArray );
                    // If exif is there and if it was already loaded allready -> update/overwrite Exif header with this image's width and height 
                    // set image orientation to 1
                    // and delete thumbnail if there was any
                    if ( mExif != null )
                    {
                        mExif.SetExifWidthAndHeight(mJpegMarkerSet.Width, mJpegMarkerSet.Height );
                        mExif.DeleteThumbnail();
                        mExif.SetExifOrientation( 1 );

                        // Now remove the old exif and jfif marker chunks and include the new one
                        JpegMarker jfifMarker = mJpegMarkerSet.JpegMarkerList.FirstOrDefault(x => x.Type == MetaDataType.Jfif);
                        if ( jfifMarker != null )
                            mJpegMarkerSet.JpegMarkerList.Remove( jfifMarker );
                        JpegMarker exifMarker = mJpegMarkerSet.JpegMarkerList.FirstOrDefault(x => x.Type == MetaDataType.Exif);
                        if ( exifMarker != null )
                            mJpegMarkerSet.JpegMarkerList.Remove( exifMarker );

                        // Inserted without source bytes, so StoreImageAndMetaData must write it
                        // from mExif; the earlier JFIF segment is dropped.
                        mJpegMarkerSet.JpegMarkerList.Insert( 0, new JpegMarker( JPEG_MARKER_APP1, MetaDataType.Exif ) );
                    }
                    else
                    {
                        // Check if image has exif data - and if so extract/initialize it
                        if ( mJpegMarkerSet.ExifExists )
                        {
                            mExif = ExtractExif( mDataArray );
                        }
                    }

                    // If xmp is there -> remove it - so that it will not be written in save
                    JpegMarker xmpMarker = mJpegMarkerSet.JpegMarkerList.FirstOrDefault(x => x.Type == MetaDataType.Xmp);
                    if ( xmpMarker != null )
                        mJpegMarkerSet.JpegMarkerList.Remove( xmpMarker );
                    mXmpByteArray = null;


                    isSuccessFull = true;
                }
            }
            catch
            {
                isSuccessFull = false;
            }
            return isSuccessFull;
        }

        /// <summary>
        /// Stores the JPEG image and metadata to a given Stream 
        /// </summary>
        /// <param name="stream">The target stream</param>
        /// <param name="addXmp">True if XMP header (should) get auto-update/added (because of new POIs), otherwise false</param>
        /// <returns></returns>
        public bool StoreImageAndMetaData ( Stream stream, bool addXmp = true )
        {
            try
            {
                if ( stream == null || !stream.CanWrite || !stream.CanSeek )
                {
                    return false;
                }

                // Get the EXIF bytes
                byte[] exifBytes = null;
                if ( mExif != null )
                {
                    exifBytes = mExif.GetExifByteArray();
                }

                // Create/Update the XMP header data
                byte[] xmpBytes;
                if ( addXmp )
                {
                    // First tries updating the loaded XMP with full details; if that fails or is
                    // too large, a new document with only POI Ids is tried.
                    xmpBytes = CreateNewXmp( false, mXmpByteArray );
                    if ( xmpBytes == null )
                    {
                        xmpBytes = CreateNewXmp( true );
                    }
                    if ( xmpBytes == null )
                    {
                        Error( "Could not create XMP" );
                    }

                    // If a new XMP header element exists, check if it is necessary to add it to the metadata chunk list
                    if ( mXmpByteArray == null && xmpBytes != null )
                    {
                        int index = 0;
                        int jfifMarkerIndex = -1;
                        int exifMarkerIndex = -1;
                        foreach ( JpegMarker jpegMarker in mJpegMarkerSet.JpegMarkerList )
                        {
                            if ( jpegMarker.Type == MetaDataType.Exif )
                            {
                                exifMarkerIndex = index;
                            }
                            else if ( jpegMarker.Type == MetaDataType.Jfif )
                            {
                                jfifMarkerIndex = index;
                            }
                            index++;
                        }

                        // Placed right after the Exif segment, or else after JFIF; with neither,
                        // -1 + 1 puts it first.
                        mJpegMarkerSet.JpegMarkerList.Insert( (exifMarkerIndex < 0 ? jfifMarkerIndex : exifMarkerIndex) + 1, new JpegMarker( JPEG_MARKER_APP1, MetaDataType.Xmp ) );
                    }
                    if ( xmpBytes != null )
                    {
                        mXmpByteArray = xmpBytes;
                    }
                }

                // The stream is truncated first so a shorter result leaves no old bytes at the
                // end.
                stream.SetLength( 0 );
                stream.Seek( 0, SeekOrigin.Begin );

                // Write the Start of Image (SOI) marker at the beginning of the stream
                stream.Write( new byte[] { BYTE_MASK, JPEG_MARKER_SOI }, 0, 2 );

                // Write the metadata markers in the same order as they were found in the source Jpeg
                foreach ( JpegMarker jpegMarker in mJpegMarkerSet.JpegMarkerList )
                {
                    string hexCode = Convert.ToString( jpegMarker.Code, HEX_BASE );

                    // Skip the Start of Frame image data (which follows, 0xffc0-0xffcf except DHT (Define Huffman Table, 0xffc4) and DAC (Define Arithmetic Coding, 0xffcc))
                    if ( jpegMarker.Code < JPEG_MARKER_SOF0 || jpegMarker.Code > JPEG_MARKER_SOF15 || jpegMarker.Code == JPEG_MARKER_DHT
                        || jpegMarker.Code == JPEG_MARKER_DAC )
                    {
                        if ( jpegMarker.Type == MetaDataType.None )
                        {
                            // Just copy the contents
                            stream.Write( mDataArray, jpegMarker.Offset, jpegMarker.Length );
                        }
                        else if ( jpegMarker.Type == MetaDataType.Xmp && mXmpByteArray != null )
                        {
                            // Add XMP data
                            byte[] xmpIdentifierBytes = Encoding.UTF8.GetBytes( identifierXmp );
                            // Total bytes from 0xFF: 4 for marker and length, the identifier, its
                            // null, then the payload.
                            int xmpLength = xmpIdentifierBytes.Length + 1 + JPEG_MARKER_LENGTH_INCLUDING_MARKER_SIZE + mXmpByteArray.Length;
                            // The length field excludes the two marker bytes. Example: 28 + 1 + 4
                            // + 1000 = 1033 total gives a field of 1031.
                            int bigEndianXmpLength = xmpLength - 2; // Exif length field does not include 0xffe1 field
                            byte[] bigEndianXmpBytes = new byte[] { BYTE_MASK, JPEG_MARKER_APP1, (byte)((bigEndianXmpLength >> 8) & BYTE_MASK), (byte)((bigEndianXmpLength) & BYTE_MASK) };

                            stream.Write( bigEndianXmpBytes, 0, 4 );
                            stream.Write( xmpIdentifierBytes, 0, xmpIdentifierBytes.Length );
                            stream.WriteByte( 0x00 ); // null-terminated byte array

                            // The check comes after the header is written, so a false return
                            // leaves a partly written stream.
                            if ( xmpLength - 2 > MAX_16BIT_VALUE )
                            {
                                // xmp too long -> error
                                return false;
                            }

                            stream.Write( mXmpByteArray, 0, mXmpByteArray.Length );
                        }
                        else if ( jpegMarker.Type == MetaDataType.Exif && exifBytes != null )
                        {
                            // Add EXIF data
                            int exifLength = JPEG_MARKER_LENGTH_INCLUDING_MARKER_SIZE + exifBytes.Length;
                            int bigEndianExifLength = exifLength - 2; // Exif length field does not include 0xffe1 field
                            byte[] bigEndianExifBytes = new byte[] { BYTE_MASK, JPEG_MARKER_APP1, (byte)((bigEndianExifLength >> 8) & 0xff), (byte)((bigEndianExifLength) & BYTE_MASK) };

                            stream.Write( bigEndianExifBytes, 0, 4 );

                            if ( exifLength - 2 > MAX_16BIT_VALUE )
                            {
                                // exif too long -> error
                                return false;
                            }

                            stream.Write( exifBytes, 0, exifBytes.Length );
                        }
                        else
                        {
                            // Just copy the contents
                            stream.Write( mDataArray, jpegMarker.Offset, jpegMarker.Length );
                        }
                    }
                    // Otherwise it's the remainder of the file after the start of frame (SOF) marker
                    else
                    {
                        // Copies from the SOF marker to the end of the source, carrying all image
                        // data and the EOI.
                        int copyLength = mDataArray.Length - jpegMarker.Offset;
                        stream.Write( mDataArray, jpegMarker.Offset, copyLength );
                    }
                }

                // Reset the stream position
                stream.Seek( 0, SeekOrigin.Begin );

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the image and metadata as a byte array
        /// </summary>
        public byte[] GetImageAndMetaData()
        {
            byte[] imageAndMetaData = null;

            using (MemoryStream memoryStream = new MemoryStream())
            {
                bool success = StoreImageAndMetaData(memoryStream);
                // Store rewinds to position 0 on success, so the Read below returns the bytes from
                // the start.
                int length = (int)memoryStream.Length;
                
                if (success)
                {
                    imageAndMetaData = new byte[length];

                    memoryStream.Read(imageAndMetaData, 0, length);
                }
            }

            return imageAndMetaData;
        }

        /// <summary>
        /// Sets the GPS information to EXIF. Not including compass information.
        /// </summary>
        /// <param name="geoCoordinate">longitude and an altitude stored in a GeoCoordinate object</param>
        public void SetGPSLocation( GeoCoordinate geoCoordinate )
        {
            if ( mExif != null && geoCoordinate != null )
            {
                mExif.SetGPSLocation( geoCoordinate.Latitude, geoCoordinate.Longitude, geoCoordinate.Altitude, false, 0.0d );
            }
        }

        /// <summary>
        /// Sets the GPS information to EXIF.
        /// </summary>
        /// <param name="geoCoordinate">longitude and an altitude stored in a GeoCoordinate object</param>
        /// <param name="imgDirectionAngle">Compass/Heading angle</param>
        public void SetGPSLocation( GeoCoordinate geoCoordinate, double imgDirectionAngle )
        {
            if ( mExif != null && geoCoordinate != null )
            {
                mExif.SetGPSLocation( geoCoordinate.Latitude, geoCoordinate.Longitude, geoCoordinate.Altitude, true, imgDirectionAngle );
            }
        }

        /// <summary>
        /// Return the GPS information in EXIF.
        /// Returns null if GPS information is not available.
        /// </summary>
        /// <returns></returns>
        public GeoCoordinate GetGPSLocation()
        {
            double lat = 0.0d;
            double lon = 0.0d;
            double alt = 0.0d;

            if ( mExif != null && mExif.GetGPSLocation( out lat, out lon, out alt ) == true )
            {
                return new GeoCoordinate( lat, lon, alt );
            }
            return null;
        }

        /// <summary>
        /// OBSOLETE. Save the current location name as part of Nokia Imaging XMP
        /// </summary>
        /// <param name="cameraLocationString">Place name string to be saved</param>
        [Obsolete("Not used anymore. Use SetCustomPropertyInNokiaImagingNameSpace instead.")]
        public void SetCameraLocationString( String cameraLocationString )
        {
            SetCustomPropertyInNokiaImagingNameSpace( NokiaNs_CameraLocationDescription, cameraLocationString );
        }

        /// <summary>
        /// OBSOLETE
        /// Get the saved current location name / place name from Nokia Imaging XMP
        /// </summary>
        [Obsolete("Not used anymore. Use GetCustomPropertyInNokiaImagingNameSpace instead.")]
        public String GetCameraLocationString()
        {
            return GetCustomPropertyInNokiaImagingNameSpace<String>( NokiaNs_CameraLocationDescription );
        }

        /// <summary>
        /// Set custom property in Nokia Imaging XMP namespace
        /// </summary>
        /// <param name="key">Name of the property</param>
        /// <param name="value">Value of the property</param>
        public void SetCustomPropertyInNokiaImagingNameSpace( String key, Object value )
        {
            String convertedValue;

            // Non-string values are converted with the invariant culture so numbers read back the
            // same regardless of phone locale.
            if ( !( value is String ) )
            {
                convertedValue = Convert.ToString( value, CultureInfo.InvariantCulture );
            }
            else
            {
                convertedValue = (String)value;
            }

            mNokiaImagingXmpContainer.SetProperty( key, convertedValue );
        }

        /// <summary>
        /// Get custom property in Nokia Imaging XMP namespace
        /// </summary>
        /// <param name="key">Name of the property</param>
        public T GetCustomPropertyInNokiaImagingNameSpace<T>( String key )
        {
            String value = mNokiaImagingXmpContainer.GetProperty( key );
            Object convertedObject = null;
            if ( value != null )
            {
                try
                {
                    // Handle also Nullable
                    if ( typeof( T ) == typeof( String ) )
                    {
                        convertedObject = value;
                    }
                    else if ( Nullable.GetUnderlyingType( typeof( T ) ) != null )
                    {
                        convertedObject = Convert.ChangeType( value, Nullable.GetUnderlyingType( typeof( T ) ), CultureInfo.InvariantCulture );
                    }
                    else
                    {
                        convertedObject = Convert.ChangeType( value, typeof( T ), CultureInfo.InvariantCulture );
                    }
                }
                catch
                {
                    convertedObject = null;
                }
            }
            if ( convertedObject != null )
            {
                return (T)convertedObject;
            }
            else
            {
                return default( T );
            }
        }

        public ushort GetExifOrientation()
        {
            if ( mExif == null )
                return 0;

            return mExif.GetOrientationTag();
        }

        public void SetExifOrientation( ushort exifOrientation )
        {
            if ( mExif != null )
            {
                mExif.SetExifOrientation( exifOrientation );
            }
        }

        // text has to be a null terminated string!
        public void SetExifSoftwareTag( String text )
        {
            if ( text != null && text.Length > 0 )
            {
                byte[] buf = Encoding.UTF8.GetBytes( text + '\0' );

                if ( mExif != null )
                {
                    mExif.SetExifSoftwareTag( buf );
                }
            }
        }

        public void SetExifDateTimeTag( DateTime dateTime )
        {
            if ( mExif != null )
            {
                // DateTime should include null termination
                string dateString = dateTime.ToString( "yyyy:MM:dd HH:mm:ss\0", CultureInfo.InvariantCulture );
                byte[] buf = Encoding.UTF8.GetBytes( dateString );

                mExif.SetExifDateTimeTag( buf, Exif.ExifDateTimeFlags.DateTimeAll );
            }
        }

        public void SetExifEditDateTimeTag( DateTime dateTime )
        {
            if ( mExif != null )
            {
                // DateTime should include null termination
                string dateString = dateTime.ToString( "yyyy:MM:dd HH:mm:ss\0", CultureInfo.InvariantCulture );
                byte[] buf = Encoding.UTF8.GetBytes( dateString );

                mExif.SetExifDateTimeTag( buf, Exif.ExifDateTimeFlags.DateTimeTiff );
            }
        }

        public void SetExifMakeAndModelTags( String make, String model )
        {
            if ( make == null )
            {
                make = "";
            }
            if ( model == null )
            {
                model = "";
            }

            if ( mExif != null )
            {
                // Null make or model becomes an empty, null-terminated string so both tags are
                // always written.
                mExif.SetExifMakeAndModelTags( Encoding.UTF8.GetBytes( make + '\0' ), Encoding.UTF8.GetBytes( model + '\0' ) );
            }
        }

        public String GetExifSoftwareTag()
        {
            String retVal = null;
            if ( mExif != null )
            {
                retVal = mExif.GetExifSoftwareTag();
            }
            return retVal;
        }

        // text has to be a null terminated string!
        public void SetExifImageDescriptionTag( String text )
        {
            if ( text != null && text.Length > 0 )
            {
                byte[] buf = Encoding.UTF8.GetBytes( text + '\0' );

                if ( mExif != null )
                {
                    mExif.SetExifImageDescriptionTag( buf );
                }
            }
        }

        public String GetExifImageDescriptionTag()
        {
            String retVal = null;
            if ( mExif != null )
            {
                retVal = mExif.GetExifImageDescriptionTag();
            }
            return retVal;
        }

        /// <summary>
        /// Get data from metadata tags and return it as a MetaData type
        /// </summary>
        /// <returns></returns>
        public MetaData GetMetaData()
        {
            return new MetaData( this );
        }

        public int ConvertToRotationAngle( ushort exifOrientation )
        {
            int rotation = 0; 

            // Maps Exif orientation 1–8 to a rotation in degrees; mirrored variants share the
            // angle of their unmirrored pair and unknown values give 0.
            switch (exifOrientation) 
            {
            case 0: 	    rotation = 0;     break;
            case 1: 	    rotation = 0;     break;
            case 2: 	    rotation = 0;     break;
            case 3: 	    rotation = 180;   break;
            case 4: 	    rotation = 180;   break;
            case 5: 	    rotation = 90;    break;
            case 6: 	    rotation = 90;    break;
            case 7: 	    rotation = -90;   break;
            case 8: 	    rotation = -90;   break;
            default:	    rotation = 0;
            break;
            }

            return rotation;
        }

        #endregion PUBLIC METHODS

        #region PRIVATE METHODS
        /// <summary>
        /// Read data from the stream
        /// </summary>
        /// <param name="stream">the stream to read from</param>
        bool Load ( Stream stream, bool readFullStream = false )
        {
            bool success = false;
            try
            {
                if ( stream == null || stream.Length == 0 || !stream.CanRead || !stream.CanSeek )
                {
                    return false;
                }

                // For the performance sake - we assume that all the metadata is 
                // in the first 64 KB. If it is not, we
                // load the complete file
                if ( !readFullStream )
                {
                    int length = (int)Math.Min(1024 * 64, stream.Length);
                    mDataArray = new byte[length];
                    stream.Seek( 0, SeekOrigin.Begin );
                    stream.Read( mDataArray, 0, length );

                    // Extract metadata
                    try
                    {
                        success = this.ExtractMetaData( mDataArray, MetaDataType.Exif | MetaDataType.Xmp );
                    }
                    catch
                    {
                        success = false;
                    }
                }
                // if we failed loading file or try to read the full stream
                if ( !success )
                {
                    // After a partial read mDataArray holds only the first 64 KB, which is enough
                    // for reading metadata but not for saving the whole image.
                    mDataArray = new byte[stream.Length];
                    stream.Seek( 0, SeekOrigin.Begin );
                    stream.Read( mDataArray, 0, (int)stream.Length );

                    success = this.ExtractMetaData( mDataArray, MetaDataType.Exif | MetaDataType.Xmp );
                }
            }
            catch
            {
            }
            return success;

        }

        private bool CopyXmpData ( out byte[] xmpData, int xmpOffset, int xmpLength, int xmpIdentifierLength )
        {
            // mXmpOffset is -1 when no XMP was found; a real APP1 cannot sit at offset 0 because
            // SOI is there.
            if ( xmpOffset > 0 )
            {
                // The payload starts after marker (2), length field (2), the identifier and its
                // null terminator. Example: identifier of 28 chars in a 100-byte segment leaves
                // 100 - 4 - 29 = 67 bytes.
                int xmpDataLength = xmpLength - JPEG_MARKER_LENGTH_INCLUDING_MARKER_SIZE - (xmpIdentifierLength + 1);

                xmpData = new byte[xmpDataLength];
                for ( int i = 0; i < xmpDataLength; i++ )
                {
                    xmpData[i] = (byte)mDataArray[xmpOffset + JPEG_MARKER_LENGTH_INCLUDING_MARKER_SIZE + (xmpIdentifierLength + 1) + i];
                }
                return true;
            }
            xmpData = null;
            return false;
        }

        private bool ParseXmp ( ref byte[] xmpData )
        {
            if ( xmpData == null )
            {
                return false;
            }

            // XMP data has to be null terminated by compliant exif writers
            int xmpDataLength = xmpData.Length;
            // Cuts the buffer at the first null so a trailing terminator or padding is not fed to
            // the XML parser.
            for ( int i = 0; i < xmpDataLength; i++ )
            {
                if ( xmpData[i] == '\0' )
                {
                    xmpDataLength = i; // remove null termination
                    break;
                }
            }

            // It's possible that there are nulls in the middle of the array (which is valid XMP). 
            // Don't try to load such a document.

            using ( MemoryStream ms = new MemoryStream( xmpData, 0, xmpDataLength) )
        {
                // DTD processing is refused so the parser will not act on a document type
                // declaration embedded in the file.
                XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit };
                using ( XmlReader reader = XmlReader.Create( ms, settings ) )
                {
                    mDocXmp = XDocument.Load( reader, LoadOptions.PreserveWhitespace );
                }
            }
            // Custom Nokia-namespace properties are rebuilt from the direct children of every
            // rdf:Description, replacing any values set before loading.
            mNokiaImagingXmpContainer = new NokiaImagingXmpContainer( NsNokia, mDocXmp.Descendants( NsRdf + "Description" ).Elements() );

            List<PointOfInterest> poiNewList = new List<PointOfInterest>();
            XElement elmDetail;
            PointOfInterest poi;


            // Regions are read only from the mwg-rs Regions/RegionList/Bag/li path that
            // CreateNewXmp writes.
            var regionElements = mDocXmp.Descendants(NsMwg + "Regions").
                Elements(NsMwg + "RegionList").
                Elements(NsRdf + "Bag").
                Elements(NsRdf + "li");

            foreach ( XElement regionElement in regionElements )
            {
                elmDetail = regionElement.Element( NsMwg + "Area" );

                // Area has to be defined
                double x = Convert.ToDouble( elmDetail.Element( NsStArea + "x" ).Value, CultureInfo.InvariantCulture );
                double y = Convert.ToDouble( elmDetail.Element( NsStArea + "y" ).Value, CultureInfo.InvariantCulture );

                poi = new PointOfInterest( (string)regionElement.Element( NsMwg + "Title" ) ?? "", x, y, 0.0d, 0.0d );

                // Try to read width and height, if they exist
                XElement wEle = elmDetail.Element( NsStArea + "w" );
                XElement hEle = elmDetail.Element( NsStArea + "h" );
                // w and h are optional; without both the point keeps 0 size, which CreateNewXmp
                // treats as a point-only region.
                if ( wEle != null && hEle != null )
                {
                    poi.W = Convert.ToDouble( elmDetail.Element( NsStArea + "w" ).Value, CultureInfo.InvariantCulture );
                    poi.H = Convert.ToDouble( elmDetail.Element( NsStArea + "h" ).Value, CultureInfo.InvariantCulture );
                }

                var unitElement = (string)regionElement.Element( NsMwg + "Area" ).Element( NsStArea + "unit" );

                XElement elmDetails = regionElement.Element( NsMwg + "Extensions" );
                Dictionary<String, Object> poiDetails;
                if ( elmDetails != null )
                {
                    poiDetails = new Dictionary<String, Object>();
                    foreach ( XElement detailElement in elmDetails.Elements() )
                    {
                        // Extension values are stored as strings; a repeated element name throws
                        // from Dictionary.Add.
                        poiDetails.Add( detailElement.Name.LocalName, detailElement.Value );
                    }
                    if ( poiDetails.Count > 0 )
                    {
                        poi.SetDetails( poiDetails );
                    }
                }
                poiNewList.Add( poi );
            }

            // The list is replaced only after every region parsed, so a failing region leaves the
            // previous PoiList.
            PoiList = poiNewList;
            return true; 
        }

        private byte[] CreateNewXmp ( bool storeOnlyId = false, byte[] xmpOld = null )
        {
            byte[] xmpNew = null;

            try
            {
                XDocument document = null;

                // If a previous XMP data exists, try to update it. Otherwise create a new XMP data
                if ( xmpOld != null && xmpOld.Length <= 16384 )
                {
                    try
                    {
                        // This edits mDocXmp in place, so repeated saves operate on the already
                        // modified document.
                        document = mDocXmp;
                        // clear previous region data
                        document.Descendants( NsMwg + "Regions" ).Remove();
                        // clear previous Nokia Namespace data
                        IEnumerable< XElement > descriptions = document.Descendants( NsRdf + "Description" ).Elements();
                        // Removing while enumerating a lazy LINQ sequence can throw; the catch
                        // then falls back to a new document.
                        foreach ( XElement element in descriptions )
                        {
                            if ( element.Name.Namespace == NsNokia )
                            {
                                element.Remove();
                            }
                        }
                    }
                    catch
                    {
                        document = null;
                    }
                }

                // If there is no prevous document, create a new one
                if ( document == null )
                {
                    XNamespace xNsIcREF = "http://ns.adobe.com/xmp/";

                    document = new XDocument(
              new XProcessingInstruction( "xpacket", "begin=\"\ufeff\" id=\"W5M0MpCehiHzreSzNTczkc9d\"" ),
              new XElement( NsXmp + "xmpmeta",
                new XAttribute( XNamespace.Xmlns + "x", NsXmp ),
                new XElement( NsRdf + "RDF",
                  new XAttribute( XNamespace.Xmlns + "rdf", NsRdf ),
                  new XAttribute( XNamespace.Xmlns + "xmp", xNsIcREF ) ) ),
              new XProcessingInstruction( "xpacket", "end=\"w\"" ) );
                }

                // Create the content to be added
                // All Namespaces have to be included in the element itself (otherwise cannot write parsable xmp from Metro)
                XElement descriptionElement = new XElement( NsRdf + "Description", new XAttribute( NsRdf + "about", "" ) );
                descriptionElement.Add( new XAttribute( XNamespace.Xmlns + "stDim", NsStdim ) );
                descriptionElement.Add( new XAttribute( XNamespace.Xmlns + "stArea", NsStArea ) );
                descriptionElement.Add( new XAttribute( XNamespace.Xmlns + "mwg-rs", NsMwg ) );
                descriptionElement.Add( new XAttribute( XNamespace.Xmlns + "Nokia", NsNokia ) );


                if ( PoiList != null && PoiList.Count > 0 )
                {
                    XElement elmRegion = new XElement( NsMwg + "Regions", new XAttribute( NsRdf + "parseType", "Resource" ) );

                    elmRegion.Add( new XElement( NsMwg + "AppliedToDimensions",
                            new XAttribute( NsStdim + "w", this.mJpegMarkerSet.Width ),
                            new XAttribute( NsStdim + "h", this.mJpegMarkerSet.Height ),
                            new XAttribute( NsStdim + "unit", "pixel" ) ) );

                    XElement elmRegionList = new XElement( NsMwg + "RegionList" );
                    XElement elmBag = new XElement( NsRdf + "Bag" );

                    int poiCount = 0;

                    foreach ( PointOfInterest poi in PoiList )
                    {
                        XElement elmLi = new XElement( NsRdf + "li", new XAttribute( NsRdf + "parseType", "Resource" ) );

                        elmLi.Add( new XElement( NsMwg + "Title", poi.Title ) );
                        // A zero width and height marks a point; only then are w and h left out,
                        // matching the optional read in ParseXmp.
                        if ( poi.W == 0.0d && poi.H == 0.0d )
                        {
                            elmLi.Add( new XElement( NsMwg + "Area",
                                    new XAttribute( NsRdf + "parseType", "Resource" ),
                                    new XElement( NsStArea + "x", Convert.ToString( poi.X, CultureInfo.InvariantCulture ) ),
                                    new XElement( NsStArea + "y", Convert.ToString( poi.Y, CultureInfo.InvariantCulture ) ),
                                    new XElement( NsStArea + "unit", "normalized" ) ) );
                        }
                        else
                        {
                            elmLi.Add( new XElement( NsMwg + "Area",
                                    new XAttribute( NsRdf + "parseType", "Resource" ),
                                    new XElement( NsStArea + "x", Convert.ToString( poi.X, CultureInfo.InvariantCulture ) ),
                                    new XElement( NsStArea + "y", Convert.ToString( poi.Y, CultureInfo.InvariantCulture ) ),
                                    new XElement( NsStArea + "w", Convert.ToString( poi.W, CultureInfo.InvariantCulture ) ),
                                    new XElement( NsStArea + "h", Convert.ToString( poi.H, CultureInfo.InvariantCulture ) ),
                                    new XElement( NsStArea + "unit", "normalized" ) ) );
                        }


                        // Details
                        if ( poi.ContainsDetails() )
                        {
                            XElement elmDetails = new XElement( NsMwg + "Extensions", new XAttribute( NsRdf + "parseType", "Resource" ) );

                            // The fallback path writes only the Id detail to keep the packet
                            // smaller; GetDetail must return a non-null value, as ToString is
                            // called on it.
                            if ( storeOnlyId == true )
                            {
                                string key = "Id";
                                string value = poi.GetDetail( key ).ToString();
                                if ( value != null )
                                {
                                    elmDetails.Add( new XElement( NsNokia + key, value ) );
                                }
                            }
                            else
                            {
                                Type strType = Type.GetType( "System.String" );
                                foreach ( KeyValuePair< string, object > pair in poi.GetDetails() )
                                {
                                    if ( pair.Value.GetType() == Type.GetType( "System.String" ) )
                                    {
                                        elmDetails.Add( new XElement( NsNokia + pair.Key, pair.Value ) );
                                    }
                                    else
                                    {
                                        elmDetails.Add( new XElement( NsNokia + pair.Key, Convert.ToString( pair.Value, CultureInfo.InvariantCulture ) ) );
                                    }
                                }
                            }
                            elmLi.Add( elmDetails );
                        }
                        elmBag.Add( elmLi );

                        poiCount++;
                        // Continue only with first 64 items
                        if ( poiCount >= 64 )
                        {
                            break;
                        }
                    }

                    elmRegionList.Add( elmBag );
                    elmRegion.Add( elmRegionList );
                    descriptionElement.Add( elmRegion );
                }

                // Store Nokia NS 
                if ( this.mNokiaImagingXmpContainer != null )
                {
                    this.mNokiaImagingXmpContainer.AddDataToXmlDescriptionElement( descriptionElement );
                }

                // Add the new element to the XML
                document.Descendants( NsRdf + "RDF" ).First().Add( descriptionElement );

                string documentString = document.ToString( SaveOptions.DisableFormatting );
                byte[] xmpByteArray = Encoding.UTF8.GetBytes( documentString );

                // Add the XMP data only if it does not exceed the max size
                if ( xmpByteArray.Length <= 64000 )
                {
                    xmpNew = xmpByteArray;
                }
            }
            catch
            {
                this.Error( "XMP Metadata could not be created" );
                xmpNew = null;
            }

            return xmpNew;
        }



        /// <summary>
        /// Get the Exif information from the given image byte array. 
        /// </summary>
        /// <param name="data">The byte array of image</param>
        /// <param name="RequestedMetaDataType"></param>
        /// <returns></returns>
        private bool ExtractMetaData ( byte[] data, MetaDataType RequestedMetaDataType = MetaDataType.Exif | MetaDataType.Xmp )
        {
            // Only data that starts with the SOI marker 0xFF 0xD8 is taken as JPEG.
            if ( data == null || data.Length <= 2
                || data[0] != BYTE_MASK || data[1] != JPEG_MARKER_SOI )
            {
                // No data, or data is not a jpeg
                return false;
            }

            JpegMarkerSet res = new JpegMarkerSet( data );
            if ( res.Success )
            {
                // EXIF
                if ( ((RequestedMetaDataType & MetaDataType.Exif) != 0) && res.ExifExists )
                {
                    OffsetAndLength offsetAndLength = res.GetOffsetAndLength(MetaDataType.Exif);

                    mExif = new Exif( data, offsetAndLength.Offset, offsetAndLength.Length );
                }

                // XMP
                if ( ((RequestedMetaDataType & MetaDataType.Xmp) != 0) && res.XmpExist )
                {
                    OffsetAndLength offsetAndLength = res.GetOffsetAndLength(MetaDataType.Xmp);

                    bool isSuccessfullyExtractedXmp = CopyXmpData(out mXmpByteArray, offsetAndLength.Offset, offsetAndLength.Length, res.mXmpIdentifierLength);
                    if ( isSuccessfullyExtractedXmp )
                    {
                        // The ParseXmp result is ignored; a load succeeds even if the XMP cannot
                        // be parsed, as long as the segment structure is valid.
                        ParseXmp( ref mXmpByteArray );
                    }
                }
                // Stored only on success so Width, Height and saving use the parsed segment list.
                mJpegMarkerSet = res;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get the Exif information from the given image byte array. 
        /// </summary>
        /// <param name="data">The byte array of image</param>
        private Exif ExtractExif ( byte[] data )
        {
            if ( data == null || data.Length <= 2
                || data[0] != BYTE_MASK || data[1] != JPEG_MARKER_SOI )
            {
                // No data, or data is not a jpeg
                return null;
            }

            JpegMarkerSet res = new JpegMarkerSet( data );

            // EXIF
            Exif exif = null;
            if ( res.Success && res.ExifExists )
            {
                OffsetAndLength offsetAndLength = res.GetOffsetAndLength(MetaDataType.Exif);

                exif = new Exif( data, offsetAndLength.Offset, offsetAndLength.Length );
            }

            return exif;
        }
        #endregion PRIVATE METHODS

        #region INTERNAL CLASSES

        private class OffsetAndLength
        {
            public OffsetAndLength(int offset, int length)
            {
                // Rejects negative values, so asking for an XMP range when mXmpOffset is -1 throws
                // here.
                if ( (offset >= 0) && (length >= 0) )
                {
                    Offset = offset;
                    Length = length;
                    return;
                }

                throw new ArgumentOutOfRangeException();
            }

            public int Offset { get; private set; }
            public int Length { get; private set; }
        }

        private class JpegMarker
        {
            /// <summary>
            /// Offset and Length of -1 mean the segment has no source bytes and must be generated
            /// on save.
            /// </summary>
            public JpegMarker ( byte code, MetaDataType metaDataType, int offset = -1, int length = -1 )
            {
                this.Type = metaDataType;
                this.Code = code;
                this.Offset = offset;
                this.Length = length;
            }

            public override string ToString()
            {
                switch ( Type )
                {
                    case MetaDataType.Jfif:
                        return "JFIF";
                    case MetaDataType.Exif:
                        return "EXIF";
                    case MetaDataType.Xmp:
                        return "XMP";
                    default:
                        return "";
                }
            }

            public MetaDataType Type { get; private set; }


            //JPEG_MARKER_STARTCODE
            public byte Code { get; private set; }

            // Offset from the image start
            public int Offset { get; private set; }

            // Length of the marker
            public int Length { get; private set; }
        }

        private class JpegMarkerSet
        {
            bool mSofMarkerFound = false;
            int mExifOffset;
            int mExifLength;
            int mXmpOffset;
            int mXmpLength;
            public int mXmpIdentifierLength;

            public JpegMarkerSet ( byte[] jpegData )
            {
                Success = FindJpegMarkerSegments( jpegData );
            }

            public override string ToString()
            {
                string text = "JpegMarkerSet contents:\n";
                if ( JpegMarkerList != null )
                {
                    foreach ( JpegMarker item in JpegMarkerList )
                    {
                        if ( item.Type != MetaDataType.None )
                        {
                            text += Convert.ToString( item.Code, HEX_BASE ) + " (" + item.ToString() + ")\n";
                        }
                        else
                        {
                            text += Convert.ToString( item.Code, HEX_BASE ) + "\n";
                        }
                    }
                }

                return text;
            }

            public int Width { get; private set; }
            public int Height { get; private set; }
            public List<JpegMarker> JpegMarkerList { get; private set; }
            public bool Success { get; private set; }


            public bool ExifExists
            {
                get
                {
                    // Exif presence is keyed on length; mExifLength is never reset in
                    // FindJpegMarkerSegments, but a new set starts at zero.
                    return (mExifLength != 0);
                }
            }
            
            public bool XmpExist
            {
                get
                {
                    // XMP presence is keyed on length, reset to 0 at the start of each scan.
                    return (mXmpLength != 0);
                }
            }

            public OffsetAndLength GetOffsetAndLength(MetaDataType metaDataType)
            {
                OffsetAndLength offsetAndLength = null;

                switch (metaDataType)
                {
                    case MetaDataType.Exif:
                        offsetAndLength = new OffsetAndLength(mExifOffset, mExifLength);
                        break;

                    case MetaDataType.Xmp:
                        offsetAndLength = new OffsetAndLength(mXmpOffset, mXmpLength);
                        break;

                    default:
                        offsetAndLength = null;
                        break;
                }

                return offsetAndLength;
            }

            private bool FindJpegMarkerSegments ( byte[] jpegData )
            {
                mSofMarkerFound = false;
                mXmpIdentifierLength = 0;	// We need to discard null terminator for XMP - since we write it pack without exif
                mXmpLength = 0;
                mXmpOffset = -1;
                JpegMarkerList = new List<JpegMarker>();

                if ( jpegData.Length == 0 )
                {
                    return false;
                }

                // Walks segment headers from offset 2 (just past SOI); each found marker advances
                // offset by its full length so the loop lands on the next 0xFF. Stops at the first
                // SOF, so only segments before the frame header are listed; everything after is
                // treated as one opaque tail.
                for ( int offset = 2; offset < jpegData.Length; offset++ )
                {
                    MetaDataType metaDataType = MetaDataType.None;

                    if ( jpegData[offset] == BYTE_MASK )
                    {
                        // 0xFF followed by 0xFF is fill padding and 0xFF followed by 0x00 is a
                        // stuffed byte, so neither starts a segment.
                        if ( jpegData[offset + 1] != BYTE_MASK && jpegData[offset + 1] != 0 )
                        {
                            byte markerCode = (byte)jpegData[offset + 1];
                            int markerOffset = offset;
                            // The big-endian length field counts itself but not the two marker
                            // bytes, hence +2. Example: bytes 0x00 0x10 give 16 + 2 = 18 bytes
                            // from 0xFF to segment end.
                            int markerLength = ((jpegData[offset + JPEG_MARKER_LENGTH] << 8) | jpegData[offset + JPEG_MARKER_LENGTH + 1]) + 2;

                            if ( markerCode == JPEG_MARKER_APP1 )
                            {
                                int k = 0;
                                for ( ; k < identifierExif.Length; k++ )
                                {
                                    if ( identifierExif[k] != jpegData[offset + JPEG_MARKER_LENGTH_INCLUDING_MARKER_SIZE + k] )
                                    {
                                        // Not Exif
                                        break;
                                    }
                                }
                                if ( k == identifierExif.Length )
                                {
                                    // Exif
                                    mExifOffset = markerOffset;
                                    mExifLength = markerLength;

                                    metaDataType = MetaDataType.Exif;
                                }
                                else
                                {
                                    // Set before the XMP identifier is checked, so it is non-zero
                                    // whenever any non-Exif APP1 was seen, even one that turns out
                                    // not to be XMP.
                                    mXmpIdentifierLength = identifierXmp.Length;

                                    // Not Exif, Check XMP
                                    k = 0;
                                    for ( ; k < identifierXmp.Length; k++ )
                                    {
                                        if ( identifierXmp[k] != jpegData[offset + JPEG_MARKER_LENGTH_INCLUDING_MARKER_SIZE + k] )
                                        {
                                            // Not XMP
                                            break;
                                        }
                                    }
                                    if ( k == identifierXmp.Length )
                                    {
                                        // XMP
                                        mXmpOffset = markerOffset;
                                        mXmpLength = markerLength;

                                        metaDataType = MetaDataType.Xmp;
                                    }
                                }
                            }
                            else if ( markerCode == JPEG_MARKER_APP0 )
                            {
                                bool hasFoundIdentifierJfif = false;
                                for ( int i = 0; i < identifierJfif.Length; i++ )
                                {
                                    // JFIF
                                    hasFoundIdentifierJfif = true;
                                    if ( identifierJfif[i] != jpegData[offset + JPEG_MARKER_LENGTH_INCLUDING_MARKER_SIZE + i] )
                                    {
                                        hasFoundIdentifierJfif = false;
                                        break;
                                    }
                                }

                                if ( hasFoundIdentifierJfif )
                                {
                                    metaDataType = MetaDataType.Jfif;
                                }
                            }
                            else if ( markerCode >= JPEG_MARKER_SOF0 && markerCode <= JPEG_MARKER_SOF15 && markerCode != JPEG_MARKER_DHT && markerCode != JPEG_MARKER_JPG && markerCode != JPEG_MARKER_DAC )
                            {
                                // We do not need to look any further - add the SOF marker to markerlist and quit
                                JpegMarkerList.Add( new JpegMarker( markerCode, metaDataType, markerOffset, markerLength ) );

                                // We can simply determine the image size just by finding out an SOF (Start Of Frame) marker
                                Height = (jpegData[offset + SOF_HEIGHT_OFFSET] << 8) | jpegData[offset + SOF_HEIGHT_OFFSET + 1];
                                Width = (jpegData[offset + SOF_WIDTH_OFFSET] << 8) | jpegData[offset + SOF_WIDTH_OFFSET + 1];

                                mSofMarkerFound = true;
                                // Break skips the Add below, so the SOF marker is added exactly
                                // once, above, as the last list entry.
                                break;
                            }
                            else if ( markerCode == JPEG_MARKER_SOI || markerCode == JPEG_MARKER_EOI )
                            {
                                // SOI and EOI carry no length field, so the bytes read above as a
                                // length are not used for them.
                                markerLength = JPEG_MARKER_LENGTH;
                            }

                            // Minus one because the for loop adds one more, so offset ends exactly
                            // on the first byte after this segment.
                            offset += markerLength - 1;
                            JpegMarkerList.Add( new JpegMarker( markerCode, metaDataType, markerOffset, markerLength ) );
                        }
                    }
                    else if ( jpegData[offset] != BYTE_MASK && jpegData[offset] != 0 )
                    {
                        // We are looking for an "FF", otherwise it is invalid jpeg
                        return false;
                    }
                }
                // Returns false when no SOF appears before the data ends, which makes Load retry
                // with the full stream when only the first 64 KB was read.
                return mSofMarkerFound;
            }
        }

        #endregion INTERNAL CLASSES
    }
}
