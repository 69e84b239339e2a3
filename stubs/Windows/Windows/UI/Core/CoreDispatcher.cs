// Stand-in for the phone's Windows.UI.Core.CoreDispatcher (Windows Runtime): the UI thread's work queue.
// Work goes to the synchronization context that was current where the dispatcher was made (the host's loop),
// else to the dispatcher's own queue, which the host runs with ProcessEvents.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.UI.Core
{
    public sealed class CoreDispatcher
    {
        private readonly SynchronizationContext context;
        private readonly Thread thread;
        private readonly Queue<global::System.Action> queue = new Queue<global::System.Action>();

        internal CoreDispatcher()
        {
            context = SynchronizationContext.Current;
            thread = Thread.CurrentThread;
        }

        public bool HasThreadAccess
        {
            get { return Thread.CurrentThread == thread; }
        }

        public IAsyncAction RunAsync(CoreDispatcherPriority priority, DispatchedHandler agileCallback)
        {
            if (agileCallback == null) throw new global::System.ArgumentNullException("agileCallback");
            TaskCompletionSource<bool> done = new TaskCompletionSource<bool>();
            global::System.Action work = () =>
            {
                try
                {
                    agileCallback();
                    done.SetResult(true);
                }
                catch (global::System.Exception e)
                {
                    done.SetException(e);
                }
            };
            if (context != null)
            {
                context.Post(state => work(), null);
            }
            else
            {
                lock (queue) queue.Enqueue(work);
            }
            return ((Task)done.Task).AsAsyncAction();
        }

        // Runs the work queued on this dispatcher's own queue (the host calls this).
        public void ProcessEvents(CoreProcessEventsOption options)
        {
            while (true)
            {
                global::System.Action work = null;
                lock (queue) if (queue.Count > 0) work = queue.Dequeue();
                if (work == null) return;
                work();
                if (options == CoreProcessEventsOption.ProcessOneIfPresent) return;
            }
        }
    }
}
