using System;
using System.Reactive.Concurrency;

namespace velneNex.Umbrella.Concurrency
{
	/// <summary>
	/// A scheduler with a name, under an optional parent; wrappers schedule through
	/// InternalSchedule, passing the outermost scheduler on to the work.
	/// </summary>
	public interface INamedScheduler : IScheduler
	{
		INamedScheduler Parent { get; }
		string Name { get; }

		IDisposable InternalSchedule<TState>(INamedScheduler topMostScheduler, TState state, Func<IScheduler, TState, IDisposable> action);
		IDisposable InternalSchedule<TState>(INamedScheduler topMostScheduler, TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action);
		IDisposable InternalSchedule<TState>(INamedScheduler topMostScheduler, TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action);
	}
}
