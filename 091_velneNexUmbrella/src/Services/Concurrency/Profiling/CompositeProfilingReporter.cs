/*
 * Forwards each item completion and step marker to every reporter given at construction, in array
 * order, so that one profiled scheduler can feed several outputs at once.
 */
namespace velneNex.Umbrella.Services.Concurrency.Profiling
{
	public class CompositeProfilingReporter : IProfilingReporter
	{
		private readonly IProfilingReporter[] _reporters;

		public CompositeProfilingReporter(params IProfilingReporter[] reporters)
		{
			this._reporters = reporters;
		}

		public void ItemCompleted(ProfilingScheduledItem item)
		{
			foreach (var profilingReporter in _reporters)
			{
				profilingReporter.ItemCompleted(item);
			}
		}

		public void MarkStepCompleted(string name)
		{
			foreach (var profilingReporter in _reporters)
			{
				profilingReporter.MarkStepCompleted(name);
			}
		}
	}
}
