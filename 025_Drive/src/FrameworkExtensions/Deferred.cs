using System;
using System.Windows.Threading;

namespace Drive.FrameworkExtensions
{
    /// <summary>
    /// Runs an action on the UI thread after the given delay (0: when the dispatcher is next free).
    /// </summary>
    public static class Deferred
    {
        public static void Execute(Action action, int milliseconds = 0)
        {
            var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(milliseconds) };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                action();
            };
            timer.Start();
        }
    }
}
