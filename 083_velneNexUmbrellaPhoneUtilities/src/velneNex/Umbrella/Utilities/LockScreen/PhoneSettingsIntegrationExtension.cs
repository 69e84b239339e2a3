/*
 * A lock-screen service extension that watches navigation. When a navigated URI contains the
 * wallpaper-settings parameter, it asks the service to set the lock screen image from the stored
 * URI provider. Both the navigation subscription and each image request are added to one
 * CompositeDisposable, and their errors are logged rather than rethrown.
 */
using System;
using System.Windows;
using velneNex.Umbrella.Presentation.Navigation;
using velneNex.Umbrella.Extensions;
using System.Reactive.Disposables;

namespace velneNex.Umbrella.Utilities.LockScreen
{
	public class PhoneSettingsIntegrationExtension<TPage> : IServiceExtension<ILockScreenService>
	{
		private Func<IAsyncValue<Uri>> _uriProvider;

		private INavigationController<TPage> _navigationController;

		private const string LockScreenSettingsEntryPointParameter = "WALLPAPERSETTINGS=1";

		private CompositeDisposable _subscriptions = new CompositeDisposable();

		public PhoneSettingsIntegrationExtension(Func<IAsyncValue<Uri>> uriProvider, INavigationController<TPage> navigationController)
		{
			_uriProvider = uriProvider;
			_navigationController = navigationController;
		}

		public void ApplyTo(ILockScreenService service)
		{
			_navigationController.ObserveNavigated.Subscribe(navigated =>
			{
				// The match ignores case because the URI is upper-cased first, so a query like
				// ?wallpaperSettings=1 still contains WALLPAPERSETTINGS=1.
				if (navigated.NavigationEventArgs.Uri.OriginalString.ToUpperInvariant().Contains(LockScreenSettingsEntryPointParameter))
				{
					service.SetLockScreenImage(_uriProvider)
						   .Subscribe(_ => { },
								exc => this.Log().Error("Failed to set image when navigated from lockscreen phone settings", exc))
						   .DisposeWith(_subscriptions);
				}
			},
			exc => this.Log().Error("Failed to observe navigated for lockscreen phone settings integration", exc)).DisposeWith(_subscriptions);
		}
	}
}
