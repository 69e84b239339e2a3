// Stand-in for the phone's Windows Runtime async objects: an IAsyncAction over a .NET Task.
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;

namespace System.Runtime.InteropServices.WindowsRuntime
{
    internal sealed class TaskAsyncAction : TaskAsyncInfo, IAsyncAction
    {
        private readonly Task _task;
        private AsyncActionCompletedHandler _completed;

        public TaskAsyncAction(Func<CancellationToken, Task> work)
        {
            _task = work(Token);
            Start();
        }

        public TaskAsyncAction(Task task)
        {
            _task = task;
            Start();
        }

        internal Task Task
        {
            get { return _task; }
        }

        protected override Task BaseTask
        {
            get { return _task; }
        }

        public AsyncActionCompletedHandler Completed
        {
            get { return _completed; }
            set
            {
                _completed = value;
                HandlerSet();
            }
        }

        protected override bool HasCompletedHandler
        {
            get { return _completed != null; }
        }

        protected override void RaiseCompleted(AsyncStatus status)
        {
            _completed(this, status);
        }

        public void GetResults()
        {
            ThrowIfNotDone();
        }
    }
}
