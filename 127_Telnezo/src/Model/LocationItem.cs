using System.Device.Location;

namespace Telnezo.Model
{
    /// <summary>A place that a video may be tagged with: where it is, and its two lines of address.</summary>
    public class LocationItem
    {
        public GeoCoordinate Coordinate { get; set; }
        public string Line1 { get; set; }
        public string Line2 { get; set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Line2) ? Line1 : Line1 + ", " + Line2;
        }
    }
}
