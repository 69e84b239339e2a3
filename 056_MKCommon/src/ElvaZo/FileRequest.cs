/*
 * Pairs a public byte buffer with a private MK_File; no methods.
 */
namespace ElvaZo
{
    public class FileRequest
    {
        public byte[] mBuffer;
        private MK_File mFile;
    }
}
