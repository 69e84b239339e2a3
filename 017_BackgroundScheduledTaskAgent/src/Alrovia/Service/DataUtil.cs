/*
 * Packs signed 64-bit integers into a little-endian form of 1 to 7 or 9 bytes, where a run of low
 * 1 bits ended by a 0 in the first byte gives the length. It also offers fixed four-byte ints, a
 * byte copy, stream reading, and string helpers for locales and dotted versions. writeValue picks
 * the shortest form whose range holds the value, and getValueLength must give the same count.
 * readValue decodes a value and advances the caller's index, while readOffset only advances it;
 * both choose the length from the first byte alone.
 */
using System;
using System.IO;

namespace Alrovia.Service
{
    public class DataUtil
    {
        /**
	    * if the value is between [-64, 63], use one byte to store.
	    * if the value is between [-8192, 8191], use two bytes to store.
	    * if the value is between [-17179869184, 17179869183], use three, four or five bytes to store
	    * if the value is between [-2199023255552, 2199023255551], use six bytes to store
	    * if the value is between [-281474976710656, 281474976710655], use seven bytes to store
	    * else we use nine bytes to store
	    */ 
	    private static readonly byte FIRST_BIT = Convert.ToByte(0x80);

	    /// <summary>
	    /// The names count bits from the most significant end, so SECOND_BIT is 0x40 and EIGHTH_BIT
	    /// is 0x1, the lowest bit and the first length flag tested.
	    /// </summary>
	    private static readonly byte SECOND_BIT = Convert.ToByte(0x40);

	    private static readonly byte THIRD_BIT = Convert.ToByte(0X20);

	    private static readonly byte FORTH_BIT = Convert.ToByte(0X10);

	    private static readonly byte FIFTH_BIT = Convert.ToByte(0X8);

	    private static readonly byte SIXTH_BIT = Convert.ToByte(0X4);

	    private static readonly byte SEVENTH_BIT = Convert.ToByte(0X2);

	    private static readonly byte EIGHTH_BIT = Convert.ToByte(0X1);
        
	    /**
	     * read the value from the buffer, and will update the startIdx 
	     */
	    public static long readValue(byte[] buff, ref int startIdx) {
            // The first zero bit, searched upward from bit 0, sets the length. Bit 0 means one
            // byte, bit 1 two bytes, and bits 2 to 4 three to five bytes. With the low five bits
            // set, bits 5 and 6 mean six or seven bytes, and no zero at all means a tag byte plus
            // eight raw bytes. Each form is read sign-extended and shifted right by its tag width.
            long value;
		    byte firstByte = buff[startIdx];
		    if ((firstByte & EIGHTH_BIT) == 0x0) {
			    // The cast to sbyte keeps the sign through the arithmetic shift: 0xFE becomes -2,
			    // then -1.
			    value = (sbyte)firstByte >> 1;
			    startIdx++;
		    } else if ((firstByte & SEVENTH_BIT) == 0x0) {
			    // Example: 0x91 0x01 reads as 0x191 = 401, and 401 >> 2 = 100.
			    value = read(buff, startIdx, 2) >> 2;
			    startIdx += 2;
		    } else if ((firstByte & 0x1F) != 0x1F) {
			    if ((firstByte & SIXTH_BIT) == 0x0) {
				    value = read(buff, startIdx, 3) >> 3;
				    startIdx += 3;
			    } else if ((firstByte & FIFTH_BIT ) == 0x0) {
				    value = read(buff, startIdx, 4) >> 4;
				    startIdx += 4;
			    } else {
				    value = read(buff, startIdx, 5) >> 5;
				    startIdx += 5;
			    }
		    } else if ((firstByte & THIRD_BIT) == 0x0) {
			    value = read(buff, startIdx, 6) >> 6;
			    startIdx += 6;
		    } else if ((firstByte & SECOND_BIT) == 0x0) {
			    value = read(buff, startIdx, 7) >> 7;
			    startIdx += 7;
		    } else {
			    // The nine-byte form stores the value unshifted after the tag byte, so no right
			    // shift follows.
			    value = read(buff, startIdx + 1, 8);
			    startIdx += 9;
		    }
		    return value;
	    }
	    
