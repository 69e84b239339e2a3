// Stand-in for the phone's Windows.Storage.Streams.Buffer (Windows Runtime): bytes in a .NET array.
using System;

namespace Windows.Storage.Streams
{
    public sealed class Buffer : IBuffer
    {
        private uint _length;

        public Buffer(uint capacity)
            : this(new byte[capacity], 0, (int)capacity, 0)
        {
        }

        // A buffer over part of an array that it shares with the caller (as AsBuffer gives it).
        internal Buffer(byte[] data, int offset, int capacity, int length)
        {
            Data = data;
            Offset = offset;
            Capacity = (uint)capacity;
            _length = (uint)length;
        }

        internal byte[] Data { get; private set; }

        internal int Offset { get; private set; }

        public uint Capacity { get; private set; }

        public uint Length
        {
            get { return _length; }
            set
            {
                if (value > Capacity)
                {
                    throw new ArgumentException("The length is greater than the capacity.");
                }
                _length = value;
            }
        }
    }
}
