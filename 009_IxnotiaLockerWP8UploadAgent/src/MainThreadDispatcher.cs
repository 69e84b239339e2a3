/*
 * Routes work to or away from the thread whose managed id is stored in MainThreadId. A call
 * already on the wanted side runs inline. Other calls are posted to the deployment's UI dispatcher
 * or to the thread pool, and the async variants let callers await the posted work and see its
 * exceptions.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Ixnotia.Locker.Api.Threading;

namespace Ixnotia.Locker.WP8.UploadAgent
{
    public class MainThreadDispatcher : IThreadDispatcher
    {
        /// <summary>
        /// Set this to the UI thread's id before dispatching; until then it is 0, and
        /// IsOnMainThread compares against that.
        /// </summary>
        public int MainThreadId { get; set; }

        public void DispatchToMainThread(Action action)
        {
            if (IsOnMainThread())
            {
                action();
                return;
            }

#pragma warning disable 4014
            Deployment.Current.Dispatcher.BeginInvoke(action);
#pragma warning restore 4014
        }

        public async Task DispatchToMainThreadAsync(AsyncAction awaitableAction)
        {
            if (IsOnMainThread())
            {
                await awaitableAction();
                return;
            }

#pragma warning disable 4014            
            // BeginInvoke runs the async lambda without handing back its task, so this completion
            // source carries the finish or the exception back to the awaiting caller.
            var completion = new TaskCompletionSource<bool>();
            Deployment.Current.Dispatcher.BeginInvoke(async () =>
            {
                try
                {
                    await awaitableAction();
                    completion.SetResult(true);
                }
                catch (Exception ex)
                {
                    completion.SetException(ex);
                }
            });
#pragma warning restore 4014
            await completion.Task;
        }

        public void DispatchToBackgroundThread(Action action)
        {
            if (IsOnMainThread())
            {
                // Not awaited: the action runs on the pool and this method returns at once.
                Task.Run(action);
                return;
            }
            action();
        }

        public async Task DispatchToBackgroundThreadAsync(AsyncAction awaitableAction)
        {
            if (IsOnMainThread())
            {
                await Task.Run(async () => { await awaitableAction(); });
                return;
            }

            await awaitableAction();
        }

        public bool IsOnMainThread()
        {
            return MainThreadId == Environment.CurrentManagedThreadId;
        }
    }
}
