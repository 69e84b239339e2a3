/*
 * These byte-array routines use explicit start indexes and lengths and lean on
 * System.Buffer.BlockCopy for copying. Reallocating and cloning always allocate a new array and
 * copy only a prefix into it, leaving the rest zero. Comparison reports only equality, not order.
 */
using System;

namespace ElvaZo
{
    public class Memory
    {
    /// <summary>
    /// Returns a new array of aNewSize. When aPtr is non-null its first aCopySize bytes are copied,
    /// and aCopySize must not exceed either length or BlockCopy throws; a null aPtr gives an
    /// all-zero array.
    /// </summary>
    public static byte[] MK_Mem_Realloc(byte[] aPtr, uint aCopySize, uint aNewSize)
    {
        byte[] lBuf = new byte[aNewSize];

        if (null != aPtr && null != lBuf)
        {
            System.Buffer.BlockCopy((System.Array)aPtr, 0, (System.Array)lBuf, 0, (int)aCopySize);
        }
        return lBuf;
    }
    /*-----------------------------------------------------------------------++/
    / Functions...                                                            */
    public static int MK_Mem_Cmp(byte[] aPtr1, uint aIdx1, byte[] aPtr2, uint aIdx2, uint aN)
    {
        MKType.MK_ASSERT((null != aPtr1 && null != aPtr2) || (0 == aN));
        // The result is 0 when all aN bytes match and -1 at the first mismatch whichever side is
        // larger, so aN = 0 yields 0.
        for (int i = 0; i < (long)aN; i++)
        {
            if (aPtr1[aIdx1 + i] != aPtr2[aIdx2 + i])
            {
                return -1;
            }
        }
        return 0;
    }

    public static void MK_Mem_Copy(byte[] aFrom, uint aFromIdx, byte[] aTo, uint aToIdx, uint aSz)
    {
        MKType.MK_ASSERT((null != aFrom && null != aTo) || (0 == aSz));
        // BlockCopy takes int counts, so each uint argument is cast, and it throws if a range runs
        // past either array.
        System.Buffer.BlockCopy(aFrom, (int)aFromIdx, aTo, (int)aToIdx, (int)aSz);
    }

    /// <summary>
    /// Allocates aSz bytes and copies aN bytes from aIdx into the front; for example, aSz 8 with aN
    /// 3 leaves the last five bytes zero.
    /// </summary>
    public static byte[] MK_Mem_CloneN(byte[] aPtr, uint aIdx, uint aSz, uint aN)
    {
        byte[] lPtr = null;

        MKType.MK_ASSERT((null != aPtr) && !(aSz < aN));
        if (null != (lPtr = new byte[aSz]))
        {
            MK_Mem_Copy(aPtr, aIdx, lPtr, 0, aN);
        }

        return lPtr;
    }
    }
}
