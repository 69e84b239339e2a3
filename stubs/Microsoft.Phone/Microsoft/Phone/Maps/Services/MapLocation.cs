// Stands in for the phone's Microsoft.Phone.Maps.Services.MapLocation (Microsoft.Phone.Maps.dll).
using System.Device.Location;

namespace Microsoft.Phone.Maps.Services
{
    public sealed class MapLocation
    {
        public GeoCoordinate GeoCoordinate { get; internal set; }

        public LocationInformation Information { get; internal set; }
    }
}
