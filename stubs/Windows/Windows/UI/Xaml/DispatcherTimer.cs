// Stand-in for the phone's Windows.UI.Xaml.DispatcherTimer (Windows Runtime XAML): ticks on the dispatcher
// of the thread that made it, every Interval while started.
using System;
using System.Threading;
using Windows.UI.Core;

namespace Windows.UI.Xaml
{
    public class DispatcherTimer
    {
        private readonly CoreDispatcher dispatcher = CoreWindow.GetForCurrentThread().Dispatcher;
        private Timer timer;
        private int generation;

        public TimeSpan Interval { get; set; }

        public bool IsEnabled { get; private set; }

        public event EventHandler<object> Tick;

        public void Start()
        {
            Stop();
            IsEnabled = true;
            int mine = ++generation;
            TimeSpan period = Interval > TimeSpan.Zero ? Interval : TimeSpan.FromMilliseconds(1);
            timer = new Timer(state => dispatcher.RunAsync(CoreDispatcherPriority.Normal, () => OnTick(mine)), null, period, period);
        }

        public void Stop()
        {
            IsEnabled = false;
            generation++;
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
        }

        private void OnTick(int mine)
        {
            if (!IsEnabled || mine != generation) return;
            EventHandler<object> handler = Tick;
            if (handler != null) handler(this, null);
        }
    }
}
