// Stands in for LuaJ's remote debugger (org.luaj.vm.LDebugger): no debugger runs here; the address it would reach
// is kept only.
namespace org.luaj.vm
{
    public static class LDebugger
    {
        public static string DebuggerIP { get; private set; }

        public static void setDebuggerIP(string ip) { DebuggerIP = ip; }
    }
}
