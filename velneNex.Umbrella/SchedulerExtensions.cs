using System;
using System.Reactive.Concurrency;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella
{
	public static class SchedulerExtensions
	{
		/// <summary>
		/// The scheduler, with each failing unit of work caught and handed to the handler, or
		/// logged when there is none, so the failure does not bring down its thread.
		/// </summary>
		public static IScheduler AsSafe(this IScheduler scheduler, Action<Exception> onUnhandledException = null)
		{
			return new SafeScheduler(scheduler, onUnhandledException);
		}

		private sealed class SafeScheduler : IScheduler
		{
			private readonly IScheduler _inner;
			private readonly Action<Exception> _onError;

			public SafeScheduler(IScheduler inner, Action<Exception> onError)
			{
				_inner = inner;
				_onError = onError;
			}

			public DateTimeOffset Now
			{
				get { return _inner.Now; }
			}

			public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action)
			{
				return _inner.Schedule(state, Wrap(action));
			}

			public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
			{
				return _inner.Schedule(state, dueTime, Wrap(action));
			}

			public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action)
			{
				return _inner.Schedule(state, dueTime, Wrap(action));
			}

			private Func<IScheduler, TState, IDisposable> Wrap<TState>(Func<IScheduler, TState, IDisposable> action)
			{
				return (scheduler, state) =>
				{
					try
					{
						return action(this, state);
					}
					catch (Exception e)
					{
						if (_onError != null)
						{
							_onError(e);
						}
						else
						{
							this.Log().Error("Unhandled exception in scheduled work", e);
						}
						return System.Reactive.Disposables.Disposable.Empty;
					}
				};
			}
		}
	}
}
