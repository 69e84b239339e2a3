/*
 * Runs callbacks one at a time on a dedicated worker thread, ordered by a priority queue whose
 * keys are either small priority numbers for immediate work or absolute tick deadlines for delayed
 * work, so immediate work sorts ahead of timed work. queue and schedule wrap callbacks in TaskImpl
 * objects that reschedule inserts under the instance lock, waking the worker when a new head
 * appears; atExit keeps its tasks in a separate list. Run pulls tasks through nextTask, which
 * waits on an AutoResetEvent until the head is due. shutdown moves RUNNING to STOPPING, after
 * which nextTask runs exit tasks and joins waited threads before Run marks FINISHED.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Phone.Scheduler;

namespace com.prirovel.client.sys.task
{
	using PriorityQueue = util.PriorityQueue;

	public class BasicSchedule : Schedule
	{
		/// <summary>
		/// Milliseconds since apptime0 was captured at type initialization; DateTime ticks are 100
		/// ns, so dividing by 10000 gives ms, and the int cast limits the range to about 24.8 days.
		/// </summary>
		public static int AppTime()
		{
			return (int) ((DateTime.Now.Ticks - apptime0) / 10000L);
		}

		/// <summary>
		/// Holds TaskImpl entries keyed by priority number or due tick; insertions and removals
		/// happen under lock(this).
		/// </summary>
		protected internal PriorityQueue tasks = new PriorityQueue();

		public Log log;

		internal const int RUNNING = 0;
		internal const int STOPPING = 1;
		internal const int FINISHED = 2;

		/// <summary>
		/// Set when a new head is queued or the state changes, so a worker blocked in nextTask
		/// re-evaluates what to do.
		/// </summary>
		private AutoResetEvent taskQueuedEvent;
		private List<Task> shutdownTasks;
		private util.Fifo shutdownThreads;
		/// <summary>
		/// Holds RUNNING, STOPPING or FINISHED and only moves forward: shutdown sets STOPPING and
		/// Run's finally sets FINISHED, both under lock(this).
		/// </summary>
		private int state;
		private Thread thread;

		/// <summary>
		/// Captured once; AppTime measures from here, and basetime0 is the same instant expressed
		/// in milliseconds on DateTime's tick scale.
		/// </summary>
		private static long apptime0 = DateTime.Now.Ticks;
		private static long basetime0 = apptime0 / 10000L;

		public BasicSchedule(Log log)
		{
			this.log = log;

			taskQueuedEvent = new AutoResetEvent(false);

			// The worker starts in the constructor, so tasks can be queued as soon as the object
			// exists.
			thread = new Thread(new ThreadStart(Run));
			thread.Name = "Schedule";
			thread.Start();
		}

		static private int MSEC_DELAY_BETWEEN_LUA = 1;

		/// <summary>
		/// Priority 3, one run and no delay, so the task is ordered only by priority and runs as
		/// soon as the worker reaches it; equal priorities keep insertion order.
		/// </summary>
		public Task queue(Callback callback, params object[] args)
		{
			TaskImpl task = new TaskImpl(3, this, callback, args, 1, 0);
			reschedule(task, 0);
			return task;
		}

		public Task queue(int priority, Callback callback, object[] args)
		{
			TaskImpl task = new TaskImpl(priority, this, callback, args, 1, 0);
			reschedule(task, 0);
			return task;
		}

		/// <summary>
		/// Delays are in milliseconds, and repeatCount 0 means repeat until canceled (int.MaxValue
		/// runs); e.g. schedule(cb, args, 500, 100, 0) first runs about 500 ms later, then again
		/// 100 ms after each run finishes.
		/// </summary>
		public Task schedule(Callback callback, object[] args, int initialDelay, int repeatDelay, int repeatCount)
		{
			if (callback == null)
			{
				throw new System.ArgumentException("callback");
			}
			if (initialDelay < 0)
			{
				throw new System.ArgumentException("delay");
			}
			if (repeatDelay < 0)
			{
				throw new System.ArgumentException("period");
			}
			if (repeatCount < 0)
			{
				throw new System.ArgumentException("count");
			}
			if (repeatCount == 0)
			{
				repeatCount = int.MaxValue;
			}
			TaskImpl task = new TaskImpl(3, this, callback, args, repeatCount, repeatDelay);
			return reschedule(task, initialDelay);
		}

		/// <summary>
		/// Returns null without queueing once FINISHED or when the task has no runs left, which is
		/// how a cancel made inside a callback stops the repeats.
		/// </summary>
		private Task reschedule(TaskImpl task, int delay)
		{
			lock (this)
			{
				if (state == FINISHED)
				{ // ignore reschedule if shutdown
					return null;
				}
				if (task.remaining <= 0)
				{ // canceled while executing and not rescheduleable
					return null;
				}
				// With no delay the key is the small priority number, which is always already due;
				// with a delay it is an absolute tick deadline, e.g. 250 ms becomes now plus
				// 2,500,000 ticks.
				long queueTime = task.priority;
				if (delay > 0)
				{
					queueTime = DateTime.Now.Ticks + delay * 10000L;
				} // interpret delay in msec

				int n = tasks.insert(queueTime, task);
				// insert returns the position relative to the head; 0 means the new task is now
				// the earliest, so the worker's timed wait may be too long and must be woken.
				if (n == 0)
				{ // was at top of queue
					taskQueuedEvent.Set();
				}
			}
			return task;
		}

		/// <summary>
		/// Exit tasks run only after shutdown begins; waitFor threads are held weakly and joined
		/// after the exit tasks, so a collected thread is simply skipped. Returns null once
		/// shutdown has started.
		/// </summary>
		public Task atExit(Callback callback, Thread waitFor, object[] args)
		{
			TaskImpl task = new TaskImpl(1, this, callback, args, 1, 0);
			lock (this)
			{
				if (state != RUNNING)
				{
					return null;
				}
				if (shutdownTasks == null)
				{
					shutdownTasks = new List<Task>();
				}
				shutdownTasks.Add(task);
				if (waitFor != null)
				{
					if (shutdownThreads == null)
					{
						shutdownThreads = new util.Fifo();
					}
					shutdownThreads.add(new WeakReference(waitFor));
				}
			}
			return task;
		}

		public int apptime()
		{
			return AppTime();
		}

		public long basetime()
		{
			return basetime0;
		}

		public void Run()
		{

			TaskImpl task;

			try
			{
				while (true)
				{
					try
					{
						task = nextTask();
						if (null == task)
						{
							return;
						}
						// Exceptions from nextTask and execute are logged and the loop continues;
						// only a null from nextTask ends the thread.
						task.execute();
						// Pauses when the next head is priority 3 or a timed entry; an empty queue
						// gives -1 and no pause.
						if (tasks.peekPriority() >= 3)
						{
							Thread.Sleep(MSEC_DELAY_BETWEEN_LUA);	// some threads are real-time
						}
					}
					catch (Exception e1)
					{
						try
						{
							log.log("BasicSchedule.Run() " + e1);
						}
						catch (Exception)
						{ // swallow second exception
						}
					}
				}
			}
			finally
			{
				// Marking FINISHED in finally makes reschedule refuse new work and lets shutdown's
				// join loop end; the Set wakes anything still waiting on the event.
				lock (this)
				{
					state = FINISHED;
					taskQueuedEvent.Set();
				}
			}
		}

		private TaskImpl nextTask()
		{
			while (true)
			{
				try
				{
					object p1 = null;
					lock (this)
					{
						// Exit tasks run newest first, one per call, before anything else is
						// considered.
						if (state == STOPPING && shutdownTasks != null && shutdownTasks.Count != 0)
						{ // allow tasks queued at exit to run
							// run last task first in order to pop
							int i = shutdownTasks.Count - 1;
							TaskImpl task = (TaskImpl) shutdownTasks[i];
							shutdownTasks.RemoveAt(i);
							return task;
						}
						// Due tasks are still returned while STOPPING, so work that is already due
						// keeps running during shutdown.
						if (!tasks.Empty && DateTime.Now.Ticks >= tasks.peekPriority())
						{
							return (TaskImpl)tasks.remove();
						}
						// Once no exit tasks or due entries remain and the state is not RUNNING,
						// timed entries not yet due are abandoned and the worker finishes after
						// the waited threads.
						if (state != RUNNING)
						{
							if (shutdownThreads == null || shutdownThreads.Empty)
							{
								return null;
							}
							p1 = shutdownThreads.remove();
						}
					}
					// A thread still alive after a 50 ms join goes back on the fifo, so waits
					// rotate among threads until each has ended or been collected.
					if (p1 != null)
					{ // join may block, so keep outside lock
						Thread t = (Thread)((WeakReference)p1).Target;
						if(t != null && !t.Join(50))
							shutdownThreads.add(p1);
						continue;
					}
					// With an empty queue the wait is unbounded; otherwise it lasts until the
					// head's deadline, and a non-positive timeout skips waiting because the head
					// is already due.
					if (tasks.Empty)
					{
						taskQueuedEvent.WaitOne();
					}
					else
					{
						long timeout = tasks.peekPriority() - DateTime.Now.Ticks;
						if (timeout > 0L)
						{
							taskQueuedEvent.WaitOne(TimeSpan.FromTicks(timeout));
						}
					}
				}
				catch (Exception ex1)
				{
					log.log("nextTask: " + ex1);
				}
			}
		}

		public void shutdown()
		{
			lock (this)
			{
				// Joining the schedule thread from itself would never return.
				if (Thread.CurrentThread == thread)
				{
					throw new SystemException("shutdown called from schedule thread");
				}
				if (state == RUNNING)
				{
					state = STOPPING;
					taskQueuedEvent.Set();
				}
			}
			// wait outside the lock so the schedule thread can finish
			try
			{
				// Joins until Run's finally has set FINISHED.
				while (state != FINISHED)
				{
					thread.Join();
				}
			}
			catch (Exception ex1)
			{
				Console.Error.WriteLine("shutdown: " + ex1);
			}
		}

		// A task object implements an abstract notion of a callback from a schedule.
		// The class that implements this interface corresponds to Java's Runnable and
		// isn't entirely unlike the iOS Blocks. The callback interface can accomodate a
		// wide variety of event callback styles.

		protected internal class TaskImpl : Task
		{
			internal int priority;
			private BasicSchedule schedule;
			protected internal Callback callback;
			protected internal object[] args;
			internal int remaining;	// -1 means canceled, otherwise when 0 means done
			internal int repeatDelay;

			protected internal TaskImpl(int priority, BasicSchedule schedule, Callback callback, object[] args, int repeatCount, int repeatDelay)
			{
				this.priority = priority;
				this.schedule = schedule;
				this.callback = callback;
				this.args = args;
				this.remaining = repeatCount; // count down to canceled or repeat termination
				this.repeatDelay = repeatDelay;
			}

			/// <summary>
			/// remaining is decremented before the callback, so a cancel from inside it leaves 0
			/// and the finally does not reschedule; an exception from the callback still
			/// reschedules before it is logged.
			/// </summary>
			internal void execute()
			{
				try
				{
					if (remaining > 0)
					{
						try
						{
							remaining--;
							callback.call(args);
						}
						finally
						{
							if (remaining > 0)
							{
								schedule.reschedule(this, repeatDelay);
							}
						}
					}
				}
				catch (Exception e1)
				{
					schedule.log.log("task.execute: ", e1);
				}
			}

			// cancel a repeating task before it's next execution
			public bool cancel()
			{
				try
				{
					bool scheduled = remaining > 0;
					remaining = 0;
					return scheduled;
				}
				catch (Exception e1)
				{
					schedule.log.log("task.cancel", e1);
					return false;
				}
			}

		}

		/// <summary>
		/// Wraps the name of a phone reminder registered with ScheduledActionService; execute does
		/// nothing and cancel removes the reminder by that name.
		/// </summary>
		public class TaskReminder : Task
		{
			private string reminderName;

			public TaskReminder(string reminderName)
			{
				this.reminderName = reminderName;
			}

			internal void execute()
			{
				// do nothing
			}

			/// <summary>
			/// Returns true when the lookups and Remove complete, false if anything is thrown.
			/// </summary>
			public bool cancel()
			{
				try
				{
					foreach (Reminder re in ScheduledActionService.GetActions<Reminder>())
					{
						String name = re.Name;
						String title = re.Title;
						String content = re.Content;
						DateTime beging = re.BeginTime;
					}
					var schedActions = (System.Collections.IList)ScheduledActionService.GetActions<Reminder>();
					int count1a = schedActions.Count;
					ScheduledActionService.Remove(reminderName);
					foreach (Reminder re in ScheduledActionService.GetActions<Reminder>())
					{
						String name = re.Name;
						String title = re.Title;
						String content = re.Content;
						DateTime beging = re.BeginTime;
					}
					schedActions = (System.Collections.IList)ScheduledActionService.GetActions<Reminder>();
					int count1 = schedActions.Count;
					return true;
				}
				catch
				{ // looks like it's not just exceptions
					return false;
				}
			}
		}
	}
}
