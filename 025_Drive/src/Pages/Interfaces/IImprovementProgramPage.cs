using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.Controls.Toolkit;
using Drive.FrameworkExtensions;
using Drive.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The page ImprovementProgramPage as its callers see it.
    /// </summary>
    public interface IImprovementProgramPage : Drive.FrameworkExtensions.IPage
    {
        event EventHandler<RoutedEventArgs> AnalyticsToggleSwitchClick;
        ScrollableContainer PageScrollableContainer { get; }
        bool AnalyticsEnabled { get; set; }
            event EventHandler<System.Windows.Input.GestureEventArgs> MoreInfoLinkTap;
            void ShowGoOnlineDialog(Action action);
    }
}
