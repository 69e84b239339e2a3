// Stands in for LuaJ's org.luaj.vm.LNumber: the base of the integer and double number values.
using System.Globalization;

namespace org.luaj.vm
{
    public abstract class LNumber : LValue
    {
        public override int luaGetType() { return Lua.LUA_TNUMBER; }
        public override bool Number { get { return true; } }
        public override LValue luaToNumber() { return this; }
        public override int toNativeInt() { return (int)toNativeLong(); }
        public override short toNativeShort() { return (short)toNativeLong(); }
        public override sbyte toNativeByte() { return (sbyte)toNativeLong(); }
        public override char toNativeChar() { return (char)toNativeLong(); }
        public override float toNativeFloat() { return (float)toNativeDouble(); }
        public override LString luaAsString() { return new LString(toNativeString()); }

        public override bool Equals(object obj)
        {
            LNumber n = obj as LNumber;
            return n != null && n.toNativeDouble() == toNativeDouble();
        }

        public override int GetHashCode() { return toNativeDouble().GetHashCode(); }

        internal static string Format(double d)
        {
            return d == System.Math.Floor(d) && System.Math.Abs(d) < 1e15 ? ((long)d).ToString(CultureInfo.InvariantCulture) : d.ToString("R", CultureInfo.InvariantCulture);
        }
    }
}
