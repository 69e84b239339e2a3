namespace ApplicationFramework.Ndef
{
    /// <summary>
    /// One record of an NDEF message: its type name format, its type and its payload.
    /// </summary>
    public class NdefRecord
    {
        public NdefRecord(TypeNameFormatType tnf, byte[] type)
        {
            TypeNameFormat = tnf;
            Type = type;
        }

        /// <summary>
        /// Copies the other record's format and type; the payload array is shared, not copied.
        /// </summary>
        public NdefRecord(NdefRecord other)
        {
            TypeNameFormat = other.TypeNameFormat;
            Type = other.Type;
            Payload = other.Payload;
        }

        public TypeNameFormatType TypeNameFormat { get; set; }

        public byte[] Type { get; set; }

        public byte[] Payload { get; set; }
    }
}
