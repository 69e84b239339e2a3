// Stands in for the native engine Nokia.NMAA's traffic: the areas traffic is asked for, and the
// incidents on the road; the stand-in has no traffic feed, so it knows no incidents.
using System.Collections.Generic;

namespace Nokia.NMAA
{
    public interface IVicinity
    {
        IGeoCoordinates GeoCoordinates { get; }
        /// <summary>Kilometres.</summary>
        uint Radius { get; }
    }

    public class Vicinity : IVicinity
    {
        public Vicinity(IGeoCoordinates center, uint radiusKm)
        {
            GeoCoordinates = center;
            Radius = radiusKm;
        }

        public IGeoCoordinates GeoCoordinates { get; private set; }
        public uint Radius { get; private set; }
    }

    public interface ITrafficEvent
    {
        bool IsOnRoute(IRoute route);
        /// <summary>Metres per second on the affected road.</summary>
        double SpeedLimit { get; }
        double EstimatedSpeedLimit { get; }
        IList<IRoadElement> AffectedRoadElements { get; }
    }

    public interface ITraffic
    {
        IList<ITrafficEvent> Events { get; }
    }
}
