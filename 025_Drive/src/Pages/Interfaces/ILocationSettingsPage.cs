using System;
using System.Windows;
using System.Windows.Documents;
using Drive.Controls;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// Whether the app may use the phone's location.
    /// </summary>
    public interface ILocationSettingsPage : Drive.FrameworkExtensions.IPage
    {
        event EventHandler<RoutedEventArgs> LocationItemClick;
        event EventHandler<System.Windows.Input.GestureEventArgs> PrivacyPolicyTap;
        bool IsLocationOn { get; set; }
    }
}
