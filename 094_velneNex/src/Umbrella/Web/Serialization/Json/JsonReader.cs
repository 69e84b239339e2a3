/*
 * Reads characters from a stream through a fixed-size buffer, decoding bytes with a Decoder so
 * that multibyte sequences split across reads are kept whole. Position records where the current
 * buffer started in the stream and the character index within it. Seek restores such a position by
 * rereading that buffer, which needs a seekable stream.
 */
using System;
using System.IO;
using System.Text;

namespace Umbrella.Web.Serialization.Json
{
    public class JsonReader : IDisposable
    {
        readonly Stream _stream;
        readonly Decoder _decoder;
        readonly int _bufferSize;
        readonly byte[] _byteBuffer;
        readonly char[] _charBuffer;

        int _currentPosition;
        int _maxPosition;
        int _lastReadCount;

        public JsonReader(Stream stream, Encoding encoding = null, int bufferSize = 4096)
        {
            _stream = stream;
            _decoder = (encoding ?? Encoding.UTF8).GetDecoder();
            _bufferSize = bufferSize;
            _charBuffer = new char[_bufferSize];
            _byteBuffer = new byte[_bufferSize];
        }

        public char ReadChar()
        {
            // The buffer is refilled only when it is used up; a refill that decodes no characters
            // means end of stream.
            if (_currentPosition >= _maxPosition)
            {
                ReadBuffer();

                if (_currentPosition >= _maxPosition)
                {
                    throw new FormatException("Reached end of stream.");
                }
            }

            return _charBuffer[_currentPosition++];
        }

        private void ReadBuffer()
        {
            // The byte count is kept so Position can work back from the stream offset to the start
            // of this buffer.
            _lastReadCount = _stream.Read(_byteBuffer, 0, _bufferSize);
            _maxPosition = _decoder.GetChars(_byteBuffer, 0, _lastReadCount, _charBuffer, 0);
            _currentPosition = 0;
        }

        /// <summary>
        /// Disposing the reader also disposes the stream it was given.
        /// </summary>
        public void Dispose()
        {
            _stream.Dispose();
        }

        public JsonReaderPosition Position
        {
            // Example: after one 4096-byte read, stream position 4096 minus 4096 gives 0, paired
            // with the char index, say 10.
            get { return new JsonReaderPosition(_stream.Position - _lastReadCount, _currentPosition); }
        }

        public void Seek(JsonReaderPosition position)
        {
            _stream.Seek(position.StreamPosition, SeekOrigin.Begin);
            ReadBuffer();
            // The index is set after ReadBuffer because ReadBuffer resets it to zero.
            _currentPosition = position.CurrentPosition;
        }
    }

    public class JsonReaderPosition
    {
        internal JsonReaderPosition(long streamPosition, int currentPosition)
        {
            StreamPosition = streamPosition;
            CurrentPosition = currentPosition;
        }

        public long StreamPosition { get; private set; }
        public int CurrentPosition { get; private set; }
    }
}
