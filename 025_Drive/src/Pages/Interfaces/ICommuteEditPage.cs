using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Drive.Utils;
using Microsoft.Phone.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The page CommuteEditPage as its callers see it.
    /// </summary>
    public interface ICommuteEditPage : Drive.FrameworkExtensions.IPage
    {
        event RoutedEventHandler FromButtonClick;
        event RoutedEventHandler WhenButtonClick;
        event RoutedEventHandler SaveButtonClick;
        event RoutedEventHandler DeleteButtonClick;
        event RoutedEventHandler CancelButtonClick;
        bool IsSaveButtonEnabled { get; set; }
        event RoutedEventHandler PinToStartButtonClick;
        bool ShowCommuteCreationProgress { get; set; }
        void ApplyEditState (string title);
        void ApplyPinToStartState (MyRouteMenuTileInfo tileInfo);
        void UpdateItems (CommuteEditInfo commuteEditInfo);
            event RoutedEventHandler ToButtonClick;
        string PageTitleText { set; }
    }
}
