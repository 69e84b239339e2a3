// Stand-in for the phone's Windows Runtime streams: an IRandomAccessStreamWithContentType over a .NET Stream.
using System;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.Storage.Streams
{
    internal class StreamRandomAccess : IRandomAccessStreamWithContentType, IStreamBacked
    {
        public StreamRandomAccess(Stream stream, string contentType)
        {
            Stream = stream;
            ContentType = contentType;
        }

        public Stream Stream { get; private set; }

        public string ContentType { get; private set; }

        public ulong Size
        {
            get { return (ulong)Stream.Length; }
            set { Stream.SetLength((long)value); }
        }

        public ulong Position
        {
            get { return (ulong)Stream.Position; }
        }

        public bool CanRead
        {
            get { return Stream.CanRead; }
        }

        public bool CanWrite
        {
            get { return Stream.CanWrite; }
        }

        public void Seek(ulong position)
        {
            Stream.Position = (long)position;
        }

        public IAsyncOperationWithProgress<IBuffer, uint> ReadAsync(IBuffer buffer, uint count, InputStreamOptions options)
        {
            Buffer target = (Buffer)buffer;
            return AsyncInfo.Run<IBuffer, uint>(async (token, progress) =>
            {
                int wanted = (int)Math.Min(count, target.Capacity);
                int read = 0;
                while (read < wanted)
                {
                    int n = await Stream.ReadAsync(target.Data, target.Offset + read, wanted - read, token).ConfigureAwait(false);
                    if (n == 0)
                    {
                        break;
                    }
                    read += n;
                    if ((options & InputStreamOptions.Partial) != 0)
                    {
                        break;
                    }
                }
                target.Length = (uint)read;
                return target;
            });
        }

        public IAsyncOperationWithProgress<uint, uint> WriteAsync(IBuffer buffer)
        {
            Buffer source = (Buffer)buffer;
            return AsyncInfo.Run<uint, uint>(async (token, progress) =>
            {
                await Stream.WriteAsync(source.Data, source.Offset, (int)source.Length, token).ConfigureAwait(false);
                return source.Length;
            });
        }

        public IAsyncOperation<bool> FlushAsync()
        {
            return AsyncInfo.Run<bool>(async token =>
            {
                await Stream.FlushAsync(token).ConfigureAwait(false);
                return true;
            });
        }

        public void Dispose()
        {
            Stream.Dispose();
        }
    }
}
