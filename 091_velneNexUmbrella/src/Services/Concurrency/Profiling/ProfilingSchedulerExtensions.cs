/*
 * Returns the scheduler unchanged unless profiling is switched on globally; otherwise it wraps it
 * in a ProfilingScheduler.
 */
using velneNex.Umbrella.Concurrency;

namespace velneNex.Umbrella.Services.Concurrency.Profiling
{
	public static class ProfilingSchedulerExtensions
	{
		public static INamedScheduler Profile(this INamedScheduler scheduler, IProfilingReporter reporter, string name)
		{
			if (!ProfilingScheduler.IsProfilingActive)
			{
				return scheduler;
			}

			return new ProfilingScheduler(scheduler, reporter, name);
		}
	}
}
