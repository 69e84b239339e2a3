/*
 * Drives the settings menu page: each list item's click opens that item's own settings page. On
 * every arrival it fills the items' subtitles, icons, visibility and enabled state from the app,
 * guidance, route, voice and license services. Setup must run first, because it casts the page and
 * caches the services that every handler reads. Arrival also subscribes to voice catalog
 * downloads, and leaving saves the scroll position and unsubscribes again. An arrival after
 * tombstoning restores the saved position, and the voice item may first ask the user to go online,
 * continuing to the voice list through a callback.
 */
using System;
using System.Windows;
using System.Windows.Navigation;
using System.Windows.Threading;
using Drive.Common.Assets.i18n;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Drive.Model;
using Drive.Pages.Interfaces;
using Drive.Presenters.Pages.Interfaces;
using Drive.Services;
using Drive.Services.Interfaces;
using Drive.Utils;
using Microsoft.Phone.Controls;
using Nokia.NMAA;

namespace Drive.Presenters.Pages
{
    public class SettingsPagePresenter : ApplicationPagePresenter, ISettingsPagePresenter
    {
        /// <summary>
        /// Folder prefix for list icons, to which a file name is appended, e.g. "units_metric.png"
        /// gives "/Assets/Images/ListIcons/units_metric.png", which GetImageUri then wraps as a
        /// relative URI.
        /// </summary>
        private const string IMAGE_PATH = "/Assets/Images/ListIcons/";

        /// <summary>
        /// Page view and services cached by Setup; every handler reads them, so none of the
        /// handlers may run before Setup.
        /// </summary>
        ISettingsPage settingsPage;
        IAppSettingsService appSettings;
        IVoiceService voice;
        IGuidanceSettingsService guidanceSettings;
        ILicenseService license;

        /// <summary>
        /// Casts the page to the settings view, which throws InvalidCastException for any other
        /// page type. It then subscribes to the page's navigation and orientation events and to
        /// every item click, and caches the services. Calling it twice on one page would attach a
        /// second set of handlers.
        /// </summary>
        public override void Setup(IPage page)
        {
            settingsPage = (ISettingsPage)page;

            page.OrientationChanged += OnOrientationChanged;
            page.NavigatedTo += OnNavigatedTo;
            page.NavigatedFrom += OnNavigatedFrom;

            appSettings = ApplicationContext.Services.AppSettings;
            voice = ApplicationContext.Services.Voice;
            guidanceSettings = ApplicationContext.Services.GuidanceSettings;
            license = ApplicationContext.Services.LicenseService;

            settingsPage.SpeedLimitItemClick += OnSpeedLimitItemClicked;
            settingsPage.VoiceItemClick += OnVoiceItemClicked;
            settingsPage.UnitsItemClick += OnUnitsItemClicked;
            settingsPage.RouteSettingsItemClick += OnRouteSettingsItemClicked;
            settingsPage.MapOptionsItemClick += OnMapOptionsItemClicked;
            settingsPage.ClearHistoryItemClick += OnClearHistoryItemClicked;
            settingsPage.GPSPowerSavingItemClick += OnGPSPowerSavingItemClicked;
            settingsPage.NavigationLicenseItemClick += OnNavigationLicenseItemClick;
            settingsPage.OnlineItemClick += OnOnlineItemClicked;
            settingsPage.LocationItemClick += OnLocationItemClicked;
            settingsPage.MyRouteItemClick += OnMyRouteItemClicked;
        }

        /// <summary>
        /// When the voice service reports empty and the app is in offline mode, a go-online dialog
        /// is shown and NavigateToVoiceListPage is handed to it as the follow-up action; every
        /// other combination opens the voice list page directly.
        /// </summary>
        private void OnVoiceItemClicked(object sender, RoutedEventArgs e)
        {
            if (voice.IsEmpty && !appSettings.Online)
            {
                ShowGoOnlineDialog(StringResources.wp7_drive_download_voice_go_online_dlg, NavigateToVoiceListPage);
            }
            else
            {
                NavigateToVoiceListPage();
            }
        }

        private void OnOnlineItemClicked(object sender, RoutedEventArgs e)
        {
            NavigationHelper.Navigate("/Pages/OnlineConnectionPage.xaml");
        }

