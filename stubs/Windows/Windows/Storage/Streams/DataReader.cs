// Stand-in for the phone's Windows.Storage.Streams.DataReader (Windows Runtime): reads values from a buffer's bytes.
using System;
using System.Text;

namespace Windows.Storage.Streams
{
    public sealed class DataReader : IDisposable
    {
        private readonly Buffer _buffer;
        private uint _position;

        private DataReader(Buffer buffer)
        {
            _buffer = buffer;
        }

        public static DataReader FromBuffer(IBuffer buffer)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            return new DataReader((Buffer)buffer);
        }

        public uint UnconsumedBufferLength
        {
            get { return _buffer.Length - _position; }
        }

        public byte ReadByte()
        {
            Take(1);
            return _buffer.Data[_buffer.Offset + _position - 1];
        }

        public void ReadBytes(byte[] value)
        {
            Take((uint)value.Length);
            Array.Copy(_buffer.Data, _buffer.Offset + _position - value.Length, value, 0, value.Length);
        }

        // Strings are read as UTF-8, the reader's default encoding.
        public string ReadString(uint codeUnitCount)
        {
            byte[] bytes = new byte[codeUnitCount];
            ReadBytes(bytes);
            return Encoding.UTF8.GetString(bytes);
        }

        public void Dispose()
        {
        }

        private void Take(uint count)
        {
            if (count > UnconsumedBufferLength)
            {
                throw new InvalidOperationException("The operation attempted to access data outside the valid range.");
            }
            _position += count;
        }
    }
}
