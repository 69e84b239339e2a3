using System;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;

namespace Ixnotia.Locker.WP8.Common
{
    public static class StreamExtensions
    {
        /// <summary>
        /// Moves a stream that may not seek forward by count bytes, reading them into buffer.
        /// </summary>
        public static void SeekReadTo(this Stream stream, int count, byte[] buffer)
        {
            int read;
            while (count > 0 && (read = stream.Read(buffer, 0, Math.Min(count, buffer.Length))) > 0)
                count -= read;
        }

        public static async Task<byte> ReadByte(this IRandomAccessStreamWithContentType stream)
        {
            var buffer = new byte[1];
            await stream.ReadAsync(buffer.AsBuffer(), 1, InputStreamOptions.None);
            return buffer[0];
        }

        /// <summary>
        /// Writes length bytes of the file from offset (fewer when only remaining are left) to the
        /// upload's request stream; gives the count written.
        /// </summary>
        public static async Task<uint> ReadUploadChunk(this StorageFile file, ulong offset, uint length, ulong remaining, Stream target, CancellationToken token)
        {
            var count = (int)Math.Min(length, remaining);
            using (var source = await file.OpenStreamForReadAsync())
            {
                source.Seek((long)offset, SeekOrigin.Begin);
                var buffer = new byte[Math.Min(count, 81920)];
                int written = 0, read;
                while (written < count && (read = await source.ReadAsync(buffer, 0, Math.Min(buffer.Length, count - written), token)) > 0)
                {
                    await target.WriteAsync(buffer, 0, read, token);
                    written += read;
                }
                return (uint)written;
            }
        }
    }
}
