// Stands in for the phone's System.Device.Location.GeoCoordinate (System.Device.dll).
using System;

namespace System.Device.Location
{
    public class GeoCoordinate : IEquatable<GeoCoordinate>
    {
        public static readonly GeoCoordinate Unknown = new GeoCoordinate();

        public GeoCoordinate()
        {
            Latitude = double.NaN;
            Longitude = double.NaN;
            Altitude = double.NaN;
            HorizontalAccuracy = double.NaN;
            VerticalAccuracy = double.NaN;
            Speed = double.NaN;
            Course = double.NaN;
        }

        public GeoCoordinate(double latitude, double longitude) : this()
        {
            if (latitude < -90.0 || latitude > 90.0) throw new ArgumentOutOfRangeException("latitude");
            if (longitude < -180.0 || longitude > 180.0) throw new ArgumentOutOfRangeException("longitude");
            Latitude = latitude;
            Longitude = longitude;
        }

        public GeoCoordinate(double latitude, double longitude, double altitude) : this(latitude, longitude)
        {
            Altitude = altitude;
        }

        public GeoCoordinate(double latitude, double longitude, double altitude, double horizontalAccuracy, double verticalAccuracy, double speed, double course)
            : this(latitude, longitude, altitude)
        {
            HorizontalAccuracy = horizontalAccuracy;
            VerticalAccuracy = verticalAccuracy;
            Speed = speed;
            Course = course;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public double HorizontalAccuracy { get; set; }
        public double VerticalAccuracy { get; set; }
        public double Speed { get; set; }
        public double Course { get; set; }
        public bool IsUnknown { get { return double.IsNaN(Latitude) || double.IsNaN(Longitude); } }

        /// <summary>Great-circle distance in metres (haversine).</summary>
        public double GetDistanceTo(GeoCoordinate other)
        {
            if (other == null) throw new ArgumentNullException("other");
            if (IsUnknown || other.IsUnknown) throw new ArgumentException("Latitude or longitude is not a number.");
            const double R = 6376500.0;
            double dLat = (other.Latitude - Latitude) * Math.PI / 180.0;
            double dLon = (other.Longitude - Longitude) * Math.PI / 180.0;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                       Math.Cos(Latitude * Math.PI / 180.0) * Math.Cos(other.Latitude * Math.PI / 180.0) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return R * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        public bool Equals(GeoCoordinate other)
        {
            if (ReferenceEquals(other, null)) return false;
            return Latitude.Equals(other.Latitude) && Longitude.Equals(other.Longitude);
        }

        public override bool Equals(object obj) { return Equals(obj as GeoCoordinate); }
        public override int GetHashCode() { return Latitude.GetHashCode() ^ Longitude.GetHashCode(); }
        public static bool operator ==(GeoCoordinate a, GeoCoordinate b) { return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b); }
        public static bool operator !=(GeoCoordinate a, GeoCoordinate b) { return !(a == b); }
        public override string ToString() { return IsUnknown ? "Unknown" : Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", " + Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture); }
    }
}
