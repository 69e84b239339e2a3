using System;
using System.Reactive.Concurrency;
using Windows.UI.Core;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Concurrency
{
	[Obsolete("Prefer the use of Schedulers.Default")]
	public class GenericSchedulers : ISchedulers
	{
		private Action<Exception> _onUnhandledException;

		public GenericSchedulers(Action<Exception> onUnhandledException, Func<IScheduler, IScheduler> threadPoolDecorator = null, Func<IScheduler, IScheduler> dispatcherDecorator = null, bool requireDispatcher = false)
		{
			// Schedulers.Default is read below, so the provider must be set before construction.
			if ( Schedulers.Provider == null )
				throw new InvalidOperationException( "Schedulers.Default has not been initialized. It should be initialized using a madian (default) priority scheduler." );

			this._onUnhandledException = onUnhandledException;
			this.ThreadPool = Schedulers.Default;
			// Taken from the constructing thread, so build this on the UI thread.
			Dispatcher = DispatcherScheduler.Current.AsSafe( _onUnhandledException );
			// A null decorator leaves the scheduler as is. Unlike the others, ThreadPool is not
			// wrapped with AsSafe.
			this.ThreadPool = threadPoolDecorator.SelectOrDefault( a => a( ThreadPool ), ThreadPool );
			// The dispatcher decorator receives the already safe-wrapped scheduler.
			this.Dispatcher = dispatcherDecorator.SelectOrDefault( a => a( Dispatcher ), Dispatcher );
			this.CurrentThread = Scheduler.CurrentThread.AsSafe();
			this.Immediate = Scheduler.Immediate.AsSafe();
		}

		public IScheduler Dispatcher
		{
			get;
			private set;
		}

		public IScheduler ThreadPool
		{
			get;
			private set;
		}

		public virtual IDisposableScheduler CreateEventLoop( Action<Exception> onUnhandledException = null, string name = null )
		{
			throw new NotSupportedException( "EventLoop scheduler is not available for this platform." );
		}

		/// <summary>Gets an object that schedules units of work on a designated thread.</summary>
		public IScheduler NewThread
		{
			get { throw new NotSupportedException( "NewThread scheduler is not available for this platform." ); }
		}

		/// <summary>Gets a scheduler that schedules work as soon as possible on the current thread.</summary>
		public IScheduler CurrentThread
		{
			get;
			private set;
		}

		/// <summary>Gets a scheduler that schedules work immediately on the current thread.</summary>
		public IScheduler Immediate
		{
			get;
			private set;
		}
	}
}