	    /// <summary>
	    /// Little-endian; the byte moved into bits 24 to 31 carries the sign, so 0x01 0x00 0x00
	    /// 0x80 gives -2147483647. Inverse of writeInt.
	    /// </summary>
	    public static int readInt(byte[] buff, int offset) {
		    int byteMask = 0xFF;
		    return (byteMask & buff[offset]) + 
			    ((byteMask & buff[offset + 1]) << 8) +
			    ((byteMask & buff[offset + 2]) << 16) + 
			    (buff[offset + 3] << 24);
	    }
	    
	    /// <summary>
	    /// Bytes before the last are taken unsigned, and the last goes through sbyte, so its sign
	    /// fills the long's upper bits. The result is a two's-complement number of count*8 bits.
	    /// </summary>
	    private static long read(byte[] buff, int offset, int count) {
		    long byteMask = 0xFF;
		    long value = 0;
		    for ( int i = 0; i < count - 1; i++) {
			    value += (byteMask & buff[offset + i]) << (i*8);
		    }
		    value += ((long)(sbyte)buff[offset + count - 1]) << ((count - 1)*8);
		    return value;
	    }
	    
	    /**
	     * @return count of bytes written
	     */
	    public static int writeValue(byte[] buff, long value, int offset) {
		    if (value >= -64 && value <= 63) {
			    buff[offset] = (byte)(value << 1);
			    return 1;
		    } else if (value >= -8192 && value <= 8191) {
			    write(buff, offset, 2, (value << 2 | 0x1));
			    return 2;
		    } else if (value >= -17179869184L && value <= 17179869183L) {
			    // Each range is the signed span of bytes*8 minus tag bits. Three bytes keep 24 - 3
			    // = 21 bits, so -1048576 to 1048575.
			    if (value >= -1048576 && value <= 1048575) {
				    write(buff, offset, 3, (value << 3 | 0x3));
				    return 3;
			    } else if (value >= -134217728 && value <= 134217727) {
				    write(buff, offset, 4, (value << 4 | 0x7));
				    return 4;
			    } else {
				    write(buff, offset, 5, (value << 5 | 0xF));
				    return 5;
			    }
		    } else if (value >= -2199023255552L && value <= 2199023255551L) {
			    write(buff, offset, 6, (value << 6 | 0x1F));
			    return 6;
		    } else if (value >= -281474976710656L && value <= 281474976710655L) {
			    write(buff, offset, 7, (value << 7 | 0x3F));
			    return 7;
		    } else {
			    buff[offset] = System.Convert.ToByte(0xFF);
			    write(buff, offset + 1, 8, value);
			    return 9;	
		    }
	    }
	    
	    /// <summary>
	    /// Keeps only the low count bytes, least significant first, which is why writeValue checks
	    /// the range before calling.
	    /// </summary>
	    private static void write(byte[] buff, int offset, int count, long value) {
		    for (int i = 0; i < count; i++) {
			    buff[offset + i] = (byte) (value & 0xFF);
			    value >>= 8;
		    }
	    }
	    
	    public static void writeInt(byte[] buff, int num, int offset) {
		    buff[offset] = (byte) (num & 0xFF);
		    num >>= 8;
		    buff[offset + 1] = (byte) (num & 0xFF);
		    num >>= 8;
		    buff[offset + 2] = (byte) (num & 0xFF);
		    num >>= 8;
		    buff[offset + 3] = (byte) (num & 0xFF);
	    }
	    
	    /// <summary>
	    /// Gives the byte count writeValue would use, without writing: 100 gives 2 and
	    /// long.MinValue gives 9.
	    /// </summary>
	    public static int getValueLength(long value) {
		    if (value >= -64 && value <= 63) {
			    return 1;
		    } else if (value >= -8192 && value <= 8191) {
			    return 2;
		    } else if (value >= -17179869184L && value <= 17179869183L) {
			    if (value >= -1048576 && value <= 1048575) {
				    return 3;
			    } else if (value >= -134217728 && value <= 134217727) {
				    return 4;
			    } else {
				    return 5;
			    }
		    } else if (value >= -2199023255552L && value <= 2199023255551L) {
			    return 6;
		    } else if (value >= -281474976710656L && value <= 281474976710655L) {
			    return 7;
		    } else {
			    return 9;
		    }
	    }	
	    
