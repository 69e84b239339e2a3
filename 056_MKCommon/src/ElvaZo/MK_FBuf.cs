/*
 * Holds a byte buffer with a size field; the sized constructor allocates Buf but leaves Sz at
 * zero.
 */
namespace ElvaZo
{
    public class MK_FBuf
    {
        public uint Sz;
        public byte[] Buf;

        public MK_FBuf()
        {
        }
        public MK_FBuf(uint aSz)
        {
            Buf = new byte[aSz];
        }
    
    }
}
