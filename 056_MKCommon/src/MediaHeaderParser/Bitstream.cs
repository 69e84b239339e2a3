using System;

namespace MediaHeaderParser
{
    /// <summary>
    /// Bit-level writer and reader over a byte buffer, most significant bit first, as the AAC
    /// StreamMuxConfig is built. Each call answers the number of bits actually written or read.
    /// </summary>
    public static class Bitstream
    {
        public class BitWriter
        {
            public byte[] mBuf;
            public uint mSize;
            public uint mBitPos;
        }

        public class BitReader
        {
            public byte[] mBuf;
            public uint mSize;
            public uint mBitPos;
        }

        public static void BitWriterInit(BitWriter aWriter, byte[] aBuf, uint aSize)
        {
            aWriter.mBuf = aBuf;
            aWriter.mSize = aSize;
            aWriter.mBitPos = 0;
            Array.Clear(aBuf, 0, (int)aSize);
        }

        /// <summary>Writes the low aBits bits of aValue.</summary>
        public static uint BitWriterWrite(BitWriter aWriter, uint aValue, byte aBits)
        {
            uint written = 0;
            for (int i = aBits - 1; i >= 0 && (aWriter.mBitPos >> 3) < aWriter.mSize; i--)
            {
                if (0 != ((aValue >> i) & 1))
                {
                    aWriter.mBuf[aWriter.mBitPos >> 3] |= (byte)(0x80 >> (int)(aWriter.mBitPos & 7));
                }
                aWriter.mBitPos++;
                written++;
            }
            return written;
        }

        /// <summary>Pads the last byte with zero bits (the buffer is zeroed at init).</summary>
        public static void BitWriterFinalize(BitWriter aWriter)
        {
            aWriter.mBitPos = (aWriter.mBitPos + 7) & ~7u;
        }

        /// <summary>Bytes written so far, a started byte counted whole.</summary>
        public static uint BitWriterTell(BitWriter aWriter)
        {
            return (aWriter.mBitPos + 7) >> 3;
        }

        public static void BitReaderInit(BitReader aReader, byte[] aBuf, uint aSize)
        {
            aReader.mBuf = aBuf;
            aReader.mSize = aSize;
            aReader.mBitPos = 0;
        }

        public static uint BitReaderRead(BitReader aReader, byte aBits, ref uint aValue)
        {
            uint read = 0;
            aValue = 0;
            for (; read < aBits && (aReader.mBitPos >> 3) < aReader.mSize; read++)
            {
                aValue = (aValue << 1) | (uint)((aReader.mBuf[aReader.mBitPos >> 3] >> (7 - (int)(aReader.mBitPos & 7))) & 1);
                aReader.mBitPos++;
            }
            return read;
        }
    }
}
