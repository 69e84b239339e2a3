// Stands in for the phone's Microsoft.Phone.BackgroundAgent (Microsoft.Phone.dll): an agent's run ends
// with NotifyComplete or Abort (which turns a scheduled agent off until its app schedules it again); Completion
// lets the host wait for it.
using System.Threading.Tasks;

namespace Microsoft.Phone
{
    public abstract class BackgroundAgent
    {
        private readonly TaskCompletionSource<bool> completion = new TaskCompletionSource<bool>();

        // Completes with true after NotifyComplete, false after Abort.
        public Task<bool> Completion
        {
            get { return completion.Task; }
        }

        protected void NotifyComplete()
        {
            completion.TrySetResult(true);
        }

        protected void Abort()
        {
            if (this is Scheduler.ScheduledTaskAgent) Scheduler.ScheduledActionService.AgentAborted();
            completion.TrySetResult(false);
        }
    }
}