        private void OnSpeedLimitItemClicked(object sender, RoutedEventArgs e)
        {
            NavigationHelper.Navigate("/Pages/SpeedLimitSettingsPage.xaml");
        }
        
        private void OnUnitsItemClicked(object sender, RoutedEventArgs e)
        {
            NavigationHelper.Navigate("/Pages/UnitsSettingsPage.xaml");
        }

        private void OnRouteSettingsItemClicked(object sender, RoutedEventArgs e)
        {
            // The current guidance mode is appended in its string form as the ShowSaveAsDefaults
            // query value, so the route settings page receives it with the navigation.
            var url = "/Pages/RouteSettingsPage.xaml?ShowSaveAsDefaults=" + ApplicationModel.Instance.GuidanceMode;                   
            NavigationHelper.Navigate(url);          
        }

        private void OnMapOptionsItemClicked(object sender, RoutedEventArgs e)
        {           
            NavigationHelper.Navigate("/Pages/MapOptions/MapOptionsPage.xaml");
        }

        private void OnClearHistoryItemClicked(object sender, RoutedEventArgs e)
        {
            NavigationHelper.Navigate("/Pages/ClearHistoryPage.xaml");
        }

        private void OnLocationItemClicked(object sender, RoutedEventArgs e)
        {
            NavigationHelper.Navigate("/Pages/LocationSettingsPage.xaml");
        }

        private void OnGPSPowerSavingItemClicked(object sender, RoutedEventArgs e)
        {
            NavigationHelper.Navigate("/Pages/GPSPowerSavingPage.xaml");
        }

        private void OnMyRouteItemClicked(object sender, RoutedEventArgs e)
        {
            NavigationHelper.Navigate("/Pages/MyRouteSettingsPage.xaml");
        }

        private void OnNavigationLicenseItemClick(object sender, RoutedEventArgs e)
        {
            // The core license page is chosen only when the license is global and the
            // partial-navigation feature is switched off; any other combination opens the regular
            // license page.
            var isCore = LicenseHelper.IsGlobalLicense(license) &&
                !FeatureSwitcher.IsEnabled(FeatureSwitcher.Feature.AllowPartiallyNavigation);

            var page = isCore ? "/Pages/NavigationLicenseCorePage.xaml" : "/Pages/NavigationLicensePage.xaml";
            
            NavigationHelper.Navigate(page);
        }

        /// <summary>
        /// Runs on every arrival, including a return from a subpage, so item texts reflect changes
        /// made there. The catalog subscription made here is removed in OnNavigatedFrom, which
        /// keeps one subscription per visit and no refreshes while the page is away.
        /// </summary>
        private void OnNavigatedTo(object sender, NavigationEventArgs e)
        {
            LoadListItemsState();

            // Restore scroll position if we are coming back from tombstoning.
            if (settingsPage.ComingBackFromTombstoning)
            {
                settingsPage.PageScrollableContainer.LoadStateFrom(settingsPage.PageState);
            }

            voice.CatalogDownloadFinished += OnVoiceCatalogDownloadFinished;
        }

        private void OnNavigatedFrom(object sender, NavigationEventArgs e)
        {
            // Saved on every departure so a position exists if the app is tombstoned while away;
            // OnNavigatedTo reads it back only when returning from tombstoning.
            settingsPage.PageScrollableContainer.SaveStateTo(settingsPage.PageState);
            voice.CatalogDownloadFinished -= OnVoiceCatalogDownloadFinished;
        }

        private void OnOrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            // Keeps the scroll container's orientation equal to the page's after each rotation.
            settingsPage.PageScrollableContainer.Orientation = e.Orientation;
        }

