using Drive.FrameworkExtensions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Drive.Controls.Interfaces
{
    /// <summary>
    /// The control CommutePivotItemContent as its callers see it.
    /// </summary>
    public interface ICommutePivotItemContent
    {
        IList<ITrackListItem> TrackListItems { get; set; }
        string CommuteAddress { get; set; }
        string TrafficUpdateInfo { set; }
        void InitializeComponent();
    }
}
