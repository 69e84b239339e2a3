/*
 * Runs work on, or off, the thread of one shared WPF Dispatcher that callers assign to the static
 * property. RunAndWaitAsync queues an action onto that thread and hands back a task for its
 * completion. RunOnBackgroundThread moves work to the thread pool only when it is called from the
 * dispatcher thread. With no dispatcher set, every method runs its work directly on the calling
 * thread.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Raldavan.Common
{
    public static class DispatcherHelper
    {
        /// <summary>
        /// Shared by every method here; while it is null, all work runs inline on the caller's
        /// thread.
        /// </summary>
        public static Dispatcher Dispatcher { get; set; }

        public static Task RunAndWaitAsync(Action action)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

            // On the dispatcher thread the action runs synchronously, so any exception it throws
            // reaches the caller directly and the task is never completed.
            if (Dispatcher != null && Dispatcher.CheckAccess())
            {
                action();
                tcs.SetResult(true);
            }
            else if (Dispatcher != null)
            {
                // BeginInvoke queues the action without blocking the caller. The catch stores any
                // exception in the returned task, where an awaiting caller sees it.
                Dispatcher.BeginInvoke(() =>
                {
                    try
                    {
                        action();
                        tcs.SetResult(true);
                    }
                    catch (Exception ex)
                    {
                        tcs.SetException(ex);
                    }
                });
            }
            else
            {
                action();
                tcs.SetResult(true);
            }

            return tcs.Task;
        }

        /// <summary>
        /// The action receives the completion source and must complete it itself; nothing else
        /// does.
        /// </summary>
        public static Task RunAndWaitAsync(Action<TaskCompletionSource<bool>> action)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

            if (Dispatcher != null && Dispatcher.CheckAccess())
            {
                action.Invoke(tcs);
            }
            else if (Dispatcher != null)
            {
                Dispatcher.BeginInvoke(() =>
                {
                    action.Invoke(tcs);
                });
            }
            else
            {
                action.Invoke(tcs);
            }

            return tcs.Task;
        }

        public static async Task RunOnBackgroundThread(Action action)
        {
            // From any other thread, or with no dispatcher set, the action runs inline and the
            // returned task has already finished.
            if (Dispatcher != null && Dispatcher.CheckAccess())
            {
                await Task.Run(() => action());
            }
            else
            {
                action();
            }
        }

        public static async Task<T> RunOnBackgroundThread<T>(Func<T> func)
        {
            if (Dispatcher != null && Dispatcher.CheckAccess())
            {
                return await Task.Run(() => func());
            }
            else
            {
                return func();
            }
        }

        public static async Task RunOnBackgroundThread(Task task)
        {
            if (Dispatcher != null && Dispatcher.CheckAccess())
            {
                // The given task is already running. Task.Run only moves the await of it off the
                // dispatcher thread.
                await Task.Run(async () => { await task; });
            }
            else
            {
                await task;
            }
        }

        public static async Task<T> RunOnBackgroundThread<T>(Task<T> task)
        {
            if (Dispatcher != null && Dispatcher.CheckAccess())
            {
                return await Task.Run(async () => { return await task; });
            }
            else
            {
                return await task;
            }
        }
    }
}
