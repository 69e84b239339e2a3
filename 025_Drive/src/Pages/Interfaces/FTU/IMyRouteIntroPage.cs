using Drive.FrameworkExtensions;
using Microsoft.Phone.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Drive.Pages.Interfaces.FTU
{
    /// <summary>
    /// The page MyRouteIntroPage as its callers see it.
    /// </summary>
    public interface IMyRouteIntroPage : Drive.FrameworkExtensions.IPage
    {
        void GoToState(MyRouteIntroState introState, bool wihtoutAnimation = false);
        string PageTitle { set; }
        event RoutedEventHandler NextButtonClick;
    }
}
