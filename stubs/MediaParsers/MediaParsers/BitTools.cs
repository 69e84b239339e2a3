// Replacement for the outside MediaParsers library's BitTools: masked byte-pattern search over a buffer,
// and the ICY header block that some stations send at the start of the body.
using System.IO;
using System.Text;

namespace MediaParsers
{
    public static class BitTools
    {
        /// <summary>Index of the first position at or after startIndex where every byte, masked, equals the pattern masked; -1 if none.</summary>
        public static int FindBitPattern(byte[] data, byte[] pattern, byte[] mask, int startIndex)
        {
            if (data == null || pattern == null || mask == null || startIndex < 0) return -1;
            for (int i = startIndex; i + pattern.Length <= data.Length; i++)
            {
                bool match = true;
                for (int k = 0; k < pattern.Length && match; k++)
                    match = (data[i + k] & mask[k]) == (pattern[k] & mask[k]);
                if (match) return i;
            }
            return -1;
        }

        /// <summary>True when the two bytes at index are no frame sync: past the end, or 0xFF 0xFF filler.</summary>
        public static bool IsBadSync(byte[] data, int index)
        {
            if (index < 0 || index + 1 >= data.Length) return true;
            return data[index] == 0xFF && data[index + 1] == 0xFF;
        }

        public static byte[] MaskByteArray(byte[] data, byte[] mask)
        {
            byte[] result = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
                result[i] = (byte)(data[i] & (i < mask.Length ? mask[i] : 0xFF));
            return result;
        }

        /// <summary>The header lines at the stream's start, read up to and including the blank line that ends them (ICY or HTTP form); null when the stream holds none.</summary>
        public static char[] parseOutHeader(Stream stream)
        {
            StringBuilder header = new StringBuilder();
            int b;
            while (!header.ToString().EndsWith("\r\n\r\n") && (b = stream.ReadByte()) >= 0)
                header.Append((char)b);
            return header.Length > 0 ? header.ToString().ToCharArray() : null;
        }
    }
}
