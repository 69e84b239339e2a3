// Stands in for LuaJ's org.luaj.vm.LBuffer: a growing byte buffer that builds a Lua string.
using System.IO;
using System.Text;

namespace org.luaj.vm
{
    public sealed class LBuffer
    {
        private readonly MemoryStream bytes;

        public LBuffer(int initialCapacity) { bytes = new MemoryStream(initialCapacity); }

        public LBuffer append(string s)
        {
            byte[] b = Encoding.UTF8.GetBytes(s);
            bytes.Write(b, 0, b.Length);
            return this;
        }

        public LBuffer append(char c) { return append(c.ToString()); }

        public LBuffer append(byte b)
        {
            bytes.WriteByte(b);
            return this;
        }

        public LBuffer append(LString s)
        {
            bytes.Write(s.m_bytes, s.m_offset, s.m_length);
            return this;
        }

        public int length() { return (int)bytes.Length; }

        public LString toLuaString() { return new LString(bytes.ToArray()); }

        public override string ToString() { return toLuaString().toNativeString(); }
    }
}
