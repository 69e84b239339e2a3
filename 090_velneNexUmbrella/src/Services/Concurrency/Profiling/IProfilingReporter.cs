/*
 * Receives finished profiled scheduled items and marks for named steps.
 */
using System;

namespace velneNex.Umbrella.Services.Concurrency.Profiling
{
	public interface IProfilingReporter
	{
		void ItemCompleted(ProfilingScheduledItem item);
		void MarkStepCompleted(String name);
	}
}
