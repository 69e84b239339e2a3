// Stands in for LuaJ's org.luaj.vm.CallInfo: a frame of the call stack, with the closure it runs.
namespace org.luaj.vm
{
    public class CallInfo
    {
        public LClosure closure;

        public CallInfo(LClosure closure) { this.closure = closure; }
    }
}
