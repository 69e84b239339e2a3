using System.IO;

namespace Raldavan.Common.Serialization
{
    /// <summary>
    /// A gzip stream over another stream; the platform's gzip codec does the work.
    /// </summary>
    public class GZipStream : System.IO.Compression.GZipStream
    {
        public GZipStream(Stream stream, CompressionMode mode)
            : base(stream, mode == CompressionMode.Compress ? System.IO.Compression.CompressionMode.Compress : System.IO.Compression.CompressionMode.Decompress)
        {
        }
    }
}
