// Stands in for the native engine Nokia.NMAA's map icons: an SVG image at a map position; nothing is drawn.
using Windows.Foundation;

namespace Nokia.NMAA
{
    public interface IMapIcon
    {
        string Svg { get; set; }
        Size IconSize { get; set; }
        Point AnchorPoint { get; set; }
        uint ZIndex { get; set; }
        bool Visible { get; set; }
        IGeoCoordinates Coordinates { get; set; }
    }

    public class MapIcon : IMapIcon
    {
        public static IMapIcon CreateMapIcon()
        {
            return new MapIcon();
        }

        public string Svg { get; set; }
        public Size IconSize { get; set; }
        public Point AnchorPoint { get; set; }
        public uint ZIndex { get; set; }
        public bool Visible { get; set; }
        public IGeoCoordinates Coordinates { get; set; }
    }
}
