/*
 * Logs each profiled item and each step marker through this object's logger, with the logging done
 * as work on the given logging scheduler. The log level for an item is chosen from its status and
 * from its delay and duration.
 */
using System;
using System.Globalization;
using System.Reactive;
using System.Reactive.Concurrency;
using velneNex.Umbrella.Extensions;
using System.Reactive.Linq;

namespace velneNex.Umbrella.Services.Concurrency.Profiling
{
	public class DebugOutputProfilingReporter : IProfilingReporter
	{
		private readonly IScheduler _loggingScheduler;

		private readonly TimeSpan _maxDurationWarning;

		private readonly TimeSpan _maxDurationError;

		public DebugOutputProfilingReporter(
			IScheduler loggingScheduler,
			TimeSpan? maxDurationWarning = null,
			TimeSpan? maxDurationError = null)
		{
			if (loggingScheduler == null)
			{
				throw new ArgumentNullException("loggingScheduler");
			}

			_loggingScheduler = loggingScheduler;

			// By default a run is a warning above half a second and an error above one second.
			_maxDurationWarning = maxDurationWarning ?? TimeSpan.FromSeconds(0.5);
			_maxDurationError = maxDurationError ?? TimeSpan.FromSeconds(1);
		}

		public void ItemCompleted(ProfilingScheduledItem item)
		{
			if (item == null)
				return;

			_loggingScheduler.Schedule(()
				=>
			{
				var text = "PR: " + item;

				var log = this.Log();
				if (log == null)
					return;

				// A normally finished item logs at Error if its delay or duration exceeds the
				// error limit, at Warn if either exceeds the warning limit, and at Info otherwise.
				// With the defaults, a 0.2s delay and a 0.7s duration give Warn. Any other status
				// logs at Warn.
				if (item.Status == ScheduledItemStatus.TerminatedNormally)
				{
					if (item.Delay.Value > _maxDurationWarning || item.Duration.Value > _maxDurationWarning)
					{
						if (item.Delay.Value > _maxDurationError || item.Duration.Value > _maxDurationError)
						{
							log.Error(text);
						}
						else
						{
							log.Warn(text);
						}
					}
					else
					{
						log.Info(text);
					}
				}
				else
				{
					log.Warn(text);
				}
			});
		}

		public void MarkStepCompleted(string name)
		{
			_loggingScheduler.Schedule(() =>
			{
				var text = string.Format(CultureInfo.InvariantCulture, "================= >>>> PROFILING STEP \"{0}\" REACHED", name);
				this.Log().Info(text);
			});
		}
	}
}
