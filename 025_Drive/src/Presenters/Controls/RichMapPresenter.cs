using System;
using System.Device.Location;
using System.Windows;
using Drive.Controls.Interfaces;
using Drive.Presenters.Controls.Interfaces;
using Drive.Utils;
using Microsoft.Phone.Maps.Controls;
using Nokia.NMAA;

namespace Drive.Presenters.Controls
{
    /// <summary>
    /// Runs a page's map: its centre in the phone's coordinates (CenterChanged when it is moved), its
    /// tilt and the flat 2D mode, its viewport and where a place is on it; and the buttons over it
    /// that the page has (the compass, back to my position).
    /// </summary>
    public class RichMapPresenter : IRichMapPresenter
    {
        private const double TileSize = 256;

        private readonly IRichMap map;
        private readonly IBackToMyPositionPresenter backToMyPosition;
        private readonly ICompassButton compassButton;
        private bool force2DMode;

        public event EventHandler<MapCenterChangedEventArgs> CenterChanged;

        public RichMapPresenter(IRichMap map, IBackToMyPositionPresenter backToMyPosition = null, ICompassButton compassButton = null)
        {
            this.map = map;
            this.backToMyPosition = backToMyPosition;
            this.compassButton = compassButton;
        }

        public IRichMap Map
        {
            get { return map; }
        }

        public GeoCoordinate Center
        {
            get { return map.Center.ToSystemCoordinates(); }
            set
            {
                map.Center = value.ToNMAACoordinates();
                if (CenterChanged != null)
                    CenterChanged(this, new MapCenterChangedEventArgs());
            }
        }

        public double Pitch
        {
            get { return map.Pitch; }
        }

        /// <summary>While set, the map is kept flat (no tilt).</summary>
        public bool Force2DMode
        {
            get { return force2DMode; }
            set
            {
                force2DMode = value;
                if (value)
                    map.Pitch = 0;
            }
        }

        public Size Viewport
        {
            get { return map.Viewport; }
        }

        /// <summary>Where the place is in the map's viewport (the map's Mercator projection at its zoom, its centre in the middle).</summary>
        public Windows.Foundation.Point GeoToPixel(IGeoCoordinates coordinates)
        {
            double scale = TileSize * Math.Pow(2, map.ZoomLevel);
            Point place = Project(coordinates, scale);
            Point center = Project(map.Center, scale);
            return new Windows.Foundation.Point(place.X - center.X + Viewport.Width / 2, place.Y - center.Y + Viewport.Height / 2);
        }

        public void SetCompassButtonEnabled(bool enabled)
        {
            if (compassButton != null)
                compassButton.IsEnabled = enabled;
        }

        public void SlideOutBackToMyPosition(double duration)
        {
            if (backToMyPosition != null)
                backToMyPosition.SlideOut(duration);
        }

        private static Point Project(IGeoCoordinates coordinates, double scale)
        {
            double latitude = coordinates.Latitude * Math.PI / 180;
            return new Point((coordinates.Longitude + 180) / 360 * scale,
                (1 - Math.Log(Math.Tan(latitude) + 1 / Math.Cos(latitude)) / Math.PI) / 2 * scale);
        }
    }
}
