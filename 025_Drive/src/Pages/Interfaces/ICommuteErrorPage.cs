using Drive.Common.Assets.i18n;
using Drive.FrameworkExtensions;
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The page CommuteErrorPage as its callers see it.
    /// </summary>
    public interface ICommuteErrorPage : Drive.FrameworkExtensions.IPage
    {
        event EventHandler DeviceOfflineLinkClick;
        event EventHandler LocationSettingsLinkClick;
        event RoutedEventHandler GoOnlineButtonClick;
        event RoutedEventHandler EnableMyRouteButtonClick;
        event RoutedEventHandler EnableGPSButtonClick;
        void SetupNotSupportedState();
        void SetupDeviceOfflineState();
        void SetupGPSDeviceDisabledState();
        void SetupGPSApplicationDisabledState();
        void SetupApplicationOfflineState();
        void SetupMyRouteDisabledState();
    }
}
