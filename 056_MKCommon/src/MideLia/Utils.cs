/*
 * Helpers that read unsigned and signed 8-, 16-, 32- and 64-bit fields from a byte buffer, mainly
 * to parse box headers, plus 32.32 fixed-point time arithmetic. Each multi-byte load reads in host
 * order through BitConverter and then byte-swaps whenever FlipEndian is set. MK_Time_Init builds a
 * fixed-point time, MK_Time_Scale converts it back to integer units, and MK_Time_ToFP turns it
 * into a double.
 */
using System;

namespace MideLia
{
    public class Utils
    {
        /// <summary>
        /// Nothing shown assigns this, so every multi-byte load is swapped; on a little-endian host
        /// that makes the reads big-endian.
        /// </summary>
        private static bool FlipEndian = true;

        public static UInt16 SwapUInt16(UInt16 n)
        {
            int a = n;

            // Example: 0x1234 becomes 0x3412.
            a = ((a >> 8) & 0x00ff) | ((a & 0x00ff) << 8);
            UInt16 b = (UInt16)(a);
            return b;
        }

        public static UInt32 SwapUInt32(UInt32 n)
        {
            // Example: 0x11223344 becomes 0x44332211.
            UInt32 a = (n >> 24) | (n << 24) | ((n >> 8) & 0xff00) | ((n & 0xff00) << 8);
            return a;
        }

        public static UInt64 SwapUInt64(UInt64 n)
        {
            // Swaps each 32-bit half and exchanges the halves.
            UInt64 a = ((UInt64)(SwapUInt32((UInt32)(n))) << 32) | SwapUInt32((UInt32)(n >> 32));
            return a;
        }

        public static byte MK_LdB_U8(byte[] data, uint offset)
        {
            byte a = data[offset];
            return a;
        }

        public static UInt16 MK_LdB_U16(byte[] data, uint offset)
        {
            // BitConverter throws when fewer than the needed bytes remain after offset.
            UInt16 b = System.BitConverter.ToUInt16(data, (int)offset);

            if (FlipEndian)
            {
                b = SwapUInt16(b);
            }

            return b;
        }

        public static UInt32 MK_LdB_U32(byte[] data, uint offset)
        {
            UInt32 a = System.BitConverter.ToUInt32(data, (int)offset);

            if (FlipEndian)
            {
                a = SwapUInt32(a);
            }

            return a;
        }

        public static Int32 MK_LdB_S32(byte[] data, uint offset)
        {
            UInt32 a = MK_LdB_U32(data, offset);
            // Reinterprets the bits, so 0xFFFFFFFF gives -1.
            return (Int32)a;
        }

        public static UInt64 MK_LdB_U64(byte[] data, uint offset)
        {
            UInt64 a = System.BitConverter.ToUInt64(data, (int)offset);

            if (FlipEndian)
            {
                a = SwapUInt64(a);
            }

            return a;
        }

        public static Int64 MK_LdB_S64(byte[] data, uint offset)
        {
            UInt64 a = MK_LdB_U64(data, offset);

            return (Int64)a;
        }

        public static Int64 MK_Time_Init(Int64 aTime, UInt32 aRes, bool aRnd)
        {
            Int64 time;

            // The integer quotient goes in the upper 32 bits. For aTime=3, aRes=2: 1<<32 plus
            // ((1<<32)+0 or 1)/2, giving 0x180000000, which is 1.5. An aRes of zero throws
            // DivideByZeroException.
            time = (aTime / aRes) << 32;
            time += ((aTime % aRes << 32) + ((aRnd) ? (aRes >> 1) : 0)) / aRes;
            return time;
        }

        public static Int64 MK_Time_Scale(Int64 aTime, Int64 aNum, UInt32 aDen, bool aRnd)
        {
            // Multiplies by aNum and divides by aDen. For 0x180000000 (1.5), aNum=1000, aDen=1:
            // 1000 plus (0x80000000*1000)>>32=500 gives 1500. Rounding adds aDen/2 before the
            // division.
            return ((aTime >> 32) * aNum + (((aTime & 0xFFFFFFFF) * aNum + ((aRnd) ? ((Int64)(aDen)) << 31 : 0)) >> 32)) / aDen;
        }

        public static UInt64 MK_Abs_S64(Int64 n)
        {
            if (n < 0)
            {
                n = -1 * (n);
            }

            return (UInt64)n;
        }

        public static double MK_Time_ToFP(Int64 aTime)
        {
            // Dividing by 2^32 turns 32.32 fixed-point into a double: 0x180000000 gives 1.5.
            return (((double)(aTime)) / (double)(0x100000000));
        }

    }
}
