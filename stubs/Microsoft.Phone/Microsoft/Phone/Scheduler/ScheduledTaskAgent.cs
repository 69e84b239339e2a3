// Stands in for the phone's Microsoft.Phone.Scheduler.ScheduledTaskAgent (Microsoft.Phone.dll): the host
// runs an agent through Invoke, which calls OnInvoke with the task.
using System;
using System.Threading.Tasks;

namespace Microsoft.Phone.Scheduler
{
    public abstract class ScheduledTaskAgent : BackgroundAgent
    {
        protected virtual void OnInvoke(ScheduledTask task)
        {
        }

        // The host's entry: runs OnInvoke and gives the run's end (true for NotifyComplete, false for Abort).
        public Task<bool> Invoke(ScheduledTask task)
        {
            task.LastScheduledTime = DateTime.Now;
            OnInvoke(task);
            return Completion;
        }
    }
}
