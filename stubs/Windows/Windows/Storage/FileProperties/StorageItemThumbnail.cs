// Stand-in for the phone's Windows.Storage.FileProperties.StorageItemThumbnail (Windows Runtime): the picture a file shows in a list.
using System.IO;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Storage.FileProperties
{
    public sealed class StorageItemThumbnail : IRandomAccessStreamWithContentType, IStreamBacked
    {
        private readonly StreamRandomAccess _inner;

        internal StorageItemThumbnail(Stream stream, string contentType)
        {
            _inner = new StreamRandomAccess(stream, contentType);
        }

        Stream IStreamBacked.Stream
        {
            get { return _inner.Stream; }
        }

        public string ContentType
        {
            get { return _inner.ContentType; }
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
            get { return false; }
        }

        // An input stream over the same picture bytes, starting at the position.
        public IInputStream GetInputStreamAt(ulong position)
        {
            StreamRandomAccess stream = new StreamRandomAccess(_inner.Stream, _inner.ContentType);
            stream.Seek(position);
            return stream;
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
