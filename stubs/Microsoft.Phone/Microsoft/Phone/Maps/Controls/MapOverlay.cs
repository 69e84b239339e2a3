// Stands in for the phone's Microsoft.Phone.Maps.Controls.MapOverlay (Microsoft.Phone.Maps.dll): content
// placed at a coordinate on the map.
using System.Device.Location;
using System.Windows;

namespace Microsoft.Phone.Maps.Controls
{
    public sealed class MapOverlay : DependencyObject
    {
        public object Content { get; set; }

        public GeoCoordinate GeoCoordinate { get; set; }

        public Point PositionOrigin { get; set; }
    }
}
