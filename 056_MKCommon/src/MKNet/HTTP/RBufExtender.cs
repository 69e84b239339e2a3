/*
 * Adds string helpers to RBuf that encode and decode text as UTF-8. The write helpers turn the
 * string into bytes and pass them to RBuf.Write or WriteAll and return their results. The read
 * helpers locate a delimiter with RBuf.IndexOf and return the text in front of it, and the
 * ReadPast forms then skip the delimiter. When the delimiter is not found, the helpers return null
 * without reading.
 */
using ElvaZo;
using System.Text;

namespace MKNet.HTTP
{
    internal static class RBufExtender
    {
        public static int Write (
            this RBuf aRBuf,
            string aStr)
        {
            // The byte count can exceed the character count; for example, "é" encodes to two
            // bytes.
            var bytes = _Encode(aStr);
            return aRBuf.Write(bytes, 0, bytes.Length);
        }

        public static int WriteAll (
            this RBuf aRBuf,
            string aStr)
        {
            var bytes = _Encode(aStr);
            return aRBuf.WriteAll(bytes, 0, bytes.Length);
        }

        private static byte[] _Encode (
            string aStr)
        {
            return Encoding.UTF8.GetBytes(aStr.ToCharArray());
        }

        public static string Read (
            this RBuf aBuf,
            int aCnt)
        {
            // The whole aCnt-byte array is decoded after the read.
            var bytes = new byte[aCnt];

            aBuf.Read(bytes, 0, aCnt);

            return _Decode(bytes);
        }

        public static string ReadTo (
            this RBuf aRBuf,
            byte aVal)
        {
            // The delimiter stays in the buffer; for example, "Key:Val" with ':' gives idx 3,
            // returns "Key", and leaves ":Val".
            int idx = aRBuf.IndexOf(aVal);

            if(-1 != idx)
                return aRBuf.Read(idx);
            else
                return null;
        }

        public static string ReadTo (
            this RBuf aRBuf,
            byte[] aBuf)
        {
            return aRBuf.ReadTo(aBuf, 0, aBuf.Length);
        }

        public static string ReadTo (
            this RBuf aRBuf,
            byte[] aBuf,
            int aCnt)
        {
            return aRBuf.ReadTo(aBuf, 0, aCnt);
        }

        public static string ReadTo (
            this RBuf aRBuf,
            byte[] aBuf,
            int aOff,
            int aCnt)
        {
            // aOff and aCnt choose the slice of aBuf used as the multi-byte delimiter; the shorter
            // overloads pass offset 0.
            int idx = aRBuf.IndexOf(aBuf, aOff, aCnt);
            
            if(-1 != idx)
                return aRBuf.Read(idx);
            else
                return null;
        }

        public static string ReadPast (
            this RBuf aRBuf,
            byte aVal)
        {
            string str = aRBuf.ReadTo(aVal);

            // Consumes the one-byte delimiter only when ReadTo found it, so a null result
            // leaves the buffer untouched.
            if(null != str)
                aRBuf.Skip(1);

            return str;
        }

        public static string ReadPast (
            this RBuf aRBuf,
            byte[] aBuf)
        {
            return aRBuf.ReadPast(aBuf, 0, aBuf.Length);
        }

        public static string ReadPast (
            this RBuf aRBuf,
            byte[] aBuf,
            int aCnt)
        {
            return aRBuf.ReadPast(aBuf, 0, aCnt);
        }

        public static string ReadPast (
            this RBuf aRBuf,
            byte[] aBuf,
            int aOff,
            int aCnt)
        {
            string str = aRBuf.ReadTo(aBuf, aOff, aCnt);

            // Skips aCnt bytes, the delimiter's length; for example, a CRLF pattern skips 2.
            if(null != str)
                aRBuf.Skip(aCnt);

            return str;
        }

        private static string _Decode (
            byte[] aBuf)
        {
            return Encoding.UTF8.GetString(aBuf, 0, aBuf.Length);
        }
    }
}
