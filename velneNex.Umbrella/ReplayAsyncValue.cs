using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

namespace velneNex.Umbrella
{
	/// <summary>
	/// An async value made once, on the first subscription, by the factory on the scheduler; every
	/// subscriber gets that same result.
	/// </summary>
	public class ReplayAsyncValue<T> : IAsyncValue<T>
	{
		private readonly IObservable<T> _source;

		public ReplayAsyncValue(IScheduler scheduler, Func<IObservable<T>> factory)
		{
			_source = Observable.Defer(factory).SubscribeOn(scheduler).Replay().AutoConnect();
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			return _source.Subscribe(observer);
		}
	}
}
