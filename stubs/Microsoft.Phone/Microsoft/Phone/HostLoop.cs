// Stands in for the phone's way of answering later: what the phone completes after the caller returns
// (choosers, searches) is posted to the host's loop (the current synchronization context), else run on
// the thread pool.
using System;
using System.Threading;

namespace Microsoft.Phone
{
    internal static class HostLoop
    {
        public static void Post(Action action)
        {
            SynchronizationContext context = SynchronizationContext.Current;
            if (context != null)
            {
                context.Post(_ => action(), null);
            }
            else
            {
                ThreadPool.QueueUserWorkItem(_ => action());
            }
        }
    }
}
