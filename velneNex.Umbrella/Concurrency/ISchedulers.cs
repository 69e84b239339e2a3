using System;
using System.Reactive.Concurrency;

namespace velneNex.Umbrella.Concurrency
{
	/// <summary>
	/// The schedulers an app hands to its services: the UI dispatcher, background work and the
	/// current thread.
	/// </summary>
	public interface ISchedulers
	{
		IScheduler Dispatcher { get; }
		IScheduler ThreadPool { get; }
		IScheduler NewThread { get; }
		IScheduler CurrentThread { get; }
		IScheduler Immediate { get; }

		IDisposableScheduler CreateEventLoop(Action<Exception> onUnhandledException = null, string name = null);
	}
}
