// Stands in for the phone's System.Windows.Threading.DispatcherSynchronizationContext (Silverlight):
// continuations posted to it run on the host's loop, as awaits on the phone's UI thread do.
using System;
using System.Threading;

namespace System.Windows.Threading
{
    public class DispatcherSynchronizationContext : SynchronizationContext
    {
        private readonly Dispatcher dispatcher;

        public DispatcherSynchronizationContext() : this(Dispatcher.Main) { }

        public DispatcherSynchronizationContext(Dispatcher dispatcher) { this.dispatcher = dispatcher; }

        public override void Post(SendOrPostCallback d, object state)
        {
            dispatcher.BeginInvoke(new Action(() => d(state)));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (dispatcher.CheckAccess()) d(state);
            else throw new InvalidOperationException("Send from another thread is not supported.");
        }

        public override SynchronizationContext CreateCopy() { return new DispatcherSynchronizationContext(dispatcher); }
    }
}
