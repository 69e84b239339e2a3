using Drive.Controls;
using Drive.FrameworkExtensions;
using Drive.Utils;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The page SettingsPage as its callers see it.
    /// </summary>
    public interface ISettingsPage : Drive.FrameworkExtensions.IPage
    {
        event RoutedEventHandler SpeedLimitItemClick;
        event RoutedEventHandler VoiceItemClick;
        event RoutedEventHandler UnitsItemClick;
        event RoutedEventHandler RouteSettingsItemClick;
        event RoutedEventHandler MapOptionsItemClick;
        event RoutedEventHandler ClearHistoryItemClick;
        event RoutedEventHandler GPSPowerSavingItemClick;
        event RoutedEventHandler MyRouteItemClick;
        event RoutedEventHandler NavigationLicenseItemClick;
        event RoutedEventHandler OnlineItemClick;
        event RoutedEventHandler LocationItemClick;
        ScrollableContainer PageScrollableContainer { get; }
        void SetSpeedLimitItem(string subtitle);
        void SetVoiceItem(string subtitle);
        void SetUnitItem(string subtitle, Uri iconSource);
        void SetRouteSettingsItem(string subtitle);
        void SetLocationItem(string subtitle);
        void SetGPSPowerSavingItem(string subtitle);
        void SetMyRouteItem(string subtitle);
        void SetMyRouteItemVisibility(Visibility visibility);
        void SetMyRouteItemEnabled(Boolean isEnabled);
        void SetNavigationLicenseItem(string subtitle);
        void SetOnlineItem(string subtitle, Uri iconSource);
        void SetOnlineCheckBoxVisibility(Visibility visibility);
        void SetSpeedLimitItemVisibility(Visibility visibility);
        void SetRouteSettingsItemVisbility(Visibility visibility);
        void ShowGoOnlineDialog(string message, Action action);
    }
}
