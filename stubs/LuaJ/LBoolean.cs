// Stands in for LuaJ's org.luaj.vm.LBoolean: the two boolean values.
namespace org.luaj.vm
{
    public sealed class LBoolean : LValue
    {
        public static readonly LBoolean TRUE = new LBoolean(true);
        public static readonly LBoolean FALSE = new LBoolean(false);

        private readonly bool m_value;

        private LBoolean(bool value) { m_value = value; }

        public static LBoolean valueOf(bool value) { return value ? TRUE : FALSE; }
        public static LBoolean valueOf(bool? value) { return valueOf(value == true); }

        public override int luaGetType() { return Lua.LUA_TBOOLEAN; }
        public override bool toNativeBoolean() { return m_value; }
        public override string toNativeString() { return m_value ? "true" : "false"; }
        public override object toNativeValue() { return m_value; }
    }
}
