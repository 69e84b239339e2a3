/*
 * Serves transfer streams over a single in-memory buffer. Each GetStream call returns a fresh
 * wrapper around the same MemoryStream that allows reading, writing or both according to the mode.
 * Disposing a wrapper only rewinds the buffer, so data written through one wrapper can be read
 * back through the next. Disposing the provider disposes the shared buffer itself.
 */
using System;
using System.IO;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using velneNex.Umbrella.Services.Contract.BackgroundTransfer;

namespace velneNex.Umbrella.Services.BackgroundTransfer
{
    public class MemoryStreamProvider : IStreamProvider, IDisposable
    {
        private readonly MemoryStream _stream;

        public MemoryStreamProvider()
            : this(new MemoryStream())
        {
        }

        public MemoryStreamProvider(MemoryStream stream)
        {
            _stream = stream;
        }

        public MemoryStreamProvider(MemoryStream stream, string contentType)
            : this(stream)
        {
            ContentType = contentType;
        }

        public IAsyncValue<Stream> GetStream(StreamMode mode, IScheduler scheduler)
        {
            // Wrappers share the inner stream and its position, so reads and writes through two
            // open wrappers move the same position.
            return AsyncValue.DeferredStart(() => { return new MemoryStreamWrapper(mode, _stream); }, scheduler);
        }

        public string ContentType { get; set; }

        public void Dispose()
        {
            _stream.Dispose();
        }

        private class MemoryStreamWrapper : Stream
        {
            private readonly MemoryStream _inner;
            private readonly bool _canRead;
            private readonly bool _canWrite;

            public MemoryStreamWrapper(StreamMode mode, MemoryStream inner)
            {
                _inner = inner;
                // Undefined grants both read and write; for example, Read gives CanRead true and
                // CanWrite false.
                _canRead = mode == StreamMode.Read || mode == StreamMode.Undefined;
                _canWrite = mode == StreamMode.Write || mode == StreamMode.Undefined;
            }

            /// <summary>
            /// Nothing to flush, since writes go straight into the inner MemoryStream.
            /// </summary>
            public override void Flush()
            {
            }

            public override long Seek(long offset, SeekOrigin origin)
            {
                return _inner.Seek(offset, origin);
            }

            public override void SetLength(long value)
            {
                _inner.SetLength(value);
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                if (!CanRead)
                {
                    throw new InvalidOperationException("Strean is write only");
                }
                return _inner.Read(buffer, offset, count);
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                if (!CanWrite)
                {
                    throw new InvalidOperationException("Strean is read only");
                }
                _inner.Write(buffer, offset, count);
            }

            public override bool CanRead
            {
                get { return _canRead; }
            }
            public override bool CanSeek
            {
                // Seeking and length changes are allowed in every mode, since they pass straight
                // to the inner stream.
                get { return true; }
            }
            public override bool CanWrite
            {
                get { return _canWrite; }
            }
            public override long Length
            {
                get { return _inner.Length; }
            }
            public override long Position
            {
                get { return _inner.Position; }
                set { _inner.Position = value; }
            }

            protected override void Dispose(bool disposing)
            {
                // Rewinds instead of disposing the shared buffer: after writing 10 bytes and
                // disposing, the next wrapper reads those 10 bytes from position 0.
                _inner.Position = 0;
                base.Dispose(disposing);
            }
        }
    }
}
