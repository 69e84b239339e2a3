// Stands in for the phone's Microsoft.Phone.Maps.Controls.LocationRectangle (Microsoft.Phone.Maps.dll): a
// rectangle of latitudes and longitudes.
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Linq;

namespace Microsoft.Phone.Maps.Controls
{
    public class LocationRectangle
    {
        public LocationRectangle()
        {
        }

        public LocationRectangle(double north, double west, double south, double east)
        {
            North = north;
            West = west;
            South = south;
            East = east;
        }

        public LocationRectangle(GeoCoordinate center, double width, double height)
            : this(center.Latitude + height / 2, center.Longitude - width / 2, center.Latitude - height / 2, center.Longitude + width / 2)
        {
        }

        public double North { get; set; }

        public double West { get; set; }

        public double South { get; set; }

        public double East { get; set; }

        public double WidthInDegrees
        {
            get { return East - West; }
        }

        public double HeightInDegrees
        {
            get { return North - South; }
        }

        public GeoCoordinate Center
        {
            get { return new GeoCoordinate((North + South) / 2, (West + East) / 2); }
        }

        public static LocationRectangle CreateBoundingRectangle(IEnumerable<GeoCoordinate> locations)
        {
            List<GeoCoordinate> all = locations.ToList();
            if (all.Count == 0)
            {
                throw new ArgumentException("At least one location is needed.", "locations");
            }
            return new LocationRectangle(all.Max(l => l.Latitude), all.Min(l => l.Longitude), all.Min(l => l.Latitude), all.Max(l => l.Longitude));
        }

        public static LocationRectangle CreateBoundingRectangle(params GeoCoordinate[] locations)
        {
            return CreateBoundingRectangle((IEnumerable<GeoCoordinate>)locations);
        }
    }
}
