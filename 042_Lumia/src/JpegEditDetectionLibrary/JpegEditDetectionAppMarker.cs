/*
 * Holds the fields of the edit detection segment and converts them to and from its payload. The
 * payload is the identifier, then the big-endian version, verification code v1, a one-byte action
 * code, a two-byte orientation, one padding byte and verification code v2. The field constructor
 * always produces version 2 for writing. The byte constructor reads payloads returned by
 * GetApplicationMarkerSegment, where the identifier has already been matched, and reads v2 only
 * when the version and length allow.
 */
using System;
using System.Text;
using Lumia.JpegApplicationDataParserLibrary;

namespace Lumia.JpegEditDetectionLibrary
{
    class JpegEditDetectionAppMarker
    {

        /// <summary>
        /// This works even though it is declared before the constant it uses, because a const is
        /// substituted at compile time. The UTF-8 identifier is 14 bytes, including its trailing
        /// zero.
        /// </summary>
        public static readonly byte[] MarkerSegmentIdentifier = Encoding.UTF8.GetBytes(MARKER_SEGMENT_IDENTIFIER_STRING);
        private const string MARKER_SEGMENT_IDENTIFIER_STRING = "EditDetection\0";

        /// <summary>
        /// Parameterized constructor that takes a marker segment identified
        /// as byte array and constructs the JpegEditDetectionAppMarkerSegment using its field entries
        /// </summary>
        /// <param name="data">Application marker segment as a byte array</param>
        public JpegEditDetectionAppMarker(byte[] data)
        {
            // Needs 12 bytes after the identifier, 26 in all, for the version, v1, action,
            // orientation and padding. The identifier bytes themselves are not checked here.
            if (data != null && data.Length >= MarkerSegmentIdentifier.Length + 12)
            {
                int offset = MarkerSegmentIdentifier.Length;
                // Read big-endian, so bytes 00 00 00 02 give version 2.
                Version = (uint)(data[offset++] << 24 | data[offset++] << 16 | data[offset++] << 8 | data[offset++]);
                VerificationCodeV1 = (uint)(data[offset++] << 24 | data[offset++] << 16 | data[offset++] << 8 | data[offset++]);
                VerificationCodeV2 = 0;
                // Any byte is accepted as the action code; values outside ActionCodes add no flag
                // during detection.
                ActionCode = (ActionCodes)data[offset++];
                ExifOrientation = (ushort)(data[offset++] << 8 | data[offset++]);
                // The padding byte carries nothing and is skipped.
                offset++; // jump past the padding byte

                // Version 1 payloads are 26 bytes and leave v2 at 0. Reading v2 needs all 30
                // bytes.
                if (Version >= 2 && data.Length >= MarkerSegmentIdentifier.Length + 16)
                {
                    VerificationCodeV2 = (uint)((data[offset++] << 24 | data[offset++] << 16) | data[offset++] << 8 | data[offset]);
                }
            }
            else
            {
                // Invalid input data, throw exception
                throw new ArgumentException();
            }
        }


        /// <summary>
        /// Parameterized constructor to create JpegEditDetectionAppMarkerSegment
        /// using each individual field as its input
        /// </summary>
        /// <param name="verificationCodeV1">Verification code of version 1</param>
        /// <param name="verificationCodeV2">Verification code of version 2</param>
        /// <param name="exifOrientation">Exif orientation</param>
        /// <param name="actionCode">Action code</param>
        public JpegEditDetectionAppMarker(uint verificationCodeV1, uint verificationCodeV2, ushort exifOrientation, ActionCodes actionCode)
        {
            // Always version 2, so detection compares verification code v2.
            Version = 2; // Create marker segment with version 2
            VerificationCodeV1 = verificationCodeV1;
            VerificationCodeV2 = verificationCodeV2;
            ExifOrientation = exifOrientation;
            ActionCode = actionCode;
        }

        /// <summary>
        /// Method to convert the object into a byte array
        /// </summary>
        /// <returns>Returns the serialized object as byte array</returns>
        public byte[] ConvertToBinary()
        {
            // The identifier plus 16 bytes, 30 in all, matching what the byte constructor reads
            // for version 2.
            byte[] splittedMarkerSegment = new byte[MarkerSegmentIdentifier.Length + 16];

            Buffer.BlockCopy(MarkerSegmentIdentifier, 0, splittedMarkerSegment, 0, MarkerSegmentIdentifier.Length);

            int offset = MarkerSegmentIdentifier.Length;

            splittedMarkerSegment[offset++] = (byte)((Version >> 24) & 0XFF);
            splittedMarkerSegment[offset++] = (byte)((Version >> 16) & 0XFF);
            splittedMarkerSegment[offset++] = (byte)((Version >> 8) & 0XFF);
            splittedMarkerSegment[offset++] = (byte)((Version >> 0) & 0XFF);
            splittedMarkerSegment[offset++] = (byte)((VerificationCodeV1 >> 24) & 0XFF);
            splittedMarkerSegment[offset++] = (byte)((VerificationCodeV1 >> 16) & 0XFF);
            splittedMarkerSegment[offset++] = (byte)((VerificationCodeV1 >> 8) & 0XFF);
            splittedMarkerSegment[offset++] = (byte)((VerificationCodeV1 >> 0) & 0XFF);
            splittedMarkerSegment[offset++] = (byte)ActionCode;
            splittedMarkerSegment[offset++] = (byte)((ExifOrientation >> 8) & 0xff);
            splittedMarkerSegment[offset++] = (byte)((ExifOrientation >> 0) & 0xff);
            // The padding byte keeps v2 at offsets 26 to 29, where the byte constructor expects
            // it.
            splittedMarkerSegment[offset++] = 0; // Padding
            splittedMarkerSegment[offset++] = (byte)((VerificationCodeV2 >> 24) & 0XFF);
            splittedMarkerSegment[offset++] = (byte)((VerificationCodeV2 >> 16) & 0XFF);
            splittedMarkerSegment[offset++] = (byte)((VerificationCodeV2 >> 8) & 0XFF);
            splittedMarkerSegment[offset] = (byte)((VerificationCodeV2 >> 0) & 0XFF);

            return splittedMarkerSegment;
        }


        /// <summary>
        /// Property representing version as u32
        /// </summary>
        public uint Version { get; private set; }

        /// <summary>
        /// Property representing verification code v1 as u32
        /// </summary>
        public uint VerificationCodeV1 { get; private set; }

        /// <summary>
        /// Property representing verification code v2 as u32
        /// </summary>
        public uint VerificationCodeV2 { get; private set; }

        /// <summary>
        /// Property representing ActionCode as enum
        /// </summary>
        public ActionCodes ActionCode { get; private set; }

        /// <summary>
        /// Property representing Exif orientation as u16
        /// </summary>
        public ushort ExifOrientation { get; private set; }
    }
}
