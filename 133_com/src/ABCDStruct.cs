/// <summary>
/// Four unsigned 32-bit values, A through D, held together as one value type.
/// </summary>
internal struct ABCDStruct
{
    public uint A;
    public uint B;
    public uint C;
    public uint D;
}