        /// <summary>
        /// Feature switches first decide which items to hide, then each item's state is loaded;
        /// each loader writes only its own item. Items are only ever collapsed here and never set
        /// visible again, so when a switch is on, the item's existing visibility is left as it is.
        /// </summary>
        private void LoadListItemsState()
        {
            bool offlineModeEnabled = FeatureSwitcher.IsEnabled(FeatureSwitcher.Feature.OfflineMode);
            bool speedLimitWarnerEnabled = FeatureSwitcher.IsEnabled(FeatureSwitcher.Feature.SpeedLimitWarner);
            bool routeSettingsModeEnabled = FeatureSwitcher.IsEnabled(FeatureSwitcher.Feature.RouteSettingsInSettings);    

            if (!offlineModeEnabled)
            {
                settingsPage.SetOnlineCheckBoxVisibility(Visibility.Collapsed);
            }

            if (!speedLimitWarnerEnabled)
            {
                settingsPage.SetSpeedLimitItemVisibility(Visibility.Collapsed);
            }

            if (!routeSettingsModeEnabled)
            {
                settingsPage.SetRouteSettingsItemVisbility(Visibility.Collapsed);
            }

            LoadSpeedLimitItemState();
            LoadNavigationVoiceItemState();
            LoadUnitsItemState();
            LoadRouteSettingsState();
            LoadGPSPowerSavingItemState();
            
            LoadMyRouteItemState();

            LoadNavigationLicenseItem();
            LoadOnlineState();
            LoadLocationItemState();
        }

        private void LoadSpeedLimitItemState()
        {
            // Only the on/off state appears in the subtitle; the speed offsets chosen on the speed
            // limit page are not shown here.
            string value = guidanceSettings.SpeedWarnerEnabled ? StringResources.wp7_drive_speed_limit_alert_on_subitem : StringResources.wp7_drive_speed_limit_alert_off_subitem;
            settingsPage.SetSpeedLimitItem(value);
        }

        private void LoadNavigationVoiceItemState()
        {
            // The voice id stored in guidance settings is looked up in the voice service, and a
            // null lookup result shows the "none" text instead of a description.
            IVoice navigationVoice = voice.GetVoiceById(guidanceSettings.NavigationVoice);

            string navigationVoiceValue = null;

            if (navigationVoice == null)
            {
                navigationVoiceValue = StringResources.wp7_drive_voice_none;
            }
            else
            {
                // Builds "language - type" from the localized parts, e.g. language "English" and
                // type "Female" give "English - Female".
                var navigationVoiceStringBuilder = new System.Text.StringBuilder();
                string language = VoiceHelper.GetLocalizedLanguage(navigationVoice);
                navigationVoiceStringBuilder.Append(language);

                navigationVoiceStringBuilder.Append(" - ");
                string type = VoiceHelper.GetLocalizedType(navigationVoice);
                navigationVoiceStringBuilder.Append(type);
                

                navigationVoiceValue = navigationVoiceStringBuilder.ToString();
            }

            settingsPage.SetVoiceItem(navigationVoiceValue);
        }

        private void LoadUnitsItemState()
        {
            string unitsValue = "";
            string imagePath = "";
            // Each known unit system picks a subtitle and an icon file; any other value leaves
            // both empty, so the subtitle is blank and the URI is just the icon folder.
            switch (appSettings.Unit)
            {
                case UnitSystem.Metric:
                    unitsValue = StringResources.wp7_drive_units_metric_subitem;
                    imagePath = "units_metric.png";
                    break;
                case UnitSystem.ImperialUK:
                    unitsValue = StringResources.wp7_drive_units_imperial_uk_subitem;
                    imagePath = "units_UK.png";
                    break;
                case UnitSystem.ImperialUS:
                    unitsValue = StringResources.wp7_drive_units_imperial_us_subitem;
                    imagePath = "units_US.png";
                    break;
            }

            var uri = GetImageUri(IMAGE_PATH + imagePath);
            settingsPage.SetUnitItem(unitsValue, uri);
        }

