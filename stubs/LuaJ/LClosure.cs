// Stands in for LuaJ's org.luaj.vm.LClosure: a function written in the script (a MoonSharp closure); invoking it
// from C# runs it with the arguments of the current call frame.
using MoonSharp.Interpreter;

namespace org.luaj.vm
{
    public sealed class LClosure : LFunction
    {
        internal readonly DynValue m_function;

        /// <summary>The function's environment: the script's globals.</summary>
        public LTable env;

        internal LClosure(DynValue function)
        {
            m_function = function;
            env = (LTable)LuaState.FromDyn(DynValue.NewTable(LuaState.Script.Globals));
        }

        public override bool Closure { get { return true; } }

        public override int invoke(LuaState vm)
        {
            return vm.invokeClosure(this);
        }
    }
}
