/*
 * Presents the online-connection toggle. Each time the page is shown, it syncs the switch and its
 * subtitle with the app's Online setting. It writes the setting when the switch is clicked, and it
 * saves and restores the scroll position across navigations. Setup must run before any event
 * arrives, because it stores the settings service and the page that the handlers use.
 */
using System.Windows;
using System.Windows.Navigation;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using Drive.Services.Interfaces;
using Microsoft.Phone.Controls;
using StringResources = Drive.Common.Assets.i18n.StringResources;

namespace Drive.Presenters.Pages
{
    public class OnlineConnectionPagePresenter : ApplicationPagePresenter
    {
        private IOnlineConnectionPage onlineConnectionPage;
        private IAppSettingsService appSettings;

        public override void Setup(IPage page)
        {
            appSettings = ApplicationContext.Services.AppSettings;
            onlineConnectionPage = (IOnlineConnectionPage)page;
            onlineConnectionPage.NavigatedTo += OnNavigatedTo;
            onlineConnectionPage.NavigatedFrom += OnNavigatedFrom;
            onlineConnectionPage.OrientationChanged += OnOrientationChanged;
            onlineConnectionPage.OnlineConnectionItemClick += OnOnlineConnectionItemClick;
        }

        /// <summary>
        /// Expects the sender to be the ToggleSwitch with a non-null IsChecked. The setting is
        /// written only when it differs, the roaming check runs only on a change from offline to
        /// online, and the subtitle is refreshed in every case.
        /// </summary>
        private void OnOnlineConnectionItemClick(object sender, RoutedEventArgs e)
        {
            var isChecked = (sender as Drive.Controls.Toolkit.ToggleSwitch).IsChecked.Value;

            if (appSettings.Online != isChecked)
            {
                appSettings.Online = isChecked;

                if (appSettings.Online)
                {
                    var presenter = new RoamingCheckPresenter();
                    presenter.CheckRoaming();
                }
            }

            UpdateSubtitle(isChecked);
        }

        private void OnNavigatedTo(object sender, NavigationEventArgs e)
        {
            SetupInitialPageValues();
            // Values are set before the scroll state is restored from PageState, which
            // OnNavigatedFrom filled on the last departure from the page.
            onlineConnectionPage.PageScrollableContainer.LoadStateFrom(onlineConnectionPage.PageState);
        }

        private void OnNavigatedFrom(object sender, NavigationEventArgs e)
        {
            onlineConnectionPage.PageScrollableContainer.SaveStateTo(onlineConnectionPage.PageState);
        }

        private void OnOrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            onlineConnectionPage.PageScrollableContainer.Orientation = e.Orientation;
        }

        private void SetupInitialPageValues()
        {
            var isLocationAvailable = appSettings.Online;
            onlineConnectionPage.OnlineConnectionItemValue = isLocationAvailable;
            UpdateSubtitle(isLocationAvailable);
        }

        private void UpdateSubtitle(bool locationOn)
        {
            onlineConnectionPage.OnlineConnectionSwitchSubtitle = locationOn ? StringResources.WP_Drive_online_connection_Status_On : StringResources.WP_Drive_online_connection_Status_Off;
        }
    }
}
