using System;

namespace lanmeVo
{
    public class DecodeBase64
    {
        /// <summary>
        /// Decodes str using the 64-character encodeTable given by the caller. Null or empty input
        /// returns null.
        /// </summary>
        public static byte[] ixnotiaDecodeBase64String(string str, char[] encodeTable)
        {
            //Base64 index table for decoding BASE64 into primitive bytes

            //put on null, changes on successful operation
            byte[] ret = null;

            //null or empty string means we just return null'd byte array
            if (string.IsNullOrEmpty(str)) { return ret; }

            //base64 stream that skips all chars know to be non-base64 chars, such as space, \r, \n, and '='
            // and decodes the 4-char codewords into appropriate numbers of characters

            char[] decodeTable = null;
            int i;

            //if it's null, then initialize
            if (decodeTable == null)
            {
                decodeTable = new char[256];
                if (decodeTable == null)
                {
                    return ret; //no-go
                }
                // encodeTable needs at least 64 entries, each with a character code below 256.
                // decodeTable maps each such character back to its 6-bit index.
                for (i = 0; i < 64; i++)
                {
                    decodeTable[(Int16)encodeTable[i]] = (char)i;
                }
            } // end if null

            //convert chars to a byte array
            char[] byteString = str.ToCharArray();

            //fail out if we can't 
            if (byteString == null)
            {
                return ret; //no-go
            }

            //create new byte array that's actually big enough to hold not-padded output
            char[] decodedString = new char[(str.Length + 3) / 4 * 3]; //get length of input string, rounded up to 4, multiplied by three
            if (decodedString == null)
            {
                return ret; //no-go
            }

            int cnt = 0;
            int cnt2 = 0;

            //for ever...
            while (true)
            {
                //Base64 has 64 possible values, Base64 means entries are 6 bits wide 
                //(because 6 bits * 4 entries = 24 bits, or 3 bytes... a codeword is 4 bytes)
                //encoded in Base64 as 4 entries = 3 raw bytes in static approach.


                char[] base64Data = new char[4];
                Int16 base64Count = 0;
                while (base64Count < 4)
                {
                    if (cnt2 == byteString.Length)
                    {
                        break;
                    }
                    // Whitespace and '=' padding are skipped, so groups of four are counted over
                    // real symbols only.
                    if (byteString[cnt2] != ' ' &&
                        byteString[cnt2] != '\t' &&
                        byteString[cnt2] != '\n' &&
                        byteString[cnt2] != '\r' &&
                        byteString[cnt2] != '='
                        )
                    {
                        // Each input character must have a code below 256, or this index throws.
                        base64Data[base64Count] = decodeTable[(short)byteString[cnt2]];
                        if (base64Data[base64Count++] == unchecked((char)(-1)))
                        {
                            decodedString = null;
                            return ret; //no-go
                        }
                    }
                    ++cnt2;
                } // end while base64Count < 4
                if (base64Count == 0)
                {
                    break;
                }
                // A single leftover symbol holds only 6 bits, less than one byte, so the whole
                // input is rejected.
                if (base64Count == 1)
                {
                    decodedString = null;
                    return ret;
                }

                // Two symbols give one byte, three give two, four give three. Example: symbols 16
                // and 22 give (16 << 2) | (22 >> 4) = 65.
                decodedString[cnt++] = (char)((base64Data[0] << 2) | (base64Data[1] >> 4));
                if (base64Count > 2)
                {
                    decodedString[cnt++] = (char)((base64Data[1] << 4) | (base64Data[2] >> 2));
                }
                if (base64Count > 3)
                {
                    decodedString[cnt++] = (char)((base64Data[2] << 6) | base64Data[3]);
                }
            } // end while true


            ret = StringToAscii(decodedString);
            return ret; //return the byte array
        } //end ixnotiaDecodeBase64String

        public static byte[] StringToAscii(char[] s)
        {
            byte[] retval = new byte[s.Length];
            for (int i = 0; i < s.Length; ++i)
            {
                char ch = s[i];
                // The byte cast keeps only the low 8 bits, dropping the high bits the shifts leave
                // in each char.
                retval[i] = (byte)ch;
            }
            return retval;
        }
    }
}
