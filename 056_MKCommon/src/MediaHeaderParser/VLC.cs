using System;

namespace MediaHeaderParser
{
    /// <summary>
    /// Reads the fixed-length (u(n)) and Exp-Golomb (ue(v), se(v)) syntax elements of an H.264
    /// parameter set, most significant bit first, from the bit position of the stream. Reading past
    /// the end sets ei_flag and gives 0. The trace names only label the elements.
    /// </summary>
    public static class VLC
    {
        private static int ReadBits(int aLen, Parset.Bitstream s)
        {
            int value = 0;
            for (int i = 0; i < aLen; i++)
            {
                int pos = s.frame_bitoffset;
                if ((pos >> 3) >= s.bitstream_length)
                {
                    s.ei_flag = 1;
                    return 0;
                }
                value = (value << 1) | ((s.streamBuffer[pos >> 3] >> (7 - (pos & 7))) & 1);
                s.frame_bitoffset++;
            }
            return value;
        }

        public static int u_v(int LenInBits, string tracestring, Parset.Bitstream s)
        {
            return ReadBits(LenInBits, s);
        }

        public static int u_1(string tracestring, Parset.Bitstream s)
        {
            return ReadBits(1, s);
        }

        /// <summary>Exp-Golomb code: n leading zeros, a one, then n bits; the value is 2^n - 1 + those bits.</summary>
        public static int ue_v(string tracestring, Parset.Bitstream s)
        {
            int zeros = 0;
            while (0 == ReadBits(1, s))
            {
                if (0 != s.ei_flag || zeros == 31) return 0;
                zeros++;
            }
            return (int)((1u << zeros) - 1 + (uint)ReadBits(zeros, s));
        }

        /// <summary>Signed Exp-Golomb: codes 1, 2, 3, 4... stand for 1, -1, 2, -2...</summary>
        public static int se_v(string tracestring, Parset.Bitstream s)
        {
            int k = ue_v(tracestring, s);
            return 0 == (k & 1) ? -(k / 2) : (k + 1) / 2;
        }
    }
}
