using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive.Concurrency;
using System.Threading;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Phone.Utilities;
using velneNex.Umbrella.Services.Concurrency.Profiling;
using velneNex.Umbrella.Services.Contract.Persistence;
using Xunit;

namespace Tests.UmbrellaServices
{
    public class SchedulerTests
    {
        [Fact]
        public void EventLoop_RunsTheMostUrgentWorkFirst_AndTheProfilerReportsEachItem()
        {
            IIsolatedStorageService store = new IsolatedStorageService();
            var order = new List<string>();
            var gate = new ManualResetEventSlim();
            var done = new CountdownEvent(4);
            var reporter = new CsvFileOutputProfilingReporter(Scheduler.Immediate, store, "profile.csv");
            ProfilingScheduler.IsProfilingActive = true;
            try
            {
                using (var loop = new ThreadPriorityEventLoopScheduler(name: "Work"))
                {
                    var low = loop.CreatePriorityScheduler(5, "Low").Profile(reporter, "Low");
                    var high = loop.CreatePriorityScheduler(1, "High").Profile(reporter, "High");

                    low.Schedule(() => { gate.Wait(); order.Add("first"); done.Signal(); });
                    Thread.Sleep(100);
                    low.Schedule(() => { order.Add("low"); done.Signal(); });
                    high.Schedule(() => { order.Add("high"); done.Signal(); });
                    loop.CreatePriorityScheduler(9, "Last").Schedule(() => done.Signal());
                    gate.Set();
                    Assert.True(done.Wait(5000));
                }
            }
            finally
            {
                ProfilingScheduler.IsProfilingActive = false;
                reporter.Dispose();
            }

            Assert.Equal(new[] { "first", "high", "low" }, order);
            string csv;
            using (var reader = new StreamReader(store.OpenFile("profile.csv", FileMode.Open, FileAccess.Read)))
            {
                csv = reader.ReadToEnd();
            }
            Assert.Equal(3, csv.Split(new[] { "TerminatedNormally" }, StringSplitOptions.None).Length - 1);
            Assert.Contains("High", csv);
        }

        [Fact]
        public void ProfiledWork_ThatFails_IsReportedWithItsException()
        {
            var items = new List<ProfilingScheduledItem>();
            var reporter = new Reporter(items);
            ProfilingScheduler.IsProfilingActive = true;
            try
            {
                using (var loop = new ThreadPriorityEventLoopScheduler())
                {
                    var scheduler = loop.CreatePriorityScheduler(1, "Net").Profile(reporter, "Net");
                    scheduler.Schedule(() => { throw new IOException("lost"); });
                    SpinWait.SpinUntil(() => items.Count == 1, 5000);
                }
            }
            finally
            {
                ProfilingScheduler.IsProfilingActive = false;
            }

            Assert.Equal(ScheduledItemStatus.Exception, items[0].Status);
            Assert.Equal("lost", items[0].Exception.Message);
        }

        private sealed class Reporter : IProfilingReporter
        {
            private readonly List<ProfilingScheduledItem> _items;
            public Reporter(List<ProfilingScheduledItem> items) { _items = items; }
            public void ItemCompleted(ProfilingScheduledItem item) { lock (_items) _items.Add(item); }
            public void MarkStepCompleted(string name) { }
        }
    }
}
