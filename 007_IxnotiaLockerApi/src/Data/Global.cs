/*
 * Declares delegate signatures for chunked transfers: a reader taking an offset, length, stream
 * and cancellation token, writers taking a buffer at an explicit offset or appended, and a
 * completion callback.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Ixnotia.Locker.Models;

namespace Ixnotia.Locker.Api.Data
{
	public delegate Task<uint> ChunkReader(ulong start, uint len, Stream stream, CancellationToken token);

	public delegate Task ChunkWriter(byte[] bytes, ulong start, uint len);

	public delegate Task ChunkWriterAppending(byte[] bytes, uint len);

	public delegate Task ChunkedTransferCompletedDelegate();
}
