// Stands in for the phone's Microsoft.Phone.BackgroundAgent (Microsoft.Phone.dll): an agent's run ends
// with NotifyComplete or Abort; Completion lets the host wait for it.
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
            completion.TrySetResult(false);
        }
    }
}
