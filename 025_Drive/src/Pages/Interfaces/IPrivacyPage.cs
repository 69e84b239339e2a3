using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.Controls.Interfaces;
using Drive.FrameworkExtensions;
using Drive.Services;
using Drive.Utils;
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The page PrivacyPage as its callers see it.
    /// </summary>
    public interface IPrivacyPage : Drive.FrameworkExtensions.IPage
    {
        event RoutedEventHandler PrivacyClick;
        event EventHandler<GestureEventArgs> YourPrivacyTap;
        ScrollableContainer PageScrollableContainer { get; }
            void ShowGoOnlineDialog(Action proceedAction);
    }
}
