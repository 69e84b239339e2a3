using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using Xunit;

namespace Tests.Silverlight
{
    public class DispatcherTests
    {
        [Fact]
        public void QueuedWorkAndTimersRunWhenTheHostPumps()
        {
            List<string> log = new List<string>();
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(10) };
            timer.Tick += (s, e) => { log.Add("tick"); if (log.FindAll(x => x == "tick").Count == 2) timer.Stop(); };
            timer.Start();
            Deployment.Current.Dispatcher.BeginInvoke(() => log.Add("queued"));
            Assert.Empty(log);

            DispatcherLoop.Current.Pump();
            Assert.Equal(new[] { "queued" }, log);

            DispatcherLoop.Current.Advance(TimeSpan.FromSeconds(35));
            Assert.Equal(new[] { "queued", "tick", "tick" }, log);
            Assert.False(timer.IsEnabled);
        }
    }
}
