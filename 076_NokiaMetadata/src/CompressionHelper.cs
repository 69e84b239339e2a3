/*
 * Wraps the one-shot GZipStream buffer helpers from Ionic.Zlib, so callers can gzip a whole byte
 * array, or restore one, in a single call without managing streams.
 */
using Ionic.Zlib;

namespace Nokia.Metadata
{
    public static class CompressionHelper
    {
        /// <summary>
        /// Compresses the given data using Ionic.Zlib GZipStream
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] Compress(byte[] data)
        {
            return GZipStream.CompressBuffer(data);
        }

        /// <summary>
        /// Uncompresses the given data using Ionic.Zlib GZipStream
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] Uncompress(byte[] data)
        {
            // Expects gzip-framed input, such as the output of Compress.
            return GZipStream.UncompressBuffer(data);
        }
    }
}
