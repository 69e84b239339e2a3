// Stands in for the routing of the native engine Nokia.NMAA: a route is the straight legs between the
// plan's stopovers at 50 km/h, one route element each; a maneuver stands at the start, at each
// stopover and at the end. The route is answered on the UI dispatcher.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Windows.Foundation;

namespace Nokia.NMAA
{
    public enum TRouteType { rtFastest, rtShortest, rtOptimized }

    public enum TRouteMode { Car, Pedestrian }

    public enum RouterError { None, InternalError, InvalidParameters, Cancelled, NoRoute }

    public enum ManeuverAction { Depart, Stopover, Arrive }

    public class RouteOptions
    {
        public TRouteMode RouteMode { get; set; }
        public TRouteType RouteType { get; set; }
        public int StartDirection { get; set; }
        public bool AllowHighways { get; set; } = true;
        public bool AllowFerries { get; set; } = true;
        public bool AllowRailFerries { get; set; } = true;
        public bool AllowTollRoads { get; set; } = true;
        public bool AllowTunnels { get; set; } = true;
        public bool AllowDirtRoads { get; set; } = true;
    }

    public class WaypointParameters
    {
        public GeoCoordinates Coordinates { get; set; }
    }

    public interface IRoutePlan
    {
        void AddStopover(IGeoCoordinates coordinates);
        void SetAllRouteOptions(RouteOptions options);
        WaypointParameters GetWaypointParameters(int index);
        int StopoverCount { get; }
    }

    public class RoutePlan : IRoutePlan
    {
        internal readonly List<GeoCoordinates> Stopovers = new List<GeoCoordinates>();
        internal RouteOptions Options = new RouteOptions();

        public int StopoverCount { get { return Stopovers.Count; } }

        public void AddStopover(IGeoCoordinates coordinates)
        {
            Stopovers.Add(new GeoCoordinates(coordinates.Latitude, coordinates.Longitude) { Course = coordinates.Course });
        }

        public void SetAllRouteOptions(RouteOptions options)
        {
            Options = options;
        }

        public WaypointParameters GetWaypointParameters(int index)
        {
            return new WaypointParameters { Coordinates = Stopovers[index] };
        }
    }

    public interface IRoadElement
    {
        string Id { get; }
        string RoadName { get; }
        string RouteName { get; }
        IList<IGeoCoordinates> Geometry { get; }
        /// <summary>Metres per second.</summary>
        double AverageSpeed { get; }
        /// <summary>Metres per second.</summary>
        double SpeedLimit { get; }
        /// <summary>Seconds.</summary>
        double TravelTime { get; }
        bool IsMotorway { get; }
        bool IsTunnel { get; }
    }

    public interface IRouteElement
    {
        string Id { get; }
        IList<IGeoCoordinates> Geometry { get; }
        IRoadElement RoadElement { get; }
        DrivingDirection DrivingDirection { get; }
    }

    public interface IManeuver
    {
        ManeuverAction Action { get; }
        IGeoCoordinates GeoCoordinates { get; }
        IGeoCoordinates Location { get; }
        int IconId { get; }
        string RoadName { get; }
        string NextRoadName { get; }
        /// <summary>Metres from the previous maneuver.</summary>
        int DistanceFromPrevious { get; }
        IList<IRouteElement> RouteElements { get; }
    }

    public interface IRoute
    {
        /// <summary>Metres.</summary>
        double Length { get; }
        /// <summary>Seconds.</summary>
        double Duration { get; }
        IList<IGeoCoordinates> Geometry { get; }
        IList<IManeuver> Maneuvers { get; }
        IList<IRouteElement> RouteElements { get; }
        RouteOptions Options { get; }
    }

    public interface IRoutingProgressArgs
    {
        RouterError Error { get; }
        IRoute Route { get; }
        int Progress { get; }
    }

    public interface IRouter
    {
        void CalculateRoute(IRoutePlan plan, RouteOptions options, TypedEventHandler<IRouter, IRoutingProgressArgs> handler);
        void Cancel();
    }

    public class Router : IRouter
    {
        private int generation;

