/*
 * A registrar that registers nothing with any push service: it returns an empty array of tile URIs
 * and only logs register and unregister requests at debug level.
 */
using System;
using System.Reactive;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Logging;

namespace velneNex.Umbrella.Phone.Utilities.Push
{
	public class NullPushServiceRegistrar : IPushRegistrar
	{
		public IAsyncValue<Uri[]> GetTileNotificationUris()
		{
			return AsyncValue.Return(new Uri[] { }, Schedulers.Default);
		}

		public IAsyncValue<Unit> RegisterDevice(Uri u)
		{
			return AsyncValue.DeferredStart(() => this.Log().DebugFormat("Registering Push Notifications Uri {0}", u), Schedulers.Default);
		}

		public IAsyncValue<Unit> UnregisterDevice(Uri u)
		{
			return AsyncValue.DeferredStart(() => this.Log().DebugFormat("Unregistering Push Notifications Uri {0}", u), Schedulers.Default);
		}

		/// <summary>
		/// Both capability flags are always true, even though nothing is registered.
		/// </summary>
		public bool SupportsToasts
		{
			get { return true; }
		}

		public bool SupportsTiles
		{
			get { return true; }
		}
	}
}
