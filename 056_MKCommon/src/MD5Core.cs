using System;

/// <summary>
/// MD5 message digest (RFC 1321) over a whole array or a slice of it; the running state is an
/// ABCDStruct. Used by the DRM's hash and by the scripted runtime's md5.
/// </summary>
public static class MD5Core
{
    private static readonly int[] Shifts = { 7, 12, 17, 22, 5, 9, 14, 20, 4, 11, 16, 23, 6, 10, 15, 21 };
    private static readonly uint[] Sines = BuildSines();

    private static uint[] BuildSines()
    {
        uint[] t = new uint[64];
        for (int i = 0; i < 64; i++)
        {
            t[i] = (uint)(long)Math.Floor(Math.Abs(Math.Sin(i + 1)) * 4294967296.0);
        }
        return t;
    }

    public static byte[] GetHash(byte[] input)
    {
        if (null == input) throw new ArgumentNullException("input");
        return GetHash(input, 0, input.Length);
    }

    public static byte[] GetHash(byte[] input, int offset, int length)
    {
        if (null == input) throw new ArgumentNullException("input");
        if (offset < 0 || length < 0 || offset + length > input.Length) throw new ArgumentOutOfRangeException("length");

        // The message, a 0x80 byte, zeros up to 56 mod 64, then the bit length (little-endian).
        int padded = ((length + 8) / 64 + 1) * 64;
        byte[] data = new byte[padded];
        Array.Copy(input, offset, data, 0, length);
        data[length] = 0x80;
        ulong bits = (ulong)length * 8;
        for (int i = 0; i < 8; i++) data[padded - 8 + i] = (byte)(bits >> (8 * i));

        ABCDStruct abcd = new ABCDStruct { A = 0x67452301, B = 0xefcdab89, C = 0x98badcfe, D = 0x10325476 };
        uint[] x = new uint[16];
        for (int block = 0; block < padded; block += 64)
        {
            for (int i = 0; i < 16; i++) x[i] = BitConverter.ToUInt32(data, block + 4 * i);
            abcd = Transform(abcd, x);
        }

        byte[] hash = new byte[16];
        uint[] words = { abcd.A, abcd.B, abcd.C, abcd.D };
        for (int i = 0; i < 16; i++) hash[i] = (byte)(words[i / 4] >> (8 * (i % 4)));
        return hash;
    }

    private static ABCDStruct Transform(ABCDStruct abcd, uint[] x)
    {
        uint a = abcd.A, b = abcd.B, c = abcd.C, d = abcd.D;
        for (int i = 0; i < 64; i++)
        {
            uint f;
            int g;
            switch (i / 16)
            {
                case 0: f = (b & c) | (~b & d); g = i; break;
                case 1: f = (d & b) | (~d & c); g = (5 * i + 1) % 16; break;
                case 2: f = b ^ c ^ d; g = (3 * i + 5) % 16; break;
                default: f = c ^ (b | ~d); g = (7 * i) % 16; break;
            }
            uint sum = a + f + Sines[i] + x[g];
            int s = Shifts[(i / 16) * 4 + i % 4];
            a = d;
            d = c;
            c = b;
            b = b + ((sum << s) | (sum >> (32 - s)));
        }
        abcd.A += a;
        abcd.B += b;
        abcd.C += c;
        abcd.D += d;
        return abcd;
    }
}
