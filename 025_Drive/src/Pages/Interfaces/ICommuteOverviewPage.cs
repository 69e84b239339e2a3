using Drive.Controls;
using Drive.Controls.Interfaces;
using Drive.FrameworkExtensions;
using Drive.Utils;
using Microsoft.Phone.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The page CommuteOverviewPage as its callers see it.
    /// </summary>
    public interface ICommuteOverviewPage : Drive.FrameworkExtensions.IPage
    {
        IRichMap MapControl { get; }
        TrackBrowser TrackBrowserControl { get; }
        string TrafficUpdateInfo { set; }
        void SlideInTrackBrowser();
        void SlideOutTrackBrowser();
    }
}
