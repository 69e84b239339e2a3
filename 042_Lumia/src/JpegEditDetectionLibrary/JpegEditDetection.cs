/*
 * Writes and checks an APPF segment that records how many bytes follow the first SOF and SOS
 * markers, the Exif orientation and an action code. AddEditDetectionCode parses the image,
 * replaces an earlier segment with a new one and rebuilds the file. Detect parses the image again
 * and compares the stored values with the current ones. The counts cover only bytes from the SOF
 * or SOS onward, so adding or changing metadata segments before those markers leaves them
 * unchanged. A change in the length of the data from those markers on makes them differ.
 */
using System;
using System.IO;
using System.Linq;
using Lumia.JpegApplicationDataParserLibrary;

namespace Lumia.JpegEditDetectionLibrary
{
    /// <summary>
    /// Enum of action codes indicating possible edit to the image
    /// </summary>
    public enum ActionCodes
    {
        /// <summary>
        /// Stored as a single byte in the segment. During detection, Reframed and Edited map to
        /// flags, while Created adds none.
        /// </summary>
        Created = 0x00,
        Reframed = 0x01,
        Edited = 0x02
    }

    /// <summary>
    /// Public class for manipulating and detection image edits
    /// </summary>
    public static class JpegEditDetection
    {
        /// <summary>
        /// Enum to return edit detection for Exif orientation change, reframe, edit and if the identifier for edit detection marker segment was not found.
        /// This can be further utilized for copy detection.
        /// </summary>
        [Flags]
        public enum EditDetectionResult
        {            
            /// <summary>
            /// Flags combine: a mismatched code together with a changed orientation gives 0x06. A
            /// result of 0 means the segment was found and everything matches a marker written as
            /// Created.
            /// </summary>
            EditDetectionMarkerNotFound = 0x01,
            VerificationCodeDoesNotMatch = 0x02,
            ExifOrientationChanged = 0x04,
            Reframed = 0x08,
            Edited = 0x10
        }

        /// <summary>
	    /// Detect med JPEG edits from byte array
	    /// </summary>
        /// <param name="jpegByteArray">JPEG byte array</param>
	    /// <returns>EditDetectionResult enum indicating if the byte array has had any edits</returns>
        public static EditDetectionResult Detect(byte[] jpegByteArray)
        {
            // A failed parse leaves no elements, so the lookup returns null and the result is
            // EditDetectionMarkerNotFound.
            return GenerateEditDetectionResult(new JpegApplicationDataParser(jpegByteArray));
        }

        /// <summary>
        /// Detect med JPEG edits from stream
        /// </summary>
        /// <param name="jpegStream">JPEG stream</param>
        /// <returns>EditDetectionResult enum indicating if the byte array has had any edits</returns>
        public static EditDetectionResult Detect(Stream jpegStream)
        {
            // The stream constructor reads only the headers before the SOS, which is all that the
            // lookups and counts need.
            return GenerateEditDetectionResult(new JpegApplicationDataParser(jpegStream));
        }

