// Stands in for LuaJ's org.luaj.vm.Lua (the LuaJ VM is outside code; the script runs in MoonSharp): type tags and
// comparison opcodes.
namespace org.luaj.vm
{
    public class Lua
    {
        public const int LUA_TNONE = -1;
        public const int LUA_TNIL = 0;
        public const int LUA_TBOOLEAN = 1;
        public const int LUA_TLIGHTUSERDATA = 2;
        public const int LUA_TNUMBER = 3;
        public const int LUA_TSTRING = 4;
        public const int LUA_TTABLE = 5;
        public const int LUA_TFUNCTION = 6;
        public const int LUA_TUSERDATA = 7;
        public const int LUA_TTHREAD = 8;
        public const int LUA_TVALUE = 9;

        public const int OP_EQ = 23;
        public const int OP_LT = 24;
        public const int OP_LE = 25;
    }
}
