using System;
using System.Collections.Generic;
using System.Windows;
using Drive.Controls;

namespace Drive.Controls.Interfaces
{
    /// <summary>
    /// The route planner's panel over the map: the destinations to choose from.
    /// </summary>
    public interface IRoutePlannerPanel
    {
        Visibility Visibility { get; set; }
        bool IsMaximized { get; }
        DestinationsBrowser DestinationsBrowser { get; }
        void SetMaximizedState(bool maximized, bool animate, double animationDuration);
        void LoadStateFrom(IDictionary<string, object> state);
        void SaveStateTo(IDictionary<string, object> state);
        IRichMap Map { get; }
        System.Windows.Controls.TextBlock DestinationTitle { get; }
        System.Windows.Controls.TextBlock DestinationSubTitle { get; }
        System.Windows.Controls.TextBlock RouteSummary { get; }
        System.Windows.Controls.Button StartButton { get; }
        System.Windows.Controls.Button DirectionsButton { get; }
    }
}
