using Drive.Controls;
using Drive.Controls.Interfaces;
using Drive.FrameworkExtensions;
using System;
using System.Windows;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The page RoutePlannerPage as its callers see it.
    /// </summary>
    public interface IRoutePlannerPage : Drive.FrameworkExtensions.IPage
    {
        IRichMap MapControl { get; }
            Visibility Visibility { get; set; }
        void UpdateLayout();
            RoutePlannerPanel RoutePlanner { get; }
    }
}
