using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.Controls.Interfaces;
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
    /// The page NoticesPage as its callers see it.
    /// </summary>
    public interface INoticesPage : Drive.FrameworkExtensions.IPage
    {
        event RoutedEventHandler SuppliersClick;
        event RoutedEventHandler OpenSourceClick;
        ScrollableContainer PageScrollableContainer { get; }
            void ShowGoOnlineDialog(Action proceedAction);
    }
}