        private void LoadRouteSettingsState()
        {
            // Each allowed route option is appended with a trailing ", " in this fixed order, e.g.
            // with only ferries and tunnels allowed the text is "<ferries>, <tunnels>, " before
            // trimming.
            var routeSettings = ApplicationContext.Services.RouteSettings;
            string routeSettingsValue = string.Empty;
            if (routeSettings.AllowFerries)
            {
                routeSettingsValue += StringResources.wp7_drive_route_settings_ferries_item + ", ";
            }
            if (routeSettings.AllowMotorways)
            {
                routeSettingsValue += StringResources.wp7_drive_route_settings_motorways_item + ", ";
            }
            if (routeSettings.AllowRailFerries)
            {
                routeSettingsValue += StringResources.wp7_drive_route_settings_motorailtrains_item + ", ";
            }
            if (routeSettings.AllowTollRoads)
            {
                routeSettingsValue += StringResources.wp7_drive_route_settings_tollroads_item + ", ";
            }
            if (routeSettings.AllowTunnels)
            {
                routeSettingsValue += StringResources.wp7_drive_route_settings_tunnels_item + ", ";
            }
            if (routeSettings.AllowUnpavedRoads)
            {
                routeSettingsValue += StringResources.wp7_drive_route_settings_unpavedroads_item + ", ";
            }
            // Removes the final ", " (two characters); the length check stops Substring getting a
            // length of -2 when no option is allowed, and in that case the subtitle stays empty.
            if (routeSettingsValue.Length > 0)
            {
                routeSettingsValue = routeSettingsValue.Substring(0, routeSettingsValue.Length - 2);
            }
            settingsPage.SetRouteSettingsItem(routeSettingsValue);

        }

        private void LoadGPSPowerSavingItemState()
        {
            string value = appSettings.GPSPowerSavingEnabled ? StringResources.wp7_drive_GPS_power_saving_on_subitem : StringResources.wp7_drive_GPS_power_saving_off_subitem;

            settingsPage.SetGPSPowerSavingItem(value);                        
        }

        private void LoadMyRouteItemState()
        {
            string value = appSettings.MyRouteUserEnabled ? StringResources.WP_Drive_MyCommute_Activated : StringResources.WP_Drive_MyCommute_Deactivated;
            settingsPage.SetMyRouteItem(value);

            var myRouteAvailabilityMode = ApplicationContext.Services.MyRouteAvailability;

            // The item is shown only when the MyRoute availability service reports support.
            var visibility = (myRouteAvailabilityMode.IsSupported) ? Visibility.Visible : Visibility.Collapsed;
            settingsPage.SetMyRouteItemVisibility(visibility);

            // The item is disabled while the app is in MyRoute assistance mode and enabled
            // otherwise, on every arrival.
            settingsPage.SetMyRouteItemEnabled(!ApplicationModel.Instance.MyRouteAssistanceMode);
        }

        private void LoadNavigationLicenseItem()
        {
            // A global license shows one status text, and any other license shows the other.
            string value = LicenseHelper.IsGlobalLicense(license) ?
                StringResources.wp_drive_settings_NavigationLicense_text_5 :
                StringResources.wp_drive_settings_licence_status_1;

            settingsPage.SetNavigationLicenseItem(value);
        }

        /// <summary>
        /// Delegates to UpdateOnlineItem, which sets the subtitle and the icon from the same Online
        /// flag so the two always agree.
        /// </summary>
        private void LoadOnlineState()
        {
            UpdateOnlineItem();
        }

        private void LoadLocationItemState()
        {
            string value = appSettings.LocationEnabled ? StringResources.wp7_drive_location_turned_on_subitem : StringResources.wp7_drive_location_turned_off_subitem;
            settingsPage.SetLocationItem(value);
        }

        private void UpdateOnlineItem()
        {
            string value = appSettings.Online ? StringResources.wp7_drive_online_subitem : StringResources.wp7_drive_offline_subitem;
            string imageFileName = appSettings.Online ? "connection.png" : "connection_offline.png";
            var uri = GetImageUri(IMAGE_PATH + imageFileName);
            settingsPage.SetOnlineItem(value, uri);
        }

        /// <summary>
        /// Reloads just the voice subtitle, the one item whose text is looked up in the voice
        /// service.
        /// </summary>
        private void OnVoiceCatalogDownloadFinished(object sender, IInstallationEventArgs e)
        {
            LoadNavigationVoiceItemState();
        }

        private void ShowGoOnlineDialog(string message, Action action)
        {
            settingsPage.ShowGoOnlineDialog(message, action);
        }

        private void NavigateToVoiceListPage()
        {
            NavigationHelper.Navigate("/Pages/VoiceListPage.xaml");
        }

        private Uri GetImageUri(string path)
        {
            Uri uri = new Uri(path, UriKind.Relative);
            return uri;
        }
    }
}
