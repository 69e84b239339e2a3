// Stands in for LuaJ's org.luaj.vm.LString: a Lua string, a slice of bytes (UTF-8 when made from C# text). In the
// MoonSharp script each byte is one character, so # and string functions count bytes as Lua does.
using System;
using System.Text;

namespace org.luaj.vm
{
    public sealed class LString : LValue
    {
        public static readonly LString[] LTYPENAMES =
        {
            new LString("nil"), new LString("boolean"), new LString("userdata"), new LString("number"), new LString("string"),
            new LString("table"), new LString("function"), new LString("userdata"), new LString("thread"), new LString("value")
        };

        public readonly byte[] m_bytes;
        public readonly int m_offset;
        public readonly int m_length;

        public LString(string value) : this(Encoding.UTF8.GetBytes(value)) { }
        public LString(byte[] bytes) : this(bytes, 0, bytes.Length) { }

        public LString(byte[] bytes, int offset, int length)
        {
            m_bytes = bytes;
            m_offset = offset;
            m_length = length;
        }

        public static LString valueOf(string value) { return new LString(value); }
        public static LString valueOf(int value) { return new LString(value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public static LString valueOf(double value) { return new LString(LNumber.Format(value)); }

        public int length() { return m_length; }

        /// <summary>The byte at index i (0-based).</summary>
        public int luaByte(int i) { return m_bytes[m_offset + i]; }

        /// <summary>Bytes from beginIndex up to, not including, endIndex.</summary>
        public LString substring(int beginIndex, int endIndex) { return new LString(m_bytes, m_offset + beginIndex, endIndex - beginIndex); }

        public static LString newStringCopy(byte[] bytes, int offset, int length)
        {
            byte[] copy = new byte[length];
            Array.Copy(bytes, offset, copy, 0, length);
            return new LString(copy);
        }

        /// <summary>The string as the script sees it: one character per byte.</summary>
        internal string ToScriptString() { return Encoding.Latin1.GetString(m_bytes, m_offset, m_length); }

        internal static LString FromScriptString(string s) { return new LString(Encoding.Latin1.GetBytes(s)); }

        public override int luaGetType() { return Lua.LUA_TSTRING; }
        public override bool String { get { return true; } }
        public override string toNativeString() { return Encoding.UTF8.GetString(m_bytes, m_offset, m_length); }
        public override object toNativeValue() { return toNativeString(); }
        public override LString luaAsString() { return this; }
        public override int luaLength() { return m_length; }

        public override LValue luaToNumber()
        {
            double d;
            return double.TryParse(toNativeString().Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d)
                ? (LValue)LDouble.numberOf(d) : LNil.NIL;
        }

        public override int toNativeInt() { return luaToNumber().toNativeInt(); }
        public override long toNativeLong() { return luaToNumber().toNativeLong(); }
        public override double toNativeDouble() { return luaToNumber().toNativeDouble(); }

        public override bool Equals(object obj)
        {
            LString s = obj as LString;
            if (s == null || s.m_length != m_length) return false;
            for (int i = 0; i < m_length; i++) if (m_bytes[m_offset + i] != s.m_bytes[s.m_offset + i]) return false;
            return true;
        }

        public override int GetHashCode()
        {
            int h = m_length;
            for (int i = 0; i < m_length; i++) h = h * 31 + m_bytes[m_offset + i];
            return h;
        }
    }
}
