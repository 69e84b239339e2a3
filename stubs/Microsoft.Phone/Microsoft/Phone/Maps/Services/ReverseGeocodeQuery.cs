// Stands in for the phone's Microsoft.Phone.Maps.Services.ReverseGeocodeQuery (Microsoft.Phone.Maps.dll).
// The map service's places are the file that PHONE_MAP_PLACES names, one place a line:
// "latitude,longitude|Neighborhood|District|City|County|Country" (fields may be empty), e.g.
// "52.3731,4.8922|||Amsterdam|North Holland|Netherlands". The place nearest the coordinate, within 25 km,
// answers; with none (or no file) the result is empty.
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Globalization;
using System.IO;
using System.Linq;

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

        internal override IList<MapLocation> Answer()
        {
            string file = Environment.GetEnvironmentVariable("PHONE_MAP_PLACES");
            if (string.IsNullOrEmpty(file) || !File.Exists(file) || GeoCoordinate == null || GeoCoordinate.IsUnknown) return EmptyResult();
            MapLocation nearest = File.ReadAllLines(file).Select(l => l.Split('|')).Where(f => f.Length == 6)
                .Select(f => new MapLocation
                {
                    GeoCoordinate = new GeoCoordinate(double.Parse(f[0].Split(',')[0], CultureInfo.InvariantCulture), double.Parse(f[0].Split(',')[1], CultureInfo.InvariantCulture)),
                    Information = new LocationInformation { Address = new MapAddress { Neighborhood = f[1].Trim(), District = f[2].Trim(), City = f[3].Trim(), County = f[4].Trim(), Country = f[5].Trim() } }
                })
                .Where(p => p.GeoCoordinate.GetDistanceTo(GeoCoordinate) <= 25000).OrderBy(p => p.GeoCoordinate.GetDistanceTo(GeoCoordinate)).FirstOrDefault();
            return nearest == null ? EmptyResult() : new List<MapLocation> { nearest };
        }
    }
}
