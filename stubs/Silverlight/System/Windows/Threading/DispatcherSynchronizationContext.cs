// Stands in for the phone's System.Windows.Threading.DispatcherSynchronizationContext (Silverlight):
// continuations posted to it run on the host's loop, as awaits on the phone's UI thread do; Send from another
// thread waits until the loop has run it.
using System;
using System.Reflection;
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
            if (dispatcher.CheckAccess())
            {
                d(state);
                return;
            }
            // From another thread: runs on the loop, and the caller waits until it has.
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim(false))
            {
                dispatcher.BeginInvoke(new Action(delegate
                {
                    try { d(state); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                }));
                done.Wait();
            }
            if (error != null) throw new TargetInvocationException(error);
        }

        public override SynchronizationContext CreateCopy() { return new DispatcherSynchronizationContext(dispatcher); }
    }
}
