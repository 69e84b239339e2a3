// Stand-in for the phone's Windows Runtime async objects: the shared part of an IAsyncInfo that runs over a .NET Task.
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;

namespace System.Runtime.InteropServices.WindowsRuntime
{
    internal abstract class TaskAsyncInfo : IAsyncInfo
    {
        private static int _lastId;
        private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();
        private readonly object _gate = new object();
        private bool _completedRaised;

        protected TaskAsyncInfo()
        {
            Id = (uint)Interlocked.Increment(ref _lastId);
        }

        protected CancellationToken Token
        {
            get { return _cancellation.Token; }
        }

        protected abstract Task BaseTask { get; }

        public uint Id { get; private set; }

        public AsyncStatus Status
        {
            get
            {
                Task task = BaseTask;
                if (task.IsCanceled)
                {
                    return AsyncStatus.Canceled;
                }
                if (task.IsFaulted)
                {
                    return AsyncStatus.Error;
                }
                return task.IsCompleted ? AsyncStatus.Completed : AsyncStatus.Started;
            }
        }

        public Exception ErrorCode
        {
            get
            {
                Task task = BaseTask;
                return task.IsFaulted ? task.Exception.GetBaseException() : null;
            }
        }

        public void Cancel()
        {
            _cancellation.Cancel();
        }

        public void Close()
        {
        }

        protected void Start()
        {
            BaseTask.ContinueWith(t => RaiseCompletedOnce(), TaskContinuationOptions.ExecuteSynchronously);
        }

        // The handler is called once: when the work ends, or at once when it is set after the end.
        protected void HandlerSet()
        {
            if (BaseTask.IsCompleted)
            {
                RaiseCompletedOnce();
            }
        }

        private void RaiseCompletedOnce()
        {
            lock (_gate)
            {
                if (_completedRaised || !HasCompletedHandler)
                {
                    return;
                }
                _completedRaised = true;
            }
            RaiseCompleted(Status);
        }

        protected abstract bool HasCompletedHandler { get; }

        protected abstract void RaiseCompleted(AsyncStatus status);

        protected void ThrowIfNotDone()
        {
            Task task = BaseTask;
            if (!task.IsCompleted)
            {
                throw new InvalidOperationException("The operation has not completed.");
            }
            task.GetAwaiter().GetResult();
        }
    }
}
