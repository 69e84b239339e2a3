using Drive.Controls;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Microsoft.Phone.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The page UnitsSettingsPage as its callers see it.
    /// </summary>
    public interface IUnitsSettingsPage : Drive.FrameworkExtensions.IPage
    {
        event RoutedEventHandler MetricClicked;
        event RoutedEventHandler ImpUkClicked;
        event RoutedEventHandler ImpUsClicked;
        void SetCurrentValue(UnitSystem unit);
        void UpdateImpUsItem(bool isEnabled, string subtitle);
    }
}