        /// <summary>
	    /// Adds edit detection marker code to the JPEG
	    /// </summary>
        /// <param name="input">Input image</param>
        /// <param name="actionCode">Optional parameter for action code taken 0x00 = created, 0x01 = reframed, 0x02 = edited. Defaults to Created.</param>
	    /// <returns>JPEG image with edit detection code added to the image</returns>
        public static byte[] AddEditDetectionCode(byte[] input, ActionCodes actionCode = ActionCodes.Created)
        {
            if (input == null)
            {
                return null;
            }

            byte[] ret = null;

            var jpegAppDataParser = new JpegApplicationDataParser(input);
            
            // On success, the first existing edit detection segment is removed and the new one is
            // inserted after the last APPn, so repeated calls through this method leave one
            // segment. Inserting before the SOF and SOS does not change the counts just taken.
            if (jpegAppDataParser.Success)
            {
                // Both counts are stored. Detection checks version 2 markers against the SOS count
                // and version 1 markers against the SOF count.
                uint verificationCodeV1 = (uint)jpegAppDataParser.ByteCountExcludingDataBeforeSOF;
                uint verificationCodeV2 = (uint)jpegAppDataParser.ByteCountExcludingDataBeforeFirstSOS;

                // Try resolve the possible Exif orientation, implemented as custom class
                // since the Exif metadata could have been stripped
                
                ushort exifOrientation = 0; // 0 if Exif orientation was not found

                byte[] exifData = jpegAppDataParser.GetApplicationMarkerSegment(JpegApplicationDataParser.KnownApplicationMarkers.EXIF);
                
                if (exifData != null)
                {
                    // The orientation is zero when Exif is missing or has no orientation, and
                    // detection compares against this same value.
                    exifOrientation = ExifOrientationParser.GetExifOrientation(exifData);
                }

                // Construct our marker segment
                JpegEditDetectionAppMarker jpegEditDetectionAppMarker = new JpegEditDetectionAppMarker(verificationCodeV1, verificationCodeV2, exifOrientation, actionCode);
                
                // Remove any old instances of our edit detection marker segment

                jpegAppDataParser.DeleteApplicationMarkerSegment(JpegApplicationDataParser.ApplicationMarkers.APPF, JpegEditDetectionAppMarker.MarkerSegmentIdentifier);

                // Add our new edit detection marker segment
                jpegAppDataParser.InsertApplicationMarkerSegment(JpegApplicationDataParser.ApplicationMarkers.APPF, jpegEditDetectionAppMarker.ConvertToBinary());

                // Construct the image with all markers and marker segments and return them
                ret = jpegAppDataParser.ReconstructJpeg();
            }
            else
            {
                // Return the original in case the input is not JPEG
                ret = input;
            }

            // Input that does not parse as JPEG comes back as the same array, unchanged.
            return ret;
        }

        /// <summary>
        /// Starts from EditDetectionMarkerNotFound and switches to a set of mismatch and action
        /// flags only once the segment has been found and decoded.
        /// </summary>
        private static EditDetectionResult GenerateEditDetectionResult(JpegApplicationDataParser jpegAppDataParser)
        {
            byte[] retrievedData = jpegAppDataParser.GetApplicationMarkerSegment(JpegApplicationDataParser.ApplicationMarkers.APPF, JpegEditDetectionAppMarker.MarkerSegmentIdentifier);
            EditDetectionResult ret = EditDetectionResult.EditDetectionMarkerNotFound;

            if (retrievedData != null)
            {
                try
                {
                    byte[] exifData = jpegAppDataParser.GetApplicationMarkerSegment(JpegApplicationDataParser.KnownApplicationMarkers.EXIF);
                    
                    // Null Exif data gives 0, so an image without Exif matches a marker that
                    // stored orientation 0.
                    ushort exifOrientation = ExifOrientationParser.GetExifOrientation(exifData);

                    // Throws ArgumentException when the payload is shorter than the identifier
                    // plus 12 bytes, and the catch below turns that into
                    // EditDetectionMarkerNotFound.
                    JpegEditDetectionAppMarker jcdAppMarker = new JpegEditDetectionAppMarker(retrievedData);

                    // From here on, flags are added to an empty result.
                    ret = 0;

                    // Markers written by AddEditDetectionCode are always version 2, so they take
                    // this branch.
                    if (jcdAppMarker.Version >= 0x02)
                    {
                        // Verification code v2 is read from the file
                        if(jcdAppMarker.VerificationCodeV2 != (uint)jpegAppDataParser.ByteCountExcludingDataBeforeFirstSOS)
                        {
                            ret |= EditDetectionResult.VerificationCodeDoesNotMatch;
                        }
                    }
                    else
                    {
                        // Verification code v1 is read from the file
                        if (jcdAppMarker.VerificationCodeV1 != (uint)jpegAppDataParser.ByteCountExcludingDataBeforeSOF)
                        {
                            ret |= EditDetectionResult.VerificationCodeDoesNotMatch;
                        }
                    }            

                    if (jcdAppMarker.ExifOrientation != exifOrientation)
                    {
                        ret |= EditDetectionResult.ExifOrientationChanged;
                    }

                    // Created adds no flag, and neither does any action byte outside the defined
                    // codes.
                    if (jcdAppMarker.ActionCode != 0)
                    {
                        if (jcdAppMarker.ActionCode == ActionCodes.Reframed)
                        {
                            ret |= EditDetectionResult.Reframed;
                        }
                        if (jcdAppMarker.ActionCode == ActionCodes.Edited)
                        {
                            ret |= EditDetectionResult.Edited;
                        }
                    }
                }
                catch
                {
                    ret = EditDetectionResult.EditDetectionMarkerNotFound;
                }
            }
            return ret;
        }       
    }
}
