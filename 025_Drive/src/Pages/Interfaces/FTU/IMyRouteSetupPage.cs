using Drive.Common.Assets.i18n;
using Drive.FrameworkExtensions;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Drive.Pages.Interfaces.FTU
{
    /// <summary>
    /// The page MyRouteSetupPage as its callers see it.
    /// </summary>
    public interface IMyRouteSetupPage : Drive.FrameworkExtensions.IPage
    {
        event RoutedEventHandler SetupFirstCommuteButtonClick;
        event RoutedEventHandler FinishButtonClick;
        string PageTitle { set; }
        string CloudInfoText { set; }
    }
}
