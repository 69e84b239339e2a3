/*
 * Records the timeline of one unit of work queued on a named scheduler and hands the finished
 * record to an IProfilingReporter. Each timestamp comes from the scheduler's Now. The Report
 * methods run in order: ReportBegin, then one end or cancel report. Each end or cancel report
 * calls ItemCompleted, so an item canceled after it began and then ending normally reaches the
 * reporter twice.
 */
using System;
using velneNex.Umbrella.Concurrency;
using Microsoft.Phone.Info;
using System.Reactive.Concurrency;
using System.Globalization;
using velneNex.Umbrella.Services;

namespace velneNex.Umbrella.Services.Concurrency.Profiling
{
	/// <summary>
	/// Stored as a byte. Canceled and CanceledAfterBegin differ only in whether execution had
	/// started when the cancel was reported.
	/// </summary>
	public enum ScheduledItemStatus : byte
	{
		StillWaiting = 0,
		TerminatedNormally = 1,
		Canceled = 100,
		CanceledAfterBegin = 101,
		Exception = 200,
		CurrentlyExecuting = 255
	}

	public class ProfilingScheduledItem
	{
		private readonly IProfilingReporter _reporter;
		private readonly SchedulerContext _context;
		private readonly INamedScheduler _scheduler;
		
		public ProfilingScheduledItem(IProfilingReporter reporter, SchedulerContext context, INamedScheduler scheduler, DateTimeOffset scheduled)
		{
			_reporter = reporter;
			_context = context;
			_scheduler = scheduler;

			this.Scheduled = scheduled;
			this.Status = ScheduledItemStatus.StillWaiting;
		}

		public SchedulerContext OriginContext
		{
			get
			{
				if (_context != null)
				{
					return _context.Origin;
				}

				return null;
			}
		}

		public INamedScheduler Scheduler { get { return _scheduler; } }
		public DateTimeOffset Scheduled { get; private set; }
		public DateTimeOffset? Executed { get; private set; }
		public DateTimeOffset? Terminated { get; private set; }
		public DateTimeOffset? Canceled { get; private set; }
		public ScheduledItemStatus Status { get; private set; }
		public Exception Exception { get; private set; }

		public TimeSpan? Delay
		{
			get
			{
				if (Executed == null)
				{
					return null;
				}

				// Example: scheduled at 10:00:00 and begun at 10:00:02 gives a Delay of 2 seconds.
				// It stays null until ReportBegin runs.
				return Executed.Value - this.Scheduled;
			}
		}

		public TimeSpan? Duration
		{
			get
			{
				if (this.Terminated == null)
				{
					return null;
				}

				// Executed.Value is read directly, so this needs ReportBegin to have run before
				// the end report.
				return Terminated.Value - this.Executed.Value;
			}
		}

		public void ReportCanceled()
		{
			// A normally finished item keeps its status; any other status, Exception included, is
			// replaced by the cancel.
			if (this.Status == ScheduledItemStatus.TerminatedNormally)
			{
				return;
			}

			this.Canceled = this.Scheduler.Now;
			this.Status = this.Executed == null ? ScheduledItemStatus.Canceled : ScheduledItemStatus.CanceledAfterBegin;

			_reporter.ItemCompleted(this);
		}

		public void ReportBegin()
		{
			this.Executed = this.Scheduler.Now;
			this.Status = ScheduledItemStatus.CurrentlyExecuting;
		}

		public void ReportEndWithException(Exception exception)
		{
			this.Terminated = this.Scheduler.Now;
			this.Status = ScheduledItemStatus.Exception;
			this.Exception = exception;

			_reporter.ItemCompleted(this);
		}

		public void ReportEndNormally()
		{
			this.Terminated = this.Scheduler.Now;
			// Keeps CanceledAfterBegin, so a cancel reported while the work ran is still visible
			// after the work returns.
			if (this.Status != ScheduledItemStatus.CanceledAfterBegin)
			{
				this.Status = ScheduledItemStatus.TerminatedNormally;
			}

			_reporter.ItemCompleted(this);
		}

		public override string ToString()
		{
			return String.Format(CultureInfo.InvariantCulture, "{1}==>>[{2}]{0}\t Duration={3}, Delay={4}, Status={5}", Environment.NewLine, this.OriginContext, this.Scheduler, this.Duration, this.Delay, this.Status);
		}
	}
}
