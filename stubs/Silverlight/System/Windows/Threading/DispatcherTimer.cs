// Stands in for the phone's System.Windows.Threading.DispatcherTimer (Silverlight): ticks on the host's loop.
using System;

namespace System.Windows.Threading
{
    public class DispatcherTimer
    {
        private TimeSpan interval;

        public DispatcherTimer() { }

        public event EventHandler Tick;

        public TimeSpan Interval
        {
            get { return interval; }
            set
            {
                if (value < TimeSpan.Zero) throw new ArgumentOutOfRangeException("value");
                interval = value;
                if (IsEnabled) DueTime = DispatcherLoop.Current.Now + interval;
            }
        }

        public bool IsEnabled { get; private set; }

        internal DateTime DueTime { get; private set; }

        public void Start()
        {
            DueTime = DispatcherLoop.Current.Now + interval;
            IsEnabled = true;
            DispatcherLoop.Current.AddTimer(this);
        }

        public void Stop()
        {
            IsEnabled = false;
            DispatcherLoop.Current.RemoveTimer(this);
        }

        internal void FireAndReschedule()
        {
            DateTime now = DispatcherLoop.Current.Now;
            DueTime = now + (interval > TimeSpan.Zero ? interval : TimeSpan.FromMilliseconds(1));
            EventHandler handler = Tick;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
