// Stand-in for the phone's Windows.Storage.Streams.DataWriter (Windows Runtime): collects values into a buffer.
using System;
using System.IO;

namespace Windows.Storage.Streams
{
    public sealed class DataWriter : IDisposable
    {
        private MemoryStream _bytes = new MemoryStream();

        public void WriteByte(byte value)
        {
            _bytes.WriteByte(value);
        }

        public void WriteBytes(byte[] value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            _bytes.Write(value, 0, value.Length);
        }

        public IBuffer DetachBuffer()
        {
            byte[] data = _bytes.ToArray();
            _bytes = new MemoryStream();
            return new Buffer(data, 0, data.Length, data.Length);
        }

        public void Dispose()
        {
        }
    }
}
