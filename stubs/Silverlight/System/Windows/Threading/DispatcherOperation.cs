// Stands in for the phone's System.Windows.Threading.DispatcherOperation (Silverlight): one queued call.
using System;

namespace System.Windows.Threading
{
    public sealed class DispatcherOperation
    {
        private readonly Delegate method;
        private readonly object[] args;

        internal DispatcherOperation(Delegate method, object[] args)
        {
            this.method = method;
            this.args = args;
        }

        internal void Invoke()
        {
            Action action = method as Action;
            if (action != null) action(); else method.DynamicInvoke(args);
        }
    }
}
