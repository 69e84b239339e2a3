using System.IO;

namespace Raldavan.Common
{
    public static class StreamHelper
    {
        /// <summary>
        /// Reads what is left of the stream, then closes it unless leaveOpen is set.
        /// </summary>
        public static byte[] ReadToEnd(this Stream stream, bool leaveOpen = false)
        {
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                if (!leaveOpen)
                    stream.Dispose();
                return buffer.ToArray();
            }
        }
    }
}
