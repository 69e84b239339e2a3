// Stands in for LuaJ's org.luaj.vm.LNil: the nil value.
namespace org.luaj.vm
{
    public sealed class LNil : LValue
    {
        public static readonly LNil NIL = new LNil();

        public LNil() { }

        public override int luaGetType() { return Lua.LUA_TNIL; }
        public override bool Nil { get { return true; } }
        public override bool toNativeBoolean() { return false; }
        public override string toNativeString() { return "nil"; }
        public override bool Equals(object obj) { return obj is LNil; }
        public override int GetHashCode() { return 0; }
    }
}
