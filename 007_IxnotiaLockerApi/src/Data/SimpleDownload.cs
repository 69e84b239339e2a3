/*
 * A Download built from an id, a URL and a chunk writer, with null passed as the last base
 * argument.
 */
using Ixnotia.Locker.Interfaces;

namespace Ixnotia.Locker.Api.Data
{
    public class SimpleDownload : Download
    {
        public SimpleDownload(long id, string downloadUrl, ChunkWriter chunkWriter)
            : base(id, downloadUrl, chunkWriter, null)
        {
        }
    }
}
