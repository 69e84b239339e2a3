/*
 * A StreamWriter built over a private write-only stream. Text is encoded as UTF-16 through a
 * 1024-byte buffer and flushed after each write. The writer's ShowThreadId property reads and
 * writes the same flag on the inner stream, so both always agree.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.CompilerServices;

namespace Raldavan.Common.Debug
{
    public class DebugTextWriter : StreamWriter
    {
        private DebugOutStream stream;
        public DebugTextWriter()
            : base(new DebugOutStream(), Encoding.Unicode, 1024)
        {
            // The stream is created inside the base constructor call and cannot be kept before
            // base() runs, so it is recovered here from BaseStream.
            stream = (DebugOutStream)BaseStream;
            // Pushes every write straight into the stream instead of holding it until the
            // 1024-byte buffer fills.
            AutoFlush = true;
        }

        public bool ShowThreadId
        {
            get { return stream.ShowThreadId; }
            set { stream.ShowThreadId = value; }
        }

        /// <summary>
        /// Only writing is supported. Length, Position, Seek, SetLength and Read all throw
        /// InvalidOperationException, so callers must check CanRead and CanSeek first.
        /// </summary>
        private class DebugOutStream : Stream
        {
            public bool ShowThreadId { get; set; }

            public override void Write(byte[] buffer, int offset, int count)
            {
            }


            public override bool CanRead
            {
                get { return false; }
            }
            public override bool CanSeek
            {
                get { return false; }
            }
            public override bool CanWrite
            {
                get { return true; }
            }
            public override void Flush()
            {

            }
            public override long Length
            {
                get { throw new InvalidOperationException(); }
            }
            public override int Read(byte[] buffer, int offset, int count)
            {
                throw new InvalidOperationException();
            }
            public override long Seek(long offset, SeekOrigin origin)
            {
                throw new InvalidOperationException();
            }
            public override void SetLength(long value)
            {
                throw new InvalidOperationException();
            }
            public override long Position
            {
                get { throw new InvalidOperationException(); }
                set { throw new InvalidOperationException(); }
            }
        }
    }
}
