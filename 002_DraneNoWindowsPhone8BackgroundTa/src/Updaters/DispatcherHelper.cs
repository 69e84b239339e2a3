using System;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace DraneNo.WindowsPhone8.BackgroundTask.Updaters
{
    /// <summary>
    /// Provides functionality to run code on the dispatcher or on background threads.
    /// </summary>
    public static class DispatcherHelper
    {
        /// <summary>
        /// Gets or sets the Dispatcher used for UI operations.
        /// </summary>
        public static Dispatcher Dispatcher { get; set; }

        /// <summary>
        /// Runs the specified action and waits for its completion.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <returns>The task.</returns>
        public static Task RunAndWaitAsync(Action action)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

            // On the dispatcher thread the action runs synchronously, so the returned task is
            // already complete; BeginInvoke here would still work but adds a queue round trip.
            if (Dispatcher != null && Dispatcher.CheckAccess())
            {
                action();
                tcs.SetResult(true);
            }
            else if (Dispatcher != null)
            {
                // From another thread the work is queued and the task completes only after the
                // dispatcher runs it. If action throws, the exception is passed to the task.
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
        /// Runs the specified action and waits for its completion. The action itself sets the completion state.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <returns>The task.</returns>
        public static Task RunAndWaitAsync(Action<TaskCompletionSource<bool>> action)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

            // On this path and the no-dispatcher path the task completes only when action calls
            // SetResult on tcs itself; if it never does, the task never finishes.
            if (Dispatcher != null && Dispatcher.CheckAccess())
            {
                action(tcs);
            }
            else if (Dispatcher != null)
            {
                Dispatcher.BeginInvoke(() =>
                {
                    // On the queued path the task completes only when action sets the result on tcs,
                    // or with the exception that action throws.
                    try
                    {
                        action(tcs);
                    }
                    catch (Exception ex)
                    {
                        tcs.TrySetException(ex);
                    }
                });
            }
            else
            {
                action(tcs);
            }

            return tcs.Task;
        }

        /// <summary>
        /// Runs the specified action on background thread.
        /// </summary>
        /// <param name="action">The action.</param>
        public static async Task RunOnBackgroundThread(Action action)
        {
            if (DispatcherHelper.Dispatcher != null && Dispatcher.CheckAccess())
            {
                await Task.Run(action);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// Runs the specified func on background thread.
        /// </summary>
        /// <param name="func">The function.</param>
        public static async Task<T> RunOnBackgroundThread<T>(Func<T> func)
        {
            if (DispatcherHelper.Dispatcher != null && Dispatcher.CheckAccess())
            {
                return await Task.Run(func);
            }
            else
            {
                return func();
            }
        }

        public static async Task RunOnBackgroundThread(Task task)
        {
            if (DispatcherHelper.Dispatcher != null && Dispatcher.CheckAccess())
            {
                // The task is already running; wrapping its await in Task.Run only moves the
                // continuation off the dispatcher thread, not the task's own work.
                await Task.Run(async () =>
                {
                    await task;
                });
            }
            else
            {
                await task;
            }
        }


        public static async Task<T> RunOnBackgroundThread<T>(Task<T> task)
        {
            if (DispatcherHelper.Dispatcher != null && Dispatcher.CheckAccess())
            {
                return await Task.Run(async () =>
                {
                    return await task;
                });
            }
            else
            {
                return await task;
            }
        }
    }
}
