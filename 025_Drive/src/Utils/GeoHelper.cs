using System;
using System.Device.Location;
using Nokia.NMAA;

namespace Drive.Utils
{
    /// <summary>
    /// Distances, bearings and conversions between the phone's and the engine's coordinates.
    /// </summary>
    public static class GeoHelper
    {
        private const double EarthRadius = 6371000;
        private const double Epsilon = 1e-6;

        public static IGeoCoordinates ToNMAACoordinates(this GeoCoordinate coordinate)
        {
            if (coordinate == null) return null;
            return new GeoCoordinates(coordinate.Latitude, coordinate.Longitude)
            {
                Altitude = double.IsNaN(coordinate.Altitude) ? 0 : coordinate.Altitude,
                Course = double.IsNaN(coordinate.Course) ? 0 : coordinate.Course,
                Speed = double.IsNaN(coordinate.Speed) ? 0 : coordinate.Speed
            };
        }

        public static GeoCoordinate ToSystemCoordinates(this IGeoCoordinates coordinates)
        {
            if (coordinates == null) return null;
            return new GeoCoordinate(coordinates.Latitude, coordinates.Longitude) { Course = coordinates.Course, Speed = coordinates.Speed };
        }

        public static bool IsValidCoordinatePair(double latitude, double longitude)
        {
            return latitude >= -90 && latitude <= 90 && longitude >= -180 && longitude <= 180;
        }

        /// <summary>True when both points are within a millionth of a degree of each other.</summary>
        public static bool SimpleGeoCoordinatesEqual(IGeoCoordinates a, IGeoCoordinates b)
        {
            if (a == null || b == null) return a == b;
            return Math.Abs(a.Latitude - b.Latitude) < Epsilon && Math.Abs(a.Longitude - b.Longitude) < Epsilon;
        }

        /// <summary>Great-circle distance in metres.</summary>
        public static double GetPreciseDistanceBetween(IGeoCoordinates a, IGeoCoordinates b)
        {
            double lat1 = Rad(a.Latitude), lat2 = Rad(b.Latitude), dLat = lat2 - lat1, dLon = Rad(b.Longitude - a.Longitude);
            double h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 2 * EarthRadius * Math.Asin(Math.Min(1, Math.Sqrt(h)));
        }

        /// <summary>The distance in metres with the points' altitudes taken in.</summary>
        public static double GetMostPreciseDistanceBetween(IGeoCoordinates a, IGeoCoordinates b)
        {
            double flat = GetPreciseDistanceBetween(a, b), rise = b.Altitude - a.Altitude;
            return Math.Sqrt(flat * flat + rise * rise);
        }

        /// <summary>The initial bearing from the first point to the second, degrees clockwise from north.</summary>
        public static double GetAngleBetween(IGeoCoordinates from, IGeoCoordinates to)
        {
            double lat1 = Rad(from.Latitude), lat2 = Rad(to.Latitude), dLon = Rad(to.Longitude - from.Longitude);
            double y = Math.Sin(dLon) * Math.Cos(lat2);
            double x = Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(dLon);
            return (Math.Atan2(y, x) * 180 / Math.PI + 360) % 360;
        }

        /// <summary>The point the given metres away from the start in the given bearing.</summary>
        public static IGeoCoordinates GetCoordinatesByDistance(IGeoCoordinates start, double bearing, double meters)
        {
            double d = meters / EarthRadius, b = Rad(bearing), lat1 = Rad(start.Latitude), lon1 = Rad(start.Longitude);
            double lat2 = Math.Asin(Math.Sin(lat1) * Math.Cos(d) + Math.Cos(lat1) * Math.Sin(d) * Math.Cos(b));
            double lon2 = lon1 + Math.Atan2(Math.Sin(b) * Math.Sin(d) * Math.Cos(lat1), Math.Cos(d) - Math.Sin(lat1) * Math.Sin(lat2));
            return new GeoCoordinates(lat2 * 180 / Math.PI, (lon2 * 180 / Math.PI + 540) % 360 - 180) { Course = bearing };
        }

        private static double Rad(double degrees)
        {
            return degrees * Math.PI / 180;
        }
    }
}
