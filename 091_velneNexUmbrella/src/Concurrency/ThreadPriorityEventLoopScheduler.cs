using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Disposables;
using System.Threading;
using velneNex.Umbrella.Concurrency;

namespace velneNex.Umbrella.Concurrency
{
	//
	// Summary:
	//     Represents an object that schedules units of work on a designated thread.
	public sealed class ThreadPriorityEventLoopScheduler : PriorityEventLoopScheduler
	{
		private readonly Func<ThreadStart, string, Thread> _threadFactory;

		private Thread _thread;

		private int _no;

		private static int _counter;

		private readonly string _name;

		private readonly List<Timer> _timers = new List<Timer>();

		//
		// Summary:
		//     Initializes a new instance of the ThreadPriorityEventLoopScheduler
		//     class.
		//
		// Parameters:
		//   threadFactory:
		//     Factory function for thread creation. Create a new thread for work on the scheduler
		//     using the specified thread creation function.
		//
		//   name:
		//     Optional name for the underlying thread used by this scheduler.
		public ThreadPriorityEventLoopScheduler(Func<ThreadStart, string, Thread> threadFactory = null,
			string name = null)
		{
			// Each instance takes a process-wide sequence number; with no name given it becomes
			// the thread name, e.g. the third scheduler built is "Event Loop #3".
			_no = Interlocked.Increment(ref _counter);
			_threadFactory = threadFactory ?? DefaultThreadFactory;
			_name = name ?? "Event Loop #" + _no;
		}

		private static Thread DefaultThreadFactory(ThreadStart a, string name)
		{
			// A background thread does not keep the process alive, so an unfinished loop cannot
			// block app exit.
			var res = new Thread(a)
			{
				Name = name,
				IsBackground = true
			};

			return res;
		}

		/// <summary>
		/// Starts the loop thread on first need only; once set, later calls return at once until
		/// CleanupThread clears it.
		/// </summary>
		protected override void EnsureThread()
		{
			if (_thread != null)
				return;

			_thread = _threadFactory(Run, _name);
			_thread.Start();
		}

		protected override void CleanupThread()
		{
			_thread = null;
		}

		protected override IDisposable BuildTimer(TimeSpan dueTime, Action action)
		{
			// Declared before assignment so the callback can capture the timer and remove itself
			// from the list after it fires.
			Timer timer = null;
			timer = new Timer(state =>
			{
				try
				{
					action();
				}
				finally
				{
					// The list keeps every pending timer referenced, so none is collected before
					// it fires; each entry leaves on firing or disposal.
					lock (_timers)
					{
						_timers.Remove(timer);
					}
				}
			});

			// A period of -1 ms makes the timer fire once only.
			timer.Change(dueTime, TimeSpan.FromMilliseconds(-1));

			lock (_timers)
			{
				_timers.Add(timer);
			}

			// Disposing stops the timer and drops it from the list; removing an entry that already
			// left is harmless.
			return Actions.ToDisposable(() =>
			{
				timer.Dispose();
				lock (_timers)
				{
					_timers.Remove(timer);
				}
			});
		}
	}
}
