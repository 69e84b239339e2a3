using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.Entities;
using Drive.Services;
using System;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The object MyRouteSettingsPage as its callers see it.
    /// </summary>
    public interface IMyRouteSettingsPage : Drive.FrameworkExtensions.IPage
    {
        event EventHandler<System.Windows.RoutedEventArgs> AutoSyncItemClick;
        string UserUserEnabledExplanationText { set; }
        bool? UserEnabledItemValue { get; set; }
        bool IsAutoSyncEnabled { set; }
        bool IsSignedIn { set; }
        ScrollableContainer PageScrollableContainer { get; }
                event EventHandler PinToStartLinkTap;
        event EventHandler<System.Windows.RoutedEventArgs> UserEnabledItemClick;
        string UserEnabledStateText { set; }
        void SetupPinToStartLink(bool isPinnedToStart);
    }
}