	    /**
	     * doesn't change the value
	     */
	    public static void readOffset(byte[] buff, ref int offset) {
		    // Uses the same first-byte tests as readValue to skip one encoded value, so the two
		    // must change together.
		    byte firstByte = buff[offset];
            
		    if ((firstByte & EIGHTH_BIT) == 0x0) {
			    offset++;
		    } else if ((firstByte & SEVENTH_BIT) == 0x0) {
			    offset += 2;
		    } else if ((firstByte & 0x1F) != 0x1F) {
			    if ((firstByte & SIXTH_BIT) == 0x0) {
				    offset += 3;
			    } else if ((firstByte & FIFTH_BIT) == 0x0) {
				    offset += 4;
			    } else {
				    offset += 5;
			    } 
		    } else if ((firstByte & THIRD_BIT) == 0x0) {
			    offset += 6;
		    } else if ((firstByte & SECOND_BIT) == 0x0) {
			    offset += 7;
		    } else {
			    offset += 9;
		    }
	    }

        /// <summary>
        /// Copies forward one byte at a time; a count of zero or less copies nothing.
        /// </summary>
        public static void ByteCopy(byte[] src, int srcOffset, byte[] dst, int dstOffset, int count)
        {
            for (int i = srcOffset, limit = (srcOffset + count); i < limit; i++)
            {
                dst[dstOffset++] = src[i];
            }
        }

        #region Security
        /// <summary>
        /// A null stream gives null. Otherwise the stream is rewound and read with one Read call
        /// into an array sized to Length, so it must support Length and seeking.
        /// </summary>
        public static byte[] ExtractContentFromStream(Stream stream)
        {

            byte[] buffer = null;

            if (stream != null)
            {
                long stream_size = stream.Length;
                stream.Position = 0;

                buffer = new byte[stream_size];
                stream.Read(buffer, 0, (int)stream_size);
            }
            return buffer;
        }

        /// <summary>
        /// True as soon as one character fails Char.IsDigit; an empty string gives false and null
        /// throws.
        /// </summary>
        public static bool IsEncrypted(string str)
        {
            for (int i = 0; i < str.Length; i++)
            {
                if (!Char.IsDigit(str, i)) return true;
            }

            return false;
        }
        #endregion

        /// <summary>
        /// "en_US|en" gives "en"; with no '|', or with nothing after it as in "en|", the input
        /// comes back unchanged.
        /// </summary>
        public static string GetLanguageDir(string locale)
        {
            string langDir = locale;
            int pos = langDir.IndexOf("|");
            if (pos != -1 && pos < langDir.Length - 1)
            {
                langDir = langDir.Substring(pos + 1);
            }
            return langDir;
        }

 
        /// <summary>
        /// Compares dot-separated parts from the left and returns 1, -1 or 0. A missing or
        /// unparsable part counts as 0, so "1.2" equals "1.2.0" and "1.10" beats "1.9".
        /// </summary>
        public static int CompareVersion(string version1, string version2)
        {            
            string leftVersion = version1;
            string rightVersion = version2;

            while (leftVersion.Length != 0 || rightVersion.Length != 0)
            {
                int leftVersionInt = 0;
                int rightVersionInt = 0;
                int lenLeft = leftVersion.IndexOf(".");
                int lenRight = rightVersion.IndexOf(".");
                if (lenLeft == -1 && lenRight == -1)
                {
                    int.TryParse(leftVersion.Substring(0), out leftVersionInt);
                    int.TryParse(rightVersion.Substring(0), out rightVersionInt);
                }
                else if (lenLeft != -1 && lenRight != -1)
                {
                    int.TryParse(leftVersion.Substring(0, lenLeft), out leftVersionInt);
                    int.TryParse(rightVersion.Substring(0, lenRight), out rightVersionInt);
                }
                else if (lenLeft == -1)
                {
                    int.TryParse(leftVersion.Substring(0), out leftVersionInt);
                    int.TryParse(rightVersion.Substring(0, lenRight), out rightVersionInt);
                }
                else
                {
                    int.TryParse(leftVersion.Substring(0, lenLeft), out leftVersionInt);
                    int.TryParse(rightVersion.Substring(0), out rightVersionInt);
                }

                if (leftVersionInt > rightVersionInt)
                {
                    return 1;
                }
                else if (leftVersionInt < rightVersionInt)
                {
                    return -1;
                }

                // Drops the compared part and its dot; a side with no dot left becomes empty, and
                // the loop ends once both are empty.
                if (lenLeft == -1)
                    leftVersion = string.Empty;
                else
                    leftVersion = leftVersion.Remove(0, lenLeft + 1);

                if (lenRight == -1)
                    rightVersion = string.Empty;
                else
                    rightVersion = rightVersion.Remove(0, lenRight + 1);
            }
            return 0;        
        }
    }
}
