using Drive.Common;
using Drive.Controls;
using Drive.Controls.Toolkit;
using Drive.FrameworkExtensions;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Drive.Controls.Interfaces
{
    /// <summary>
    /// The control MyRouteDashboardItem as its callers see it.
    /// </summary>
    public interface IMyRouteDashboardItem
    {
        TimeSpan LastEstimatedTime { get; set; }
        MyRouteDashboardItemSize ItemSize { get; set; }
        MyRouteDashboardItemState ItemState { get; set; }
        string DestinationName { get; set; }
        string TrackName { get; set; }
        string EstimationValue { get; set; }
        string EstimationUnit { get; set; }
        Brush ForegroundBrush { get; set; }
        Brush BackgroundBrush { get; set; }
        bool IsDayColor { get; set; }
        bool IsPrimary { get; set; }
            event EventHandler<EventArgs> NewTrackButtonClick;
        uint TrackId { get; set; }
    }
}
