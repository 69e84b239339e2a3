using Drive.Controls;
using Drive.FrameworkExtensions;
using System;
using System.Windows;

namespace Drive.Pages.Interfaces.FTU
{
    /// <summary>
    /// The page MyRoutePinToStartPage as its callers see it.
    /// </summary>
    public interface IMyRoutePinToStartPage : Drive.FrameworkExtensions.IPage
    {
        event RoutedEventHandler PinToStartButtonClick;
        string PageTitle { set; }
        MenuTile FakeMenuTile { get; }
    }
}
