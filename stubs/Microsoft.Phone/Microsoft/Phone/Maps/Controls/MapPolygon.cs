// Stands in for the phone's Microsoft.Phone.Maps.Controls.MapPolygon (Microsoft.Phone.Maps.dll): a shape on
// the map, kept as its path and colours; nothing is drawn.
using System.Windows.Media;

namespace Microsoft.Phone.Maps.Controls
{
    public sealed class MapPolygon : MapElement
    {
        public MapPolygon()
        {
            Path = new GeoCoordinateCollection();
        }

        public GeoCoordinateCollection Path { get; set; }

        public Color FillColor { get; set; }

        public Color StrokeColor { get; set; }

        public double StrokeThickness { get; set; }

        public bool StrokeDashed { get; set; }
    }
}
