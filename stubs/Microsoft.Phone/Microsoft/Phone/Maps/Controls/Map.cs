// Stands in for the phone's Microsoft.Phone.Maps.Controls.Map (Microsoft.Phone.Maps.dll): no tiles are drawn;
// the map keeps its centre, zoom level, layers and elements, and converts between view points and
// coordinates with the usual web Mercator projection (256 pixels for the world at zoom level 0).
using System;
using System.Collections.ObjectModel;
using System.Device.Location;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Maps.Controls
{
    public sealed class Map : Control
    {
        public static readonly DependencyProperty CenterProperty =
            DependencyProperty.Register("Center", typeof(GeoCoordinate), typeof(Map), new PropertyMetadata(new GeoCoordinate(0, 0), OnCenterChanged));

        public static readonly DependencyProperty ZoomLevelProperty =
            DependencyProperty.Register("ZoomLevel", typeof(double), typeof(Map), new PropertyMetadata(1.0, OnZoomLevelChanged));

        public static readonly DependencyProperty CartographicModeProperty =
            DependencyProperty.Register("CartographicMode", typeof(MapCartographicMode), typeof(Map), new PropertyMetadata(MapCartographicMode.Road));

        private readonly Collection<MapLayer> layers = new Collection<MapLayer>();
        private readonly Collection<MapElement> mapElements = new Collection<MapElement>();

        public event EventHandler<MapCenterChangedEventArgs> CenterChanged;

        public event EventHandler<MapZoomLevelChangedEventArgs> ZoomLevelChanged;

        public GeoCoordinate Center
        {
            get { return (GeoCoordinate)GetValue(CenterProperty); }
            set { SetValue(CenterProperty, value); }
        }

        public double ZoomLevel
        {
            get { return (double)GetValue(ZoomLevelProperty); }
            set { SetValue(ZoomLevelProperty, Math.Max(1.0, Math.Min(20.0, value))); }
        }

        public MapCartographicMode CartographicMode
        {
            get { return (MapCartographicMode)GetValue(CartographicModeProperty); }
            set { SetValue(CartographicModeProperty, value); }
        }

        public Collection<MapLayer> Layers
        {
            get { return layers; }
        }

        public Collection<MapElement> MapElements
        {
            get { return mapElements; }
        }

        public void SetView(GeoCoordinate center, double zoomLevel)
        {
            SetView(center, zoomLevel, MapAnimationKind.None);
        }

        public void SetView(GeoCoordinate center, double zoomLevel, MapAnimationKind animationKind)
        {
            ZoomLevel = zoomLevel;
            Center = center;
        }

        public void SetView(LocationRectangle boundingRectangle)
        {
            SetView(boundingRectangle, new Thickness());
        }

        // Centres the rectangle and takes the largest zoom level at which it fits the view less the margin.
        public void SetView(LocationRectangle boundingRectangle, Thickness margin)
        {
            double width = Math.Max(1.0, ViewWidth - margin.Left - margin.Right);
            double height = Math.Max(1.0, ViewHeight - margin.Top - margin.Bottom);
            double spanX = Math.Abs(ToWorldX(boundingRectangle.East) - ToWorldX(boundingRectangle.West));
            double spanY = Math.Abs(ToWorldY(boundingRectangle.South) - ToWorldY(boundingRectangle.North));
            double zoomX = spanX > 0 ? Math.Log(width / spanX, 2) : 20.0;
            double zoomY = spanY > 0 ? Math.Log(height / spanY, 2) : 20.0;
            SetView(boundingRectangle.Center, Math.Min(zoomX, zoomY));
        }

        public GeoCoordinate ConvertViewportPointToGeoCoordinate(Point viewportPoint)
        {
            double scale = Math.Pow(2, ZoomLevel);
            double x = ToWorldX(Center.Longitude) + (viewportPoint.X - ViewWidth / 2) / scale;
            double y = ToWorldY(Center.Latitude) + (viewportPoint.Y - ViewHeight / 2) / scale;
            double longitude = x / 256.0 * 360.0 - 180.0;
            double latitude = Math.Atan(Math.Sinh(Math.PI * (1 - 2 * y / 256.0))) * 180.0 / Math.PI;
            return new GeoCoordinate(Math.Max(-90, Math.Min(90, latitude)), Math.Max(-180, Math.Min(180, longitude)));
        }

        public Point ConvertGeoCoordinateToViewportPoint(GeoCoordinate geoCoordinate)
        {
            double scale = Math.Pow(2, ZoomLevel);
            return new Point(
                (ToWorldX(geoCoordinate.Longitude) - ToWorldX(Center.Longitude)) * scale + ViewWidth / 2,
                (ToWorldY(geoCoordinate.Latitude) - ToWorldY(Center.Latitude)) * scale + ViewHeight / 2);
        }

        // The view's size: the element's set size, else the phone's screen (480 x 800).
        private double ViewWidth
        {
            get { return double.IsNaN(Width) || Width <= 0 ? 480.0 : Width; }
        }

        private double ViewHeight
        {
            get { return double.IsNaN(Height) || Height <= 0 ? 800.0 : Height; }
        }

        private static double ToWorldX(double longitude)
        {
            return (longitude + 180.0) / 360.0 * 256.0;
        }

        private static double ToWorldY(double latitude)
        {
            double sin = Math.Sin(Math.Max(-85.05112878, Math.Min(85.05112878, latitude)) * Math.PI / 180.0);
            return (0.5 - Math.Log((1 + sin) / (1 - sin)) / (4 * Math.PI)) * 256.0;
        }

        private static void OnCenterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Map map = (Map)d;
            EventHandler<MapCenterChangedEventArgs> handler = map.CenterChanged;
            if (handler != null)
            {
                handler(map, new MapCenterChangedEventArgs());
            }
        }

        private static void OnZoomLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Map map = (Map)d;
            EventHandler<MapZoomLevelChangedEventArgs> handler = map.ZoomLevelChanged;
            if (handler != null)
            {
                handler(map, new MapZoomLevelChangedEventArgs());
            }
        }
    }
}
