// Stands in for the phone's Microsoft.Phone.Maps.Services.GeocodeQuery (Microsoft.Phone.Maps.dll).
using System.Collections.Generic;
using System.Device.Location;

namespace Microsoft.Phone.Maps.Services
{
    public sealed class GeocodeQuery : Query<IList<MapLocation>>
    {
        public string SearchTerm { get; set; }

        public GeoCoordinate GeoCoordinate { get; set; }

        internal override string Describe()
        {
            return " " + SearchTerm;
        }

        internal override IList<MapLocation> EmptyResult()
        {
            return new List<MapLocation>();
        }
    }
}
