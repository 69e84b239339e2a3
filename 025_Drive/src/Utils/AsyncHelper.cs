using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Drive.Utils
{
    /// <summary>
    /// Turns an engine call that answers with an event into a task.
    /// </summary>
    public static class AsyncHelper
    {
        /// <summary>
        /// Subscribes, starts the call and completes with the first answer; isSuccess tells whether
        /// the answer is the one hoped for (a failure is logged, and returned all the same).
        /// </summary>
        public static Task<T> ExecuteAsync<T>(Func<T, bool> isSuccess, Action start, Action<EventHandler<T>> subscribe, Action<EventHandler<T>> unsubscribe)
        {
            var source = new TaskCompletionSource<T>();
            EventHandler<T> handler = null;
            handler = (sender, result) =>
            {
                unsubscribe(handler);
                if (!isSuccess(result))
                    Debug.WriteLine("Engine answered " + result);
                source.TrySetResult(result);
            };
            subscribe(handler);
            start();
            return source.Task;
        }
    }
}