        public void CalculateRoute(IRoutePlan plan, RouteOptions options, TypedEventHandler<IRouter, IRoutingProgressArgs> handler)
        {
            int mine = ++generation;
            var stopovers = ((RoutePlan)plan).Stopovers.ToList();
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                RoutingProgressArgs args;
                if (mine != generation)
                    args = new RoutingProgressArgs { Error = RouterError.Cancelled };
                else if (stopovers.Count < 2)
                    args = new RoutingProgressArgs { Error = RouterError.InvalidParameters };
                else
                    args = new RoutingProgressArgs { Route = new Route(stopovers, options ?? new RouteOptions()), Progress = 100 };
                handler(this, args);
            });
        }

        public void Cancel()
        {
            generation++;
        }
    }

    internal class RoutingProgressArgs : IRoutingProgressArgs
    {
        public RouterError Error { get; set; }
        public IRoute Route { get; set; }
        public int Progress { get; set; }
    }

    internal class RoadElement : IRoadElement
    {
        public string Id { get; set; }
        public string RoadName { get; set; }
        public string RouteName { get; set; }
        public IList<IGeoCoordinates> Geometry { get; set; }
        public double AverageSpeed { get; set; }
        public double SpeedLimit { get; set; }
        public double TravelTime { get; set; }
        public bool IsMotorway { get; set; }
        public bool IsTunnel { get; set; }
    }

    internal class RouteElement : IRouteElement
    {
        public string Id { get; set; }
        public IList<IGeoCoordinates> Geometry { get; set; }
        public IRoadElement RoadElement { get; set; }
        public DrivingDirection DrivingDirection { get { return DrivingDirection.Along; } }
    }

    internal class Maneuver : IManeuver
    {
        public ManeuverAction Action { get; set; }
        public IGeoCoordinates GeoCoordinates { get; set; }
        public IGeoCoordinates Location { get { return GeoCoordinates; } }
        public int IconId { get; set; }
        public string RoadName { get; set; }
        public string NextRoadName { get; set; }
        public int DistanceFromPrevious { get; set; }
        public IList<IRouteElement> RouteElements { get; set; }
    }

    internal class Route : IRoute
    {
        public const double Speed = 50 / 3.6;

        public Route(IList<GeoCoordinates> stopovers, RouteOptions options)
        {
            Options = options;
            var elements = new List<IRouteElement>();
            var maneuvers = new List<IManeuver>();
            for (int i = 0; i + 1 < stopovers.Count; i++)
            {
                var geometry = new List<IGeoCoordinates> { stopovers[i], stopovers[i + 1] };
                double length = GeoCoordinates.Distance(stopovers[i], stopovers[i + 1]);
                string id = "leg" + i;
                elements.Add(new RouteElement
                {
                    Id = id,
                    Geometry = geometry,
                    RoadElement = new RoadElement { Id = id, Geometry = geometry, AverageSpeed = Speed, SpeedLimit = Speed, TravelTime = length / Speed, RoadName = "", RouteName = "" }
                });
            }
            for (int i = 0; i < stopovers.Count; i++)
            {
                maneuvers.Add(new Maneuver
                {
                    Action = i == 0 ? ManeuverAction.Depart : i == stopovers.Count - 1 ? ManeuverAction.Arrive : ManeuverAction.Stopover,
                    GeoCoordinates = stopovers[i],
                    IconId = i == 0 ? 0 : i == stopovers.Count - 1 ? 2 : 1,
                    DistanceFromPrevious = i == 0 ? 0 : (int)Math.Round(GeoCoordinates.Distance(stopovers[i - 1], stopovers[i])),
                    RouteElements = i == 0 ? new List<IRouteElement>() : new List<IRouteElement> { elements[i - 1] },
                    RoadName = "",
                    NextRoadName = ""
                });
            }
            RouteElements = elements;
            Maneuvers = maneuvers;
            Geometry = stopovers.Cast<IGeoCoordinates>().ToList();
            Length = maneuvers.Sum(m => m.DistanceFromPrevious);
            Duration = Length / Speed;
        }

        public double Length { get; private set; }
        public double Duration { get; private set; }
        public IList<IGeoCoordinates> Geometry { get; private set; }
        public IList<IManeuver> Maneuvers { get; private set; }
        public IList<IRouteElement> RouteElements { get; private set; }
        public RouteOptions Options { get; private set; }
    }

    /// <summary>What is known of a maneuver when the route object is gone.</summary>
    public class SimpleManeuverInfo
    {
        public SimpleManeuverInfo(IRoute route, IManeuver maneuver)
        {
            Location = maneuver.Location;
            DistanceFromPrevious = maneuver.DistanceFromPrevious;
            RouteElementIds = maneuver.RouteElements.Select(e => e.Id).ToList();
        }

        public IGeoCoordinates Location { get; private set; }
        public int DistanceFromPrevious { get; private set; }
        public IList<string> RouteElementIds { get; private set; }
    }
}
