// Stand-in for the phone's Windows Runtime async objects: an IAsyncOperation<TResult> over a .NET Task.
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;

namespace System.Runtime.InteropServices.WindowsRuntime
{
    internal sealed class TaskAsyncOperation<TResult> : TaskAsyncInfo, IAsyncOperation<TResult>
    {
        private readonly Task<TResult> _task;
        private AsyncOperationCompletedHandler<TResult> _completed;

        public TaskAsyncOperation(Func<CancellationToken, Task<TResult>> work)
        {
            _task = work(Token);
            Start();
        }

        public TaskAsyncOperation(Task<TResult> task)
        {
            _task = task;
            Start();
        }

        internal Task<TResult> Task
        {
            get { return _task; }
        }

        protected override Task BaseTask
        {
            get { return _task; }
        }

        public AsyncOperationCompletedHandler<TResult> Completed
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

        public TResult GetResults()
        {
            ThrowIfNotDone();
            return _task.Result;
        }
    }
}
