using Drive.Controls;
using Drive.Controls.Toolkit;
using Drive.FrameworkExtensions;
using Microsoft.Phone.Controls;
using System;
using System.Windows;
using System.Windows.Resources;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The page GPSPowerSavingPage as its callers see it.
    /// </summary>
    public interface IGPSPowerSavingPage : Drive.FrameworkExtensions.IPage
    {
        event EventHandler<RoutedEventArgs> GPSPowerSavingItemClick;
        ScrollableContainer PageScrollableContainer { get; }
        string GPSPowerSavingSwitchSubtitle { set; }
        string PageExplanationText { set; }
        bool? GPSPowerSavingItemValue { get; set; }
    }
}
