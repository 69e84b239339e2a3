using Drive.FrameworkExtensions;
using Drive.Services.Interfaces;
using Microsoft.Phone.Controls;
using System;
using System.Windows;

namespace Drive.Pages.MapOptions.Interfaces
{
    /// <summary>
    /// The page MapColorsSettingsPage as its callers see it.
    /// </summary>
    public interface IMapColorsSettingsPage : Drive.FrameworkExtensions.IPage
    {
        event RoutedEventHandler DayModeClicked;
        event RoutedEventHandler NightModeClicked;
        void SetCurrentValue(DayNightModes dayNightModes);
            event RoutedEventHandler AutoModeClicked;
    }
}
