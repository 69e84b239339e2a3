/*
 * Holds one scheduler, supplied at construction, and hands it back as the provider's Default
 * scheduler.
 */
using System.Reactive.Concurrency;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Patterns.Sources;

namespace velneNex.Umbrella.Concurrency
{
	public class DefaultSchedulersProvider : ISchedulersProvider
	{
		private readonly IScheduler _defaultScheduler;

		private readonly ISource<IScheduler> _currentScheduler = new ThreadLocalSource<IScheduler>();

		public DefaultSchedulersProvider( IScheduler defaultScheduler )
		{
			_defaultScheduler = defaultScheduler;
		}

		/// <summary>
		/// Implemented explicitly, so Default is reachable only through an ISchedulersProvider
		/// reference.
		/// </summary>
		IScheduler ISchedulersProvider.Default
		{
			get { return _defaultScheduler; }
		}
	}
}
