/*
 * Converts integers to and from big-endian byte order in byte arrays. The MK_BSwap functions
 * reverse byte order. The MK_LdB loads read with BitConverter in host order and then swap, because
 * FlipEndian is true, so on a little-endian host the bytes 12 34 load as 0x1234. This matches the
 * MK_StB stores, which always write the most significant byte first.
 */
#pragma warning disable 1591

using System;

namespace ElvaZo
{
    public class Endian
    {
        public static byte MK_BSwap_U8(byte aVal) {
            return aVal;
        }

        public static ushort MK_BSwap_U16(ushort aVal) {
            return (ushort)(((aVal >> 8) & 255) | ((aVal << 8) & 65280));
        }

        public static uint MK_BSwap_U32(uint aVal) {
            // Moves each byte to its mirror position, with 65280 masking out the two middle bytes.
            // For example, 0x11223344 becomes 0x44332211.
            return (aVal >> 24) | (aVal << 24) | ((aVal >> 8) & 65280) | ((aVal & 65280) << 8);
        }

        public static ulong MK_BSwap_U64(ulong aVal) {
            // Swaps each 32-bit half and exchanges the two halves.
            return (ulong)MK_BSwap_U32((uint)aVal) << 32 | MK_BSwap_U32((uint)(aVal >> 32));
        }
    
        public static byte MK_LdB_U8 (byte[] data, uint offset) {
            byte val = data[offset];
            return val;
        }

        public static ushort MK_LdB_U16 (byte[] data, uint offset) {
            
            // BitConverter needs the offset plus two bytes to lie inside data, and throws
            // otherwise.
            ushort val = BitConverter.ToUInt16(data, (int)offset);

		    if(FlipEndian)
                val = MK_BSwap_U16(val);

            return val;
        }

        public static uint MK_LdB_U32 (byte[] data, uint offset) {
		    uint val = BitConverter.ToUInt32(data, (int)offset);

		    if(FlipEndian)
                val = MK_BSwap_U32(val);

            return val;
        }

        public static int MK_LdB_S32 (byte[] data, uint offset) {
            // Reinterprets the unsigned bits, so the bytes FF FF FF FF load as -1 under C#'s
            // default unchecked conversion.
            return (int)MK_LdB_U32(data, offset);   
        }    

        public static ulong MK_LdB_U64 (byte[] data, uint offset) {

		    ulong val = BitConverter.ToUInt64(data,(int)offset);

		    if(FlipEndian)
                val = MK_BSwap_U64(val);

		    return val;
        }

        public static long MK_LdB_S64 (byte[] data, uint offset) {
            return (long)MK_LdB_U64(data, offset);
        }

        public static void MK_StB_U8 (byte[] aPtr, uint aIdx, byte aVal) {
            aPtr[aIdx] = aVal;
        }

        public static void MK_StB_U16 (byte[] aPtr, uint aIdx, ushort aVal) {
            aPtr[aIdx] = (byte)((uint)(aVal >> 8) & 255);
            aPtr[1 + aIdx] = (byte)(aVal & 255);
        }

        public static void MK_StB_U32 (byte[] aPtr, uint aIdx, uint aVal) {
            aPtr[aIdx] = (byte)((aVal >> 24) & 255);
            aPtr[1 + aIdx] = (byte)((aVal >> 16) & 255);
            aPtr[2 + aIdx] = (byte)((aVal >> 8) & 255);
            aPtr[3 + aIdx] = (byte)(aVal & 255);
        }

        public static void MK_StB_U64 (byte[] aPtr, uint aIdx, ulong aVal) {
            aPtr[aIdx] = (byte)((aVal >> 56) & 255);
            aPtr[1 + aIdx] = (byte)((aVal >> 48) & 255);
            aPtr[2 + aIdx] = (byte)((aVal >> 40) & 255);
            aPtr[3 + aIdx] = (byte)((aVal >> 32) & 255);
            aPtr[4 + aIdx] = (byte)((aVal >> 24) & 255);
            aPtr[5 + aIdx] = (byte)((aVal >> 16) & 255);
            aPtr[6 + aIdx] = (byte)((aVal >> 8) & 255);
            aPtr[7 + aIdx] = (byte)(aVal & 255);
        }

        /// <summary>
        /// Setting this to false would make loads follow host order while the stores stay
        /// big-endian.
        /// </summary>
        private static bool FlipEndian = true;

    }
}
