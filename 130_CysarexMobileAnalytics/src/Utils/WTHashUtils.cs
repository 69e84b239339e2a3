/*
 * Packs a long into eight big-endian bytes, encodes them as URL-safe Base64, and computes a 64-bit
 * hash over a string or bytes.
 */
using System;
using System.Text;

namespace Cysarex.Mobile.Analytics.Utils
{
    public static class WTHashUtils
    {

        public static byte[] longToBytes(long inVal)
        {
            byte[] bytes = new byte[8];
            ulong tmpVal = unchecked((ulong)inVal);
            // The shift starts at 56 and drops by 8, so the highest byte goes first; 1 gives
            // 0,0,0,0,0,0,0,1.
            int index = 7 * 8;
            int i = 0;
            while (index >= 0)
            {
                bytes[i] = (byte)(tmpVal >> index);
                i++;
                index -= 8;
            }
            return bytes;
        }

        public static String longToBase64URLSafe(long inVal)
        {
            var tmpBase64Str = "";
            byte[] bytes = longToBytes(inVal);
            // Eight bytes give twelve Base64 characters ending in one '=', so after trimming the
            // result is eleven characters.
            tmpBase64Str = Convert.ToBase64String(bytes, 0, bytes.Length);
            // '-', '.', '_' are safe URL characters
            tmpBase64Str = tmpBase64Str.Replace("+", "-").Replace("/", "_").TrimEnd(new char[] { '=' });
            return tmpBase64Str;
        }

        public static Int64 APHash(byte[] bytes)
        {
            // Each byte maps to one char with the same code, 0 to 255, so every byte value reaches
            // the hash unchanged.
            String utf8Str = Encoding.GetEncoding("ISO-8859-1").GetString(bytes, 0, bytes.Length);

            return WTHashUtils.APHash(utf8Str);
        }

        public static Int64 APHash(String str)
        {
            // Starts from the hex value 0xAAAAAAAA, then mixes even-indexed and odd-indexed
            // characters with different shifts.
            Int64 hash = Convert.ToInt64("AAAAAAAA", 16);
            for (int i = 0; i < str.Length; i++)
            {
                if ((i & 1) == 0) // even
                {
                    hash ^= ((hash << 7) ^ str[i] * (hash >> 3));
                }
                else // if odd
                {
                    hash ^= (unchecked(~((hash << 11) + str[i] ^ (hash >> 5))));
                }
            }
            return hash;
        }
    }
}
