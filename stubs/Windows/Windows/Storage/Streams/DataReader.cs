// Stand-in for the phone's Windows.Storage.Streams.DataReader (Windows Runtime): reads values from a buffer's bytes,
// or from the bytes LoadAsync brings in from an input stream (which Dispose closes unless it was detached).
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.Storage.Streams
{
    public sealed class DataReader : IDisposable
    {
        private Buffer _buffer;
        private uint _position;
        private IInputStream _stream;

        private DataReader(Buffer buffer)
        {
            _buffer = buffer;
        }

        public DataReader(IInputStream inputStream)
        {
            if (inputStream == null)
            {
                throw new ArgumentNullException("inputStream");
            }
            _stream = inputStream;
            _buffer = new Buffer(0);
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

        // Reads up to count more bytes from the stream behind what is still unread; answers how many came.
        public IAsyncOperation<uint> LoadAsync(uint count)
        {
            if (_stream == null)
            {
                throw new InvalidOperationException("The reader has no stream to load from.");
            }
            return Load(count).AsAsyncOperation();
        }

        public IInputStream DetachStream()
        {
            IInputStream stream = _stream;
            _stream = null;
            return stream;
        }

        public void Dispose()
        {
            if (_stream != null)
            {
                _stream.Dispose();
                _stream = null;
            }
        }

        private async Task<uint> Load(uint count)
        {
            IBuffer read = await _stream.ReadAsync(new Buffer(count), count, InputStreamOptions.None);
            byte[] got = read.ToArray();
            byte[] all = new byte[UnconsumedBufferLength + got.Length];
            Array.Copy(_buffer.Data, _buffer.Offset + _position, all, 0, UnconsumedBufferLength);
            Array.Copy(got, 0, all, UnconsumedBufferLength, got.Length);
            _buffer = new Buffer(all, 0, all.Length, all.Length);
            _position = 0;
            return (uint)got.Length;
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
