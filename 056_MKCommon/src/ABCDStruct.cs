/// <summary>
/// Four unsigned 32-bit words, A to D, kept together as one value type.
/// </summary>
internal struct ABCDStruct
{
	public uint A;
	public uint B;
	public uint C;
	public uint D;
}
