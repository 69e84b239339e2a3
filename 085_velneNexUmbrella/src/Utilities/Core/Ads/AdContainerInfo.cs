using System.Windows;
using System.Reactive.Concurrency;

namespace velneNex.Umbrella.Utilities.Core.Ads
{
	/// <summary>
	/// Information about an container into which an ad will be put.
	/// </summary>
	public class AdContainerInfo
	{
		/// <summary>
		/// Read-only after construction. The dispatcher schedules the view's creation and also
		/// supplies the clock for its timestamp.
		/// </summary>
		public AdContainerInfo( FrameworkElement container, object configuration, IScheduler dispatcher )
		{
			Container = container;
			Configuration = configuration;
			Dispatcher = dispatcher;
		}

		public object Configuration
		{
			get;
			private set;
		}

		public IScheduler Dispatcher
		{
			get;
			private set;
		}

		public FrameworkElement Container
		{
			get;
			private set;
		}
	}
}
