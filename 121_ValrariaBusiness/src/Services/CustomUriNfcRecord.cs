/*
 * Wraps an external-type NDEF record whose payload holds a mode byte at offset 0, a 16-byte
 * transaction Guid at offsets 1 to 16, and a UTF-8 URI from offset 17. The mode and Guid setters
 * overwrite bytes in place. The URI setter rebuilds the payload from its first 17 bytes plus the
 * new URI.
 */
using System;
using System.Linq;
using System.Text;
using ApplicationFramework.Ndef;
using System.IO;
namespace Valraria.Business.Services
{
    class CustomUriNfcRecord : NdefRecord
    {
        static readonly Uri DefaultUri = new Uri("urn://");

        public Uri Uri
        {
            get
            {
                if (Payload.Length < (16 + 1))
                {
                    throw new InvalidDataException("Record payload too short.");
                }

                var uriPartLength = Payload.Length - 16 - 1;
                var uriBytes = new byte[uriPartLength];
                Array.Copy(Payload, 16 + 1, uriBytes, 0, uriPartLength);
                var uriString = Encoding.UTF8.GetString(uriBytes, 0, uriPartLength);
                Uri uri;
                // A URI part that is empty or is not a valid absolute URI returns DefaultUri
                // instead of throwing.
                return Uri.TryCreate(uriString, UriKind.Absolute, out uri) ? uri : DefaultUri;
            }
            set
            {
                if (Payload.Length < (16 + 1))
                {
                    throw new InvalidDataException("Record payload too short.");
                }

                var uriBytes = Encoding.UTF8.GetBytes(value.AbsoluteUri);
                var newPayload = new byte[uriBytes.Length + 16 + 1];
                Array.Copy(Payload, 0, newPayload, 0, 16 + 1);
                Array.Copy(uriBytes, 0, newPayload, 16 + 1, uriBytes.Length);
                Payload = newPayload;
            }
        }

        public CustomUriNfcMode Mode
        {
            get
            {
                return (CustomUriNfcMode)Payload[0];
            }
            set
            {
                Payload[0] = (byte)value;
            }
        }

        public Guid TransactionId
        {
            get
            {
                var transactionIdBytes = new byte[16];
                Array.Copy(Payload, 1, transactionIdBytes, 0, 16);
                return new Guid(transactionIdBytes);
            }
            set
            {
                var transactionIdBytes = value.ToByteArray();
                Array.Copy(transactionIdBytes, 0, Payload, 1, 16);
            }
        }

        public CustomUriNfcRecord(string prefix, CustomUriNfcMode mode, Uri uri = null, Guid? transactionId = null)
            : base(TypeNameFormatType.ExternalRtd, PrefixToType(prefix))
        {
            if (string.IsNullOrEmpty(prefix))
            {
                throw new ArgumentOutOfRangeException("prefix");
            }

            // Starting with 18 bytes lets the Uri setter's length check pass. Mode is written
            // first because the Uri setter copies byte 0 over, and TransactionId is written last
            // into the rebuilt array.
            Payload = new byte[16 + 2];
            Mode = mode;
            Uri = uri ?? DefaultUri;
            TransactionId = transactionId ?? Guid.NewGuid();
        }

        public CustomUriNfcRecord(NdefRecord other)
            : base(other)
        {
            Payload = other.Payload;

            // A missing payload, or one shorter than 17 bytes, is replaced by an 18-byte default
            // in Uri mode with Guid.Empty, so the getters can read it without throwing.
            if (Payload == null ||
                Payload.Length < 16 + 1)
            {
                Payload = new byte[16 + 2];
                Mode = CustomUriNfcMode.Uri;
                Uri = DefaultUri;
                TransactionId = Guid.Empty;
            }
        }

        static byte[] PrefixToType(string prefix)
        {
            return Encoding.UTF8.GetBytes(prefix);
        }

        public static bool IsRecordType(string prefix, NdefRecord record)
        {
            // Matches only ExternalRtd records whose type bytes equal the prefix's UTF-8 bytes,
            // compared byte by byte.
            return
                record.Type != null
                &&
                record.TypeNameFormat == TypeNameFormatType.ExternalRtd
                &&
                record.Type.SequenceEqual(PrefixToType(prefix));
        }
    }
}
