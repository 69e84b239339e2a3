namespace ApplicationFramework.Ndef
{
    /// <summary>
    /// The type name format of an NDEF record: how its Type is to be read. Each value is the number
    /// the record header carries in its three TNF bits.
    /// </summary>
    public enum TypeNameFormatType : byte
    {
        ExternalRtd = 0x04
    }
}
