// Stands in for the native MyRoute (commute) engine of Nokia.NMAA: its result codes, places, commutes,
// tracks and event arguments.
using System;
using System.Collections.Generic;

namespace Nokia.NMAA
{
    public enum MyRouteError
    {
        None = 0,
        NoError = None,
        InternalError,
        NetworkError,
        NotSignedIn,
        NotFound,
        Cancelled,
        FavoriteOperationsFail
    }

    public enum TrafficLevel
    {
        Free = 0,
        Medium = 1,
        Heavy = 2,
        Blocked = 3
    }

    public interface IGeoCoordinates
    {
        double Latitude { get; }
        double Longitude { get; }
        double Altitude { get; }
        /// <summary>Degrees clockwise from north.</summary>
        double Course { get; }
        /// <summary>Metres per second.</summary>
        double Speed { get; }
        /// <summary>Metres to the other point.</summary>
        double DistanceTo(IGeoCoordinates other);
    }

    public sealed class GeoCoordinates : IGeoCoordinates
    {
        public GeoCoordinates() { }

        public GeoCoordinates(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public double Course { get; set; }
        public double Speed { get; set; }

        public double DistanceTo(IGeoCoordinates other)
        {
            return Distance(this, other);
        }

        public static implicit operator System.Device.Location.GeoCoordinate(GeoCoordinates c)
        {
            return c == null ? null : new System.Device.Location.GeoCoordinate(c.Latitude, c.Longitude) { Course = c.Course, Speed = c.Speed };
        }

        /// <summary>Great-circle distance in metres.</summary>
        public static double Distance(IGeoCoordinates a, IGeoCoordinates b)
        {
            const double R = 6371000;
            double dLat = (b.Latitude - a.Latitude) * Math.PI / 180, dLon = (b.Longitude - a.Longitude) * Math.PI / 180;
            double h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(a.Latitude * Math.PI / 180) * Math.Cos(b.Latitude * Math.PI / 180) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 2 * R * Math.Asin(Math.Min(1, Math.Sqrt(h)));
        }
    }

    public interface IAddress
    {
        string City { get; }
        string Country { get; }
        string CountryCode { get; }
        string County { get; }
        string District { get; }
        string House { get; }
        string PostalCode { get; }
        string StateCode { get; }
        string Street { get; }
        string Neighborhood { get; }
    }

    public sealed class AddressData : IAddress
    {
        public string City { get; set; }
        public string Country { get; set; }
        public string CountryCode { get; set; }
        public string County { get; set; }
        public string District { get; set; }
        public string House { get; set; }
        public string PostalCode { get; set; }
        public string StateCode { get; set; }
        public string Street { get; set; }
        public string Neighborhood { get; set; }
    }

    public interface IMyPlace
    {
        uint Id { get; }
        string Name { get; }
        string FavouriteId { get; }
        IGeoCoordinates Coordinates { get; }
        IAddress Address { get; }
    }

    public interface ITrafficLevelInfo
    {
        TrafficLevel Level { get; }
        uint PercentLength { get; }
    }

    public interface ITrack
    {
        uint Id { get; }
        TimeSpan EstimatedTime { get; }
        TimeSpan TravelTime { get; }
        bool IsBlocking { get; }
        double Length { get; }
        IEnumerable<ITrafficLevelInfo> TrafficLevelGraph { get; }
    }

    public interface ICommute
    {
        uint Id { get; }
        IMyPlace Start { get; }
        IMyPlace End { get; }
        string DestinationName { get; }
        /// <summary>Seconds after midnight (local time) that the commute starts.</summary>
        long StartTime { get; }
        IList<ITrack> Tracks { get; }
        DateTime LastTrafficUpdate { get; }
    }

    public interface ITrafficUpdatedArgs
    {
        MyRouteError Error { get; }
        ICommute Commute { get; }
        uint RequestId { get; }
    }

    public interface ICommuteCreatedArgs
    {
        MyRouteError Error { get; }
        ICommute Commute { get; }
        bool UserCreatedCommute { get; }
    }
}
