using Drive.FrameworkExtensions;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The page DeviceAccessDeniedPage as its callers see it.
    /// </summary>
    public interface IDeviceAccessDeniedPage : Drive.FrameworkExtensions.IPage
    {
        event RoutedEventHandler UpgradeButtonClick;
        void SetMessageText(string message);
        void SetUpgradeButtonVisibility(bool isVisible);
    }
}
