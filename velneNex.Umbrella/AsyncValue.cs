using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace velneNex.Umbrella
{
	/// <summary>
	/// Builds async values, and turns observables into async values.
	/// </summary>
	public static class AsyncValue
	{
		private sealed class ObservableAsyncValue<T> : IAsyncValue<T>
		{
			private readonly IObservable<T> _source;

			public ObservableAsyncValue(IObservable<T> source)
			{
				// An async value is one value at most: the first one ends it, and ending it
				// unsubscribes from the source (a dialog's Finally closes its popup there).
				_source = source.Take(1);
			}

			public IDisposable Subscribe(IObserver<T> observer)
			{
				return _source.Subscribe(observer);
			}
		}

		/// <summary>
		/// Wraps an observable as an async value, which ends with the observable's first value; one
		/// that already is an async value is returned as it is.
		/// </summary>
		public static IAsyncValue<T> AsAsyncValue<T>(this IObservable<T> source)
		{
			return source as IAsyncValue<T> ?? new ObservableAsyncValue<T>(source);
		}

		/// <summary>
		/// Runs the function on the scheduler when subscribed, then yields its result.
		/// </summary>
		public static IAsyncValue<T> DeferredStart<T>(Func<T> function, IScheduler scheduler)
		{
			return Observable.Create<T>(observer => scheduler.Schedule(() =>
				{
					T result;
					try
					{
						result = function();
					}
					catch (Exception e)
					{
						observer.OnError(e);
						return;
					}
					observer.OnNext(result);
					observer.OnCompleted();
				})).AsAsyncValue();
		}

		public static IAsyncValue<Unit> DeferredStart(Action action, IScheduler scheduler)
		{
			return DeferredStart(() => { action(); return Unit.Default; }, scheduler);
		}

		public static IAsyncValue<T> Return<T>(T value, IScheduler scheduler)
		{
			return Observable.Return(value, scheduler).AsAsyncValue();
		}

		public static IAsyncValue<T> Return<T>(T value)
		{
			return Return(value, Scheduler.Immediate);
		}

		public static IAsyncValue<T> Empty<T>(IScheduler scheduler)
		{
			return Observable.Empty<T>(scheduler).AsAsyncValue();
		}

		public static IAsyncValue<T> Defer<T>(Func<IObservable<T>> factory)
		{
			return Observable.Defer(factory).AsAsyncValue();
		}

		/// <summary>
		/// Starts the task on the scheduler when subscribed and yields its result.
		/// </summary>
		public static IAsyncValue<T> FromTask<T>(Func<Task<T>> taskFactory, IScheduler scheduler)
		{
			return DeferredStart(taskFactory, scheduler).SelectMany(task => task).AsAsyncValue();
		}

		public static IAsyncValue<Unit> FromTask(Func<Task> taskFactory, IScheduler scheduler)
		{
			return FromTask(async () => { await taskFactory(); return Unit.Default; }, scheduler);
		}

		/// <summary>
		/// Chains a second async value on the first one's result.
		/// </summary>
		public static IAsyncValue<TResult> SelectValue<TSource, TResult>(this IObservable<TSource> source, Func<TSource, IObservable<TResult>> selector)
		{
			return source.SelectMany(selector).AsAsyncValue();
		}

		/// <summary>
		/// Turns a notification into the async value's value, its end or its error.
		/// </summary>
		public static IAsyncValue<T> AsAsyncValue<T>(this IObservable<Notification<T>> source)
		{
			return source.Dematerialize().AsAsyncValue();
		}

		/// <summary>
		/// Drops the value, keeping the completion or the error.
		/// </summary>
		public static IAsyncValue<Unit> SelectValueUnit<T>(this IObservable<T> source)
		{
			return source.Select(_ => Unit.Default).AsAsyncValue();
		}

		public static IAsyncValue<TResult> Select<TSource, TResult>(this IAsyncValue<TSource> source, Func<TSource, TResult> selector)
		{
			return Observable.Select(source, selector).AsAsyncValue();
		}
	}
}
