using System.ComponentModel;
using System.Reactive.Concurrency;
using velneNex.Umbrella.Services.Contract.BackgroundTransfer;

namespace velneNex.Umbrella.Services.BackgroundTransfer
{
	/// <summary>
	/// A view of the shared counters that raises PropertyChanged on its own scheduler.
	/// </summary>
	internal class BackgroundTransferStatsWrapper : IBackgroundTransferStats
	{
		private readonly BackgroundTransferStats _stats;

		public BackgroundTransferStatsWrapper(BackgroundTransferStats stats, IScheduler dispatcherScheduler)
		{
			_stats = stats;
			DispatcherScheduler = dispatcherScheduler;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public IScheduler DispatcherScheduler { get; private set; }

		public int InQueueCount { get { return _stats.InQueueCount; } }
		public int ErrorCount { get { return _stats.ErrorCount; } }
		public int CompletedCount { get { return _stats.CompletedCount; } }
		public int CanceledCount { get { return _stats.CanceledCount; } }

		public void OnPropertyChanged(string propertyName)
		{
			DispatcherScheduler.Schedule(() =>
			{
				var handler = PropertyChanged;
				if (handler != null)
				{
					handler(this, new PropertyChangedEventArgs(propertyName));
				}
			});
		}
	}
}
