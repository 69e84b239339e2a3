// Stands in for the phone's background task host: one run of a background task (IBackgroundTask.Run),
// for the host's `agent CLASS` command and for tests. Finished ends when Run has returned and every
// deferral taken has completed.
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel.Background;

namespace PhoneHostRuntime
{
    public sealed class BackgroundTaskRun : IBackgroundTaskInstance
    {
        private readonly TaskCompletionSource<bool> _finished = new TaskCompletionSource<bool>();
        private int _open = 1;
        private uint _progress;

        public BackgroundTaskRun(BackgroundTaskRegistration task)
        {
            Task = task;
        }

        public BackgroundTaskRegistration Task { get; private set; }

        public Task Finished
        {
            get { return _finished.Task; }
        }

        public uint Progress
        {
            get { return _progress; }
            set
            {
                _progress = value;
                if (Task != null)
                {
                    Task.RaiseProgress(value);
                }
            }
        }

        public event BackgroundTaskCanceledEventHandler Canceled;

        public BackgroundTaskDeferral GetDeferral()
        {
            Interlocked.Increment(ref _open);
            int done = 0;
            return new BackgroundTaskDeferral(() =>
            {
                if (Interlocked.Exchange(ref done, 1) == 0)
                {
                    Release();
                }
            });
        }

        public void Run(IBackgroundTask backgroundTask)
        {
            try
            {
                backgroundTask.Run(this);
            }
            finally
            {
                Release();
            }
        }

        public void Cancel(BackgroundTaskCancellationReason reason)
        {
            BackgroundTaskCanceledEventHandler handler = Canceled;
            if (handler != null)
            {
                handler(this, reason);
            }
        }

        private void Release()
        {
            if (Interlocked.Decrement(ref _open) == 0)
            {
                if (Task != null)
                {
                    Task.RaiseCompleted();
                }
                _finished.TrySetResult(true);
            }
        }
    }
}
