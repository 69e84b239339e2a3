// Stands in for the phone's System.Windows.Threading.Dispatcher (Silverlight): queues work on the host's loop.
using System;
using System.Threading;

namespace System.Windows.Threading
{
    public sealed class Dispatcher
    {
        internal static readonly Dispatcher Main = new Dispatcher(DispatcherLoop.Current);

        private readonly DispatcherLoop loop;

        private Dispatcher(DispatcherLoop loop) { this.loop = loop; }

        internal DispatcherLoop Loop { get { return loop; } }

        public bool CheckAccess()
        {
            Thread uiThread = loop.Thread;
            return uiThread == null || uiThread == Thread.CurrentThread;
        }

        public DispatcherOperation BeginInvoke(Action a)
        {
            if (a == null) throw new ArgumentNullException("a");
            DispatcherOperation op = new DispatcherOperation(a, null);
            loop.Enqueue(op.Invoke);
            return op;
        }

        public DispatcherOperation BeginInvoke(Delegate d, params object[] args)
        {
            if (d == null) throw new ArgumentNullException("d");
            DispatcherOperation op = new DispatcherOperation(d, args);
            loop.Enqueue(op.Invoke);
            return op;
        }
    }
}
