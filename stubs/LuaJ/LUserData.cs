// Stands in for LuaJ's org.luaj.vm.LUserData: a C# object handed to the script, with an optional metatable.
namespace org.luaj.vm
{
    public class LUserData : LValue
    {
        public readonly object m_instance;
        public LTable m_metatable;

        public LUserData(object instance) : this(instance, null) { }

        public LUserData(object instance, LTable metatable)
        {
            m_instance = instance;
            m_metatable = metatable;
        }

        public override int luaGetType() { return Lua.LUA_TUSERDATA; }
        public override bool UserData { get { return true; } }
        public override object toNativeInstance() { return m_instance; }
        public override string toNativeString() { return "userdata: " + objId(); }
        public override LTable luaGetMetatable() { return m_metatable; }

        public override LTable luaSetMetatable(LValue metatable)
        {
            m_metatable = metatable as LTable;
            return m_metatable;
        }

        public override bool Equals(object obj)
        {
            LUserData u = obj as LUserData;
            return u != null && ReferenceEquals(u.m_instance, m_instance);
        }

        public override int GetHashCode() { return m_instance == null ? 0 : System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(m_instance); }
    }
}
