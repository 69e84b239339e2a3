using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Drive.Controls.Interfaces;
using Drive.Pages.Interfaces;

namespace Drive.Controls
{
    /// <summary>
    /// The route planner's panel over the map: the chosen destination, the planned route's length and
    /// time, and the buttons to drive it or to read its directions. Maximized it covers the map.
    /// </summary>
    public class RoutePlannerPanel : StackPanel, IRoutePlannerPanel
    {
        private const string MaximizedKey = "RoutePlannerPanel.IsMaximized";

        public RoutePlannerPanel()
        {
            DestinationsBrowser = new DestinationsBrowser { Name = "DestinationsList" };
            DestinationTitle = new TextBlock { Name = "DestinationTitle" };
            DestinationSubTitle = new TextBlock { Name = "DestinationSubTitle" };
            RouteSummary = new TextBlock { Name = "RouteSummary" };
            StartButton = new Button { Name = "StartButton" };
            DirectionsButton = new Button { Name = "DirectionsButton" };
            foreach (UIElement e in new UIElement[] { DestinationsBrowser, DestinationTitle, DestinationSubTitle, RouteSummary, StartButton, DirectionsButton })
                Children.Add(e);
        }

        public IRichMap Map { get; set; }
        public IRoutePlannerPage ParentPage { get; set; }
        public DestinationsBrowser DestinationsBrowser { get; private set; }
        public TextBlock DestinationTitle { get; private set; }
        public TextBlock DestinationSubTitle { get; private set; }
        public TextBlock RouteSummary { get; private set; }
        public Button StartButton { get; private set; }
        public Button DirectionsButton { get; private set; }
        public bool IsMaximized { get; private set; }

        public void SetMaximizedState(bool maximized, bool animate, double animationDuration)
        {
            IsMaximized = maximized;
            if (Map != null)
                Map.SetMapControlsVisibility(!maximized);
        }

        public void LoadStateFrom(IDictionary<string, object> state)
        {
            object maximized;
            if (state.TryGetValue(MaximizedKey, out maximized) && maximized is bool)
                SetMaximizedState((bool)maximized, false, 0);
        }

        public void SaveStateTo(IDictionary<string, object> state)
        {
            state[MaximizedKey] = IsMaximized;
        }
    }
}
