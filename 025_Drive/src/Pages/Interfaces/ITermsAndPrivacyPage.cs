using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.Controls.Interfaces;
using Drive.FrameworkExtensions;
using Drive.Utils;
using Microsoft.Phone.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The page TermsAndPrivacyPage as its callers see it.
    /// </summary>
    public interface ITermsAndPrivacyPage : Drive.FrameworkExtensions.IPage
    {
        event RoutedEventHandler TermsClick;
        event RoutedEventHandler PrivacyClick;
        event RoutedEventHandler NoticesClick;
        ScrollableContainer PageScrollableContainer { get; }
        void ShowGoOnlineDialog(Action proceedAction);
    }
}
