/*
 * Returns a new zeroed array of aNewSize bytes holding the first aCopySize bytes of aPtr; nothing
 * is copied when aPtr is null.
 */
using System;

namespace MideLia
{
    public class Memory
    {
        public static byte[] MK_Mem_Realloc(byte[] aPtr, uint aCopySize, uint aNewSize)
        {
            byte[] lNew = new byte[aNewSize];

            if ((null != aPtr) && (null != lNew))
            {
                Buffer.BlockCopy(aPtr, 0, lNew, 0, (int)aCopySize);
            }

            return lNew;
        }
    }
}
