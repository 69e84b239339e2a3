using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Drive.Controls.Interfaces;
using Nokia.NMAA;

namespace Drive.Controls
{
    /// <summary>
    /// The app's map: the engine's map (RawMapControl) with the routes and the picked place on it,
    /// and the buttons over it. The engine's map is drawn by the engine; the control keeps its centre,
    /// zoom, tilt and heading, and shows them in its text (MapState) for the host.
    /// </summary>
    public class RichMap : Grid, IRichMap
    {
        private readonly Grid rawMap = new Grid { Name = "RawMap" };
        private readonly TextBlock state = new TextBlock { Name = "MapState" };
        private readonly List<IRoute> routes = new List<IRoute>();
        private IGeoCoordinates center;
        private IGeoCoordinates pickedPoint;
        private double zoomLevel = 14;
        private Size viewport;

        public event EventHandler<PickFromMapEventArgs> MapHold;

        public RichMap()
        {
            Children.Add(rawMap);
            Children.Add(state);
            Update();
        }

        public FrameworkElement RawMapControl { get { return rawMap; } }

        public Size Viewport { get { return viewport.Width > 0 ? viewport : new Size(480, 800); } }

        public IGeoCoordinates Center { get { return center; } set { center = value; Update(); } }
        public double ZoomLevel { get { return zoomLevel; } set { zoomLevel = value; Update(); } }
        public double Pitch { get; set; }
        public double Heading { get; set; }
        public IList<IRoute> Routes { get { return routes; } }

        public void SetViewport(Rect visibleViewport, Size mapSize, bool animate, double animationDuration)
        {
            viewport = new Size(visibleViewport.Width, visibleViewport.Height);
        }

        /// <summary>Shows or hides the buttons over the map (every child but the map and its state).</summary>
        public void SetMapControlsVisibility(bool visible)
        {
            foreach (var child in Children.OfType<UIElement>().Where(c => c != rawMap && c != state))
                child.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }

        public void ShowPickedPoint(IGeoCoordinates position)
        {
            pickedPoint = position;
            Update();
        }

        /// <summary>A hold on the map at the given place (the map's touch handling reports it).</summary>
        public void Hold(IGeoCoordinates position)
        {
            if (MapHold != null)
                MapHold(this, new PickFromMapEventArgs(position));
        }

        private void Update()
        {
            state.Text = center == null ? "" : string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.#####},{1:0.#####} zoom {2}{3}{4}",
                center.Latitude, center.Longitude, zoomLevel, routes.Count > 0 ? " route " + Math.Round(routes[0].Length) + " m" : "",
                pickedPoint == null ? "" : string.Format(System.Globalization.CultureInfo.InvariantCulture, " picked {0:0.#####},{1:0.#####}", pickedPoint.Latitude, pickedPoint.Longitude));
        }
    }
}
