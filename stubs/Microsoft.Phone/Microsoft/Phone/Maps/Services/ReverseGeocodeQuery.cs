// Stands in for the phone's Microsoft.Phone.Maps.Services.ReverseGeocodeQuery (Microsoft.Phone.Maps.dll).
using System.Collections.Generic;
using System.Device.Location;

namespace Microsoft.Phone.Maps.Services
{
    public sealed class ReverseGeocodeQuery : Query<IList<MapLocation>>
    {
        public GeoCoordinate GeoCoordinate { get; set; }

        internal override string Describe()
        {
            return " " + GeoCoordinate;
        }

        internal override IList<MapLocation> EmptyResult()
        {
            return new List<MapLocation>();
        }
    }
}
