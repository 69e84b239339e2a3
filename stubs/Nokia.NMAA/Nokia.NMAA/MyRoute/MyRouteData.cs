// Stands in for the native MyRoute (commute) engine of Nokia.NMAA: its stored places and commutes.
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Nokia.NMAA
{
    internal sealed class Place : IMyPlace
    {
        public uint Id { get; set; }
        public string RemoteId { get; set; }
        public string Name { get; set; }
        public string FavouriteId { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        [JsonIgnore] public IGeoCoordinates Coordinates { get { return new GeoCoordinates(Latitude, Longitude); } }
        [JsonIgnore] public IAddress Address { get { return new AddressData(); } }
    }

    internal sealed class Commute : ICommute
    {
        public uint Id { get; set; }
        public string RemoteId { get; set; }
        public uint StartId { get; set; }
        public uint EndId { get; set; }
        public long StartTime { get; set; }

        [JsonIgnore] public Place StartPlace { get; set; }
        [JsonIgnore] public Place EndPlace { get; set; }
        [JsonIgnore] public List<ITrack> TrackList { get; set; } = new List<ITrack>();
        [JsonIgnore] public DateTime LastTrafficUpdate { get; set; }

        [JsonIgnore] public IMyPlace Start { get { return StartPlace; } }
        [JsonIgnore] public IMyPlace End { get { return EndPlace; } }
        [JsonIgnore] public string DestinationName { get { return EndPlace != null ? EndPlace.Name : null; } }
        [JsonIgnore] public IList<ITrack> Tracks { get { return TrackList; } }
    }

    internal sealed class Track : ITrack
    {
        public uint Id { get; set; }
        public TimeSpan EstimatedTime { get; set; }
        public TimeSpan TravelTime { get; set; }
        public bool IsBlocking { get; set; }
        public double Length { get; set; }

        public IEnumerable<ITrafficLevelInfo> TrafficLevelGraph
        {
            get { return new[] { new TrafficLevelInfo { Level = TrafficLevel.Free, PercentLength = 100 } }; }
        }
    }

    internal sealed class TrafficLevelInfo : ITrafficLevelInfo
    {
        public TrafficLevel Level { get; set; }
        public uint PercentLength { get; set; }
    }

    internal sealed class TrafficUpdatedArgs : ITrafficUpdatedArgs
    {
        public MyRouteError Error { get; set; }
        public ICommute Commute { get; set; }
        public uint RequestId { get; set; }
    }

    internal sealed class CommuteCreatedArgs : ICommuteCreatedArgs
    {
        public MyRouteError Error { get; set; }
        public ICommute Commute { get; set; }
        public bool UserCreatedCommute { get; set; }
    }
}
