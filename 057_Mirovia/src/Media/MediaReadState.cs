/*
 * Carries a read buffer, its requested length, the owning source and the stream through one
 * asynchronous read.
 */
using System.IO;
using System.Windows.Media;

namespace Media
{
    public class MediaReadState
    {
        public MediaStreamSource ms;
        public int len;
        public byte[] dataRead;
        public Stream networkStream;
    }
}
