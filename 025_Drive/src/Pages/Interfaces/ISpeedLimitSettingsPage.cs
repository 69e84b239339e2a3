using System;
using System.Windows;
using System.Windows.Documents;
using Drive.Controls;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The speed limit warning settings: on or off, with sound, and the margins over the limit.
    /// </summary>
    public interface ISpeedLimitSettingsPage : Drive.FrameworkExtensions.IPage
    {
        event RoutedEventHandler EnabledItemClick;
        event RoutedEventHandler AudioEnabledItemClick;
        event RoutedPropertyChangedEventHandler<double> LowSpeedSliderValueChange;
        event RoutedPropertyChangedEventHandler<double> HighSpeedSliderValueChange;
        bool SpeedWarnerEnabled { get; set; }
        bool AudioEnabled { get; set; }
        double LowSpeed { get; set; }
        double HighSpeed { get; set; }
        double LowSpeedMaximum { get; set; }
        double HighSpeedMaximum { get; set; }
        string LowSpeedValueFormat { get; set; }
        string HighSpeedValueFormat { get; set; }
        string LowSpeedTitle { get; set; }
        string HighSpeedTitle { get; set; }
    }
}
