using System;
using System.Windows.Threading;

namespace Telnezo.Services.Timer
{
    /// <summary>A timer on the UI thread (the phone's DispatcherTimer).</summary>
    public class TimerService : ITimerService
    {
        private readonly DispatcherTimer timer = new DispatcherTimer();

        public event EventHandler Tick
        {
            add { timer.Tick += value; }
            remove { timer.Tick -= value; }
        }

        public TimeSpan Interval
        {
            get { return timer.Interval; }
            set { timer.Interval = value; }
        }

        public void Stop()
        {
            timer.Stop();
        }

        public void Start()
        {
            timer.Start();
        }
    }
}
