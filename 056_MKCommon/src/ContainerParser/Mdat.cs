/*
 * Holds media-data box payloads: an initial parse copies whatever part of the payload is already
 * present, and later calls append streamed bytes until the size declared in the box header is
 * reached. GetMdatBox returns the first such box of a file container, or null.
 */
using System;

using ElvaZo;

namespace ContainerParser
{
    public class Mdat
    {
        public static uint ParseMdatBox(MdatBox aMdatBox, byte[] aData, uint offset, uint aDataLen)
        {
            // Only take the bytes that are actually present; the rest is appended as it streams in.
            if ((long)offset + aDataLen > aData.Length)
            {
                // The long cast keeps offset + aDataLen from wrapping; with 100 bytes, offset 90
                // and aDataLen 30 only 10 bytes are copied, and an offset at or past the end
                // copies none.
                aDataLen = offset < (uint)aData.Length ? (uint)aData.Length - offset : 0u;
            }

            aMdatBox.mData = new byte[aDataLen];
            aMdatBox.mDataLen = aDataLen;
            System.Buffer.BlockCopy(aData, (int)offset, aMdatBox.mData, 0, (int)aDataLen);
            return aDataLen;
        }

        // Because MDAT data is streamed in while we are up/downloading we need to append to the mdat box.
        public static uint MK_MdatAppendData(MdatBox aMdatBox, ref RBuf aData)
        {
            // Reads at most what is still missing from the payload (declared size minus the 8-byte
            // header minus bytes held) and at most what the buffer has readable.
            uint numBytes = Util.MK_Min_U32(aMdatBox.mBoxHeader.mSize - 8u - aMdatBox.mDataLen, (uint)aData.Readable());
            byte[] tmp;

            // Growth is to the exact new length, so capacity tracks length and leaves no headroom.
            if (aMdatBox.mDataLen + numBytes >= aMdatBox.mDataCapacity)
            {
                aMdatBox.mData = Memory.MK_Mem_Realloc(aMdatBox.mData, aMdatBox.mDataLen, aMdatBox.mDataLen + numBytes);
                aMdatBox.mDataCapacity = aMdatBox.mDataLen + numBytes;
            }

            tmp = new byte[numBytes];
            numBytes = (uint)aData.Read(tmp, 0, (int)numBytes);

            System.Buffer.BlockCopy(tmp, 0, aMdatBox.mData, (int)aMdatBox.mDataLen, (int)numBytes);
            // mDataLen advances by the count actually read, which may be below the amount
            // requested.
            aMdatBox.mDataLen += numBytes;

            return numBytes;
        }

        public static void FreeMdatBox(MdatBox aMdatBox)
        {
        }

        public static MdatBox GetMdatBox(FileContainer aFileContainer)
        {
            MdatBox mdatBox = null;
            
            if (aFileContainer.mMdatBoxes.Count > 0)
            {
                mdatBox = aFileContainer.mMdatBoxes.First.Value;
            }

            return mdatBox;
        }
    }
}
