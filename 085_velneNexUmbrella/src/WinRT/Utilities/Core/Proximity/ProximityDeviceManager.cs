/*
 * Publishes a URI over the default proximity device. The device is looked up on the given
 * scheduler, or on the default one, and publication starts once the device is found.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Windows.Networking.Proximity;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.WinRT.Utilities.Core.Proximity;

namespace velneNex.Umbrella.WinRT.Utilities.Core.Proximity
{
	/// <summary>
	/// Provides ProximityDevice access through the device manager
	/// </summary>
	public static class ProximityDeviceManager
	{
		public static IObservable<Unit> PublishUri(Uri uri, IScheduler publishScheduler = null)
		{
			if (publishScheduler == null) publishScheduler = Schedulers.Default;

			// Scheduler.Immediate is used because the lookup already runs on the publish
			// scheduler; if the lookup throws, nothing is emitted.
			return Observable
				.Create<ProximityDevice>(observer => Scheduler.Schedule(publishScheduler, () =>
				{
					// Can throw otherwise.
					try { observer.OnNext(ProximityDevice.GetDefault()); }
					catch { }
				}))
				.SelectMany(device => device.PublishUriMessage(uri, Scheduler.Immediate));
		}
	}
}
