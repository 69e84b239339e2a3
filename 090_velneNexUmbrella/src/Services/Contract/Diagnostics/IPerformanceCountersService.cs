/*
 * Performance counter contract with timed measures and named counters that go up and down. It also
 * offers observable streams of both, an enable switch, a reset and a report built from
 * CounterReport rows.
 */
using System;

namespace velneNex.Umbrella.Services.Contract.Diagnostics
{
    public interface IPerformanceCountersService
    {
        IDisposable Measure(String name);

        void Measure(String name, Action action);

        Boolean IsEnabled { get; set; }

        void Reset();

		Int64 Increment(String name);
		Int64 Decrement(String name);

        IObservable<Int64> ObserveCounter(String name);
        IObservable<Tuple<String, Int64>> ObserveCounters();

        IObservable<TimeSpan> ObserveMeasure(String name);
        IObservable<Tuple<String, TimeSpan>> ObserveMeasures();

		CounterReport[] GenerateReport();
    }
}
