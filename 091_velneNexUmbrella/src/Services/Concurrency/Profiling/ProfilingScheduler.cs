/*
 * Wraps an INamedScheduler so that each piece of work scheduled through it is measured. Each
 * InternalSchedule overload creates a ProfilingScheduledItem with the expected start time and
 * schedules InnerExecute on the inner scheduler. It returns a disposable that cancels the inner
 * work and reports the cancel to the item. InnerExecute sets a SchedulerContext for the run and
 * reports begin and end. The two static switches are shared by all instances, and
 * IsDebugProfilingActive decides here whether call stacks are captured.
 */
using System;
using System.Diagnostics;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Services.Concurrency.Profiling
{
	public class ProfilingScheduler : INamedScheduler
	{
		public static bool IsProfilingActive { get; set; }

		public static bool IsDebugProfilingActive { get; set; }

		private readonly INamedScheduler _inner;
		private readonly IProfilingReporter _reporter;
		private readonly string _name;

		public ProfilingScheduler(INamedScheduler inner, IProfilingReporter reporter, string name)
		{
			_inner = inner;
			_reporter = reporter;
			_name = name;
		}

		public IDisposable InternalSchedule<TState>(INamedScheduler topMostScheduler, TState state, Func<IScheduler, TState, IDisposable> action)
		{
			var originContext = SchedulerContext.Current;
			// The caller's context is captured now, on the scheduling thread, so that the run can
			// record where the work came from.
			var item = new ProfilingScheduledItem(_reporter, originContext, _inner, _inner.Now);

			// A stack is captured on each schedule call only when debug profiling is switched on;
			// otherwise the context gets null.
			var callstack = IsDebugProfilingActive ? new StackTrace() : null;

			// The action receives topMostScheduler, not the inner scheduler, so any work it
			// schedules again goes back through the profiling layer.
			var underlying = _inner.Schedule(state, (scheduler, s)
				=> InnerExecute(originContext, item, topMostScheduler, s, action, callstack));
			// Disposing the result disposes the inner scheduled work and then calls ReportCanceled
			// on the item.
			return new CompositeDisposable
				{
					underlying,
					new DisposableAction(item.ReportCanceled)
				};
		}

		public IDisposable InternalSchedule<TState>(INamedScheduler topMostScheduler, TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
		{
			var originContext = SchedulerContext.Current;
			// The expected start is the current UTC time plus dueTime, where Scheduler.Normalize
			// turns a negative span into zero, so -5s gives now.
			var item = new ProfilingScheduledItem(_reporter, originContext, _inner, DateTimeOffset.UtcNow + Scheduler.Normalize(dueTime));

			var callstack = IsDebugProfilingActive ? new StackTrace() : null;

			var underlying = _inner.Schedule(state, dueTime, (scheduler, s)
				=> InnerExecute(originContext, item, topMostScheduler, s, action, callstack));
			return new CompositeDisposable
				{
					underlying,
					new DisposableAction(item.ReportCanceled)
				};
		}

		public IDisposable InternalSchedule<TState>(INamedScheduler topMostScheduler, TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action)
		{
			var originContext = SchedulerContext.Current;
			var item = new ProfilingScheduledItem(_reporter, originContext, _inner, dueTime);

			var callstack = IsDebugProfilingActive ? new StackTrace() : null;

			var underlying = _inner.Schedule(state, dueTime, (scheduler, s)
				=> InnerExecute(originContext, item, topMostScheduler, s, action, callstack));
			return new CompositeDisposable
				{
					underlying,
					new DisposableAction(item.ReportCanceled)
				};
		}

		private IDisposable InnerExecute<TState>(SchedulerContext origin, ProfilingScheduledItem item,
		                                         INamedScheduler scheduler, TState state,
		                                         Func<IScheduler, TState, IDisposable> action,
		                                         StackTrace callstack)
		{
			// The context is disposed when the action returns or throws, after the end has been
			// reported.
			using (var context = new SchedulerContext(origin, scheduler, callstack))
			{
				item.ReportBegin();
				try
				{
					var res = action(scheduler, state);
					item.ReportEndNormally();
					return res;
				}
				catch (Exception e)
				{
					item.ReportEndWithException(e);
					// The exception is recorded and then rethrown so that the inner scheduler
					// still sees the failure.
					throw;
				}
			}
		}

		#region IScheduler

		public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action)
		{
			// The public Schedule overloads pass this as topMostScheduler.
			return InternalSchedule(this, state, action);
		}

		public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
		{
			return InternalSchedule(this, state, dueTime, action);
		}

		public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action)
		{
			return InternalSchedule(this, state, dueTime, action);
		}

		DateTimeOffset IScheduler.Now
		{
			get { return _inner.Now; }
		}

		#endregion

		#region INamedScheduler

		/// <summary>
		/// Parent is forwarded from the inner scheduler, while Name is this wrapper's own.
		/// </summary>
		INamedScheduler INamedScheduler.Parent
		{
			get { return _inner.Parent; }
		}

		string INamedScheduler.Name
		{
			get { return _name; }
		}

		public override string ToString()
		{
			return this.GetFullName();
		}
		#endregion
	}
}
