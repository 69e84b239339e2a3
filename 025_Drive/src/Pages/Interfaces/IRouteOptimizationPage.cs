using Drive.Controls;
using Drive.FrameworkExtensions;
using Drive.Presenters.Pages.Interfaces;
using Microsoft.Phone.Controls;
using System;
using System.Windows;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The page RouteOptimizationPage as its callers see it.
    /// </summary>
    public interface IRouteOptimizationPage : Drive.FrameworkExtensions.IPage
    {
        void CheckShortestItem();
        void CheckEconomicItem();
            ScrollableContainer PageScrollableContainer { get; }
        void CheckFastestItem();
    }
}
