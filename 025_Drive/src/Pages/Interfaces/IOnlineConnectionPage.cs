using Drive.Controls;
using Drive.Controls.Toolkit;
using Drive.FrameworkExtensions;
using Microsoft.Phone.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The page OnlineConnectionPage as its callers see it.
    /// </summary>
    public interface IOnlineConnectionPage : Drive.FrameworkExtensions.IPage
    {
        event EventHandler<RoutedEventArgs> OnlineConnectionItemClick;
        ScrollableContainer PageScrollableContainer { get; }
        string OnlineConnectionSwitchSubtitle { set; }
        string PageExplanationText { set; }
        bool? OnlineConnectionItemValue { get; set; }
    }
}
