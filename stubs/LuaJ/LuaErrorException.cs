// Stands in for LuaJ's org.luaj.vm.LuaErrorException: a Lua error raised or caught by the C# side of the VM.
using System;

namespace org.luaj.vm
{
    public class LuaErrorException : Exception
    {
        public LuaErrorException(string message) : base(message) { }
        public LuaErrorException(Exception cause) : base(cause.Message, cause) { }
    }
}
