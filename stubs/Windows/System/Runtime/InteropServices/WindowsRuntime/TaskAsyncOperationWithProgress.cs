// Stand-in for the phone's Windows Runtime async objects: an IAsyncOperationWithProgress<TResult, TProgress> over a .NET Task.
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;

namespace System.Runtime.InteropServices.WindowsRuntime
{
    internal sealed class TaskAsyncOperationWithProgress<TResult, TProgress> : TaskAsyncInfo, IAsyncOperationWithProgress<TResult, TProgress>, IProgress<TProgress>
    {
        private readonly Task<TResult> _task;
        private AsyncOperationWithProgressCompletedHandler<TResult, TProgress> _completed;

        public TaskAsyncOperationWithProgress(Func<CancellationToken, IProgress<TProgress>, Task<TResult>> work)
        {
            _task = work(Token, this);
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

        public AsyncOperationProgressHandler<TResult, TProgress> Progress { get; set; }

        public AsyncOperationWithProgressCompletedHandler<TResult, TProgress> Completed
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

        void IProgress<TProgress>.Report(TProgress value)
        {
            AsyncOperationProgressHandler<TResult, TProgress> handler = Progress;
            if (handler != null)
            {
                handler(this, value);
            }
        }
    }
}
