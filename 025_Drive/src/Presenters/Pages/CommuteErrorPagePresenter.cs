using System;
using System.Windows;
using System.Windows.Navigation;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using Drive.Services.Interfaces;

namespace Drive.Presenters.Pages
{
    /// <summary>
    /// Why the commutes can't be used now (commuting off or unsupported, the app or the phone offline,
    /// the app's or the phone's location off) and the way to turn it on; once they can be used, the
    /// commutes' list takes this page's place.
    /// </summary>
    public class CommuteErrorPagePresenter : ApplicationPagePresenter
    {
        private ICommuteErrorPage errorPage;
        private IMyRouteAvailabilityService myRouteAvailability;
        private IAppSettingsService appSettings;

        public override void Setup(IPage page)
        {
            myRouteAvailability = ApplicationContext.Services.MyRouteAvailability;
            appSettings = ApplicationContext.Services.AppSettings;
            errorPage = (ICommuteErrorPage)page;
            errorPage.NavigatedTo += OnNavigatedTo;
            errorPage.NavigatedFrom += OnNavigatedFrom;
            errorPage.EnableMyRouteButtonClick += (sender, e) => appSettings.MyRouteUserEnabled = true;
            errorPage.GoOnlineButtonClick += (sender, e) => appSettings.Online = true;
            errorPage.EnableGPSButtonClick += (sender, e) => appSettings.LocationEnabled = true;
            errorPage.DeviceOfflineLinkClick += (sender, e) => LaunchSettings("ms-settings-wifi:");
            errorPage.LocationSettingsLinkClick += (sender, e) => LaunchSettings("ms-settings-location:");
        }

        private void OnNavigatedTo(object sender, NavigationEventArgs e)
        {
            myRouteAvailability.AvailabilityStateChanged += OnAvailabilityStateChanged;
            myRouteAvailability.ExecuteAvailabilityCheck();
            ShowState(myRouteAvailability.State);
        }

        private void OnNavigatedFrom(object sender, NavigationEventArgs e)
        {
            myRouteAvailability.AvailabilityStateChanged -= OnAvailabilityStateChanged;
        }

        private void OnAvailabilityStateChanged(object sender, EventArgs<MyRouteAvailabilityState> e)
        {
            ShowState(e.Value);
        }

        private void ShowState(MyRouteAvailabilityState state)
        {
            switch (state)
            {
                case MyRouteAvailabilityState.FullyAvailable:
                    NavigationHelper.Navigate("/Pages/CommuteListPage.xaml");
                    NavigationHelper.RemoveBackEntry();
                    break;
                case MyRouteAvailabilityState.Available_Offline:
                    if (appSettings.Online)
                        errorPage.SetupDeviceOfflineState();
                    else
                        errorPage.SetupApplicationOfflineState();
                    break;
                case MyRouteAvailabilityState.Available_GPSDisabled:
                    if (ApplicationContext.Services.Positioning.DeviceLocationSettingEnabled)
                        errorPage.SetupGPSApplicationDisabledState();
                    else
                        errorPage.SetupGPSDeviceDisabledState();
                    break;
                default:
                    if (myRouteAvailability.IsSupported)
                        errorPage.SetupMyRouteDisabledState();
                    else
                        errorPage.SetupNotSupportedState();
                    break;
            }
        }

        private static async void LaunchSettings(string uri)
        {
            await Windows.System.Launcher.LaunchUriAsync(new Uri(uri));
        }
    }
}
