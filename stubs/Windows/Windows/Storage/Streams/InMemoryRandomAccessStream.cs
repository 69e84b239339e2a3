// Stand-in for the phone's Windows.Storage.Streams.InMemoryRandomAccessStream (Windows Runtime): a stream in memory.
using System.IO;
using Windows.Foundation;

namespace Windows.Storage.Streams
{
    public sealed class InMemoryRandomAccessStream : IRandomAccessStream, IStreamBacked
    {
        private readonly StreamRandomAccess _inner = new StreamRandomAccess(new MemoryStream(), null);

        Stream IStreamBacked.Stream
        {
            get { return _inner.Stream; }
        }

        public ulong Size
        {
            get { return _inner.Size; }
            set { _inner.Size = value; }
        }

        public ulong Position
        {
            get { return _inner.Position; }
        }

        public bool CanRead
        {
            get { return true; }
        }

        public bool CanWrite
        {
            get { return true; }
        }

        public void Seek(ulong position)
        {
            _inner.Seek(position);
        }

        public IAsyncOperationWithProgress<IBuffer, uint> ReadAsync(IBuffer buffer, uint count, InputStreamOptions options)
        {
            return _inner.ReadAsync(buffer, count, options);
        }

        public IAsyncOperationWithProgress<uint, uint> WriteAsync(IBuffer buffer)
        {
            return _inner.WriteAsync(buffer);
        }

        public IAsyncOperation<bool> FlushAsync()
        {
            return _inner.FlushAsync();
        }

        public void Dispose()
        {
            _inner.Dispose();
        }
    }
}
