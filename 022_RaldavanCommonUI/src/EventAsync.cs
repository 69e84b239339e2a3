using System;
using System.Threading.Tasks;
using System.Windows;

namespace Raldavan.Common.UI
{
    /// <summary>
    /// Turns one raising of an event into a task that completes with that raising's arguments.
    /// </summary>
    public static class EventAsync
    {
        public static Task<RoutedEventArgs> FromRoutedEvent(Action<RoutedEventHandler> addHandler, Action<RoutedEventHandler> removeHandler)
        {
            var tcs = new TaskCompletionSource<RoutedEventArgs>();
            RoutedEventHandler handler = null;
            handler = (s, e) =>
            {
                // Removed first, so only the first raising completes the task.
                removeHandler(handler);
                tcs.TrySetResult(e);
            };
            addHandler(handler);
            return tcs.Task;
        }
    }
}
