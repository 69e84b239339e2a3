using Drive.Controls;
using Drive.FrameworkExtensions;
using Microsoft.Phone.Controls;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The page RouteSettingsPage as its callers see it.
    /// </summary>
    public interface IRouteSettingsPage : Drive.FrameworkExtensions.IPage
    {
        CheckBoxListItem TollRoadsControl { get; }
        CheckBoxListItem FerriesControl { get; }
        CheckBoxListItem TunnelsControl { get; }
        CheckBoxListItem RailFerriesControl { get; }
        CheckBoxListItem UnpavedRoadsControl { get; }
        ListItem OptimizationControl { get; }
        System.Windows.Controls.CheckBox SaveAsDefaultsControl { get; }
            CheckBoxListItem MotorwaysControl { get; }
    }
}
