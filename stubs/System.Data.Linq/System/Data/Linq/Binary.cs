// Replaces LINQ to SQL's System.Data.Linq.Binary: an immutable byte array (row versions, binary columns).
using System;
using System.Linq;

namespace System.Data.Linq
{
    public sealed class Binary : IEquatable<Binary>
    {
        private readonly byte[] _bytes;

        public Binary(byte[] value)
        {
            _bytes = value == null ? new byte[0] : (byte[])value.Clone();
        }

        public int Length
        {
            get { return _bytes.Length; }
        }

        public byte[] ToArray()
        {
            return (byte[])_bytes.Clone();
        }

        public static implicit operator Binary(byte[] value)
        {
            return new Binary(value);
        }

        public bool Equals(Binary other)
        {
            return other != null && _bytes.SequenceEqual(other._bytes);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Binary);
        }

        public override int GetHashCode()
        {
            int hash = 17;
            foreach (byte b in _bytes)
            {
                hash = hash * 31 + b;
            }
            return hash;
        }

        public static bool operator ==(Binary left, Binary right)
        {
            return ReferenceEquals(left, right) || (!ReferenceEquals(left, null) && left.Equals(right));
        }

        public static bool operator !=(Binary left, Binary right)
        {
            return !(left == right);
        }

        public override string ToString()
        {
            return "\"" + Convert.ToBase64String(_bytes) + "\"";
        }
    }
}
