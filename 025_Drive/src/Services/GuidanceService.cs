using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Linq;
using System.Threading.Tasks;
using Drive.FrameworkExtensions;
using Drive.Model;
using Drive.Services.Interfaces;
using Drive.Utils;
using Nokia.NMAA;

namespace Drive.Services
{
    /// <summary>
    /// Turn-by-turn guidance along a route: as the position moves it finds how far along the route
    /// the car is, the next maneuvers and their distances, the time to arrival and the elapsed
    /// distance and time; it tells when the car exceeds the speed limit by the warner's margin and
    /// when it reaches the destination (within 30 m of the route's end).
    /// </summary>
    public class GuidanceService : IGuidanceService
    {
        private const double ArrivedMetres = 30;
        private const string RouteKey = "Guidance.Destination";
        private readonly IPositioningService positioning;
        private readonly IGuidanceSettingsService settings;
        private readonly Func<IRoutingService> routing;
        private readonly Func<IRoutePositioningSimulator> simulator;
        private IRoutePositioningSimulator runningSimulator;
        private DateTime started;
        private double travelled;
        private GeoCoordinate lastPosition;

        public event EventHandler<EventArgs> FollowRoadChanged;
        public event EventHandler<EventArgs<IRoute>> NavigationStarted;
        public event EventHandler<EventArgs> NavigationFailed;
        public event EventHandler<EventArgs> NavigationStopped;
        public event EmptyEventHandler RerouteBegin;
        public event EmptyEventHandler RerouteEnd;
        public event EventHandler<EventArgs> SpeedExceededBegin;
        public event EventHandler<EventArgs> SpeedExceededEnd;
        public event EventHandler<EventArgs> SpeedExceededAudioAlert;
        public event EventHandler<EventArgs> DestinationReached;
        public event EventHandler<EventArgs> ManeuverAvailable;
        public event EmptyEventHandler RecoveryRouteSwapBegin;
        public event EmptyEventHandler RecoveryRouteSwapEnd;

        public GuidanceService(IPositioningService positioning, IGuidanceSettingsService settings, Func<IRoutingService> routing, Func<IRoutePositioningSimulator> simulator)
        {
            this.positioning = positioning;
            this.settings = settings;
            this.routing = routing;
            this.simulator = simulator;
        }

        public bool FollowRoad { get { return !IsNavigating; } }
        public bool Rerouting { get; private set; }
        public bool IsOverspeeding { get; private set; }
        public int ElapsedDistance { get { return (int)travelled; } }
        public int ElapsedTime { get { return IsNavigating ? (int)(DateTime.Now - started).TotalSeconds : 0; } }
        public int TimeToArrival { get; private set; }
        public double Delay { get { return 0; } }
        public TrafficRequestState TrafficState { get { return TrafficRequestState.IDLE; } }
        public GuidanceMode Mode { get; private set; }
        public IManeuver NextManeuver { get; private set; }
        public IManeuver AfterNextManeuver { get; private set; }
        public int NextManeuverDistance { get; private set; }
        public int DestinationDistance { get; private set; }
        public bool IsNavigating { get { return CurrentRoute != null; } }
        public IRoute CurrentRoute { get; private set; }
        public IRoute RouteToFinalDestination { get { return CurrentRoute; } }
        public IRoute RecoveryRoute { get { return null; } }
        public IGeoCoordinates FirstIntersectionPoint { get { return null; } }
        public IGeoCoordinates SecondIntersectionPoint { get { return null; } }
        public IGeoCoordinates JoiningManeuverPoint1 { get { return null; } }
        public IGeoCoordinates JoiningManeuverPoint2 { get { return null; } }
        public string LastReroutingType { get { return ""; } }
        public bool OneWayStreet { get { return false; } }

        public async Task<RoutingArgs> CalculateRouteAndStartNavigation(GeoCoordinate defaultStartPosition, GeoCoordinate endPosition)
        {
            var start = positioning.Position ?? defaultStartPosition;
            var args = await routing().CalculateRoute(start, endPosition);
            if (args.Route != null && args.IsRouteLicensed)
                StartGuidance(args.Route);
            else if (NavigationFailed != null)
                NavigationFailed(this, EventArgs.Empty);
            return args;
        }

        public void StartGuidance(IRoute route)
        {
            Start(route, GuidanceMode.Guidance);
        }

        public void StartGuidanceSimulation(IRoute route)
        {
            Start(route, GuidanceMode.Simulation);
            runningSimulator = simulator();
            runningSimulator.Start(route);
        }

        public void StartAssistance()
        {
            Stop();
            Mode = GuidanceMode.Assistance;
        }

        public void ResetTrackingValues()
        {
            travelled = 0;
            started = DateTime.Now;
            lastPosition = positioning.Position;
        }

        public void Stop()
        {
            positioning.PositionChanged -= OnPositionChanged;
            if (runningSimulator != null) runningSimulator.Stop();
            runningSimulator = null;
            bool wasNavigating = IsNavigating;
            CurrentRoute = null;
            NextManeuver = AfterNextManeuver = null;
            Mode = GuidanceMode.None;
            ApplicationModel.Instance.CurrentDriveMode = ApplicationModel.DriveMode.None;
            if (wasNavigating && NavigationStopped != null) NavigationStopped(this, EventArgs.Empty);
        }

        /// <summary>Says the next maneuver again (the voice output is the engine's; here it raises ManeuverAvailable).</summary>
        public void RepeatVoiceCommand()
        {
            if (NextManeuver != null && ManeuverAvailable != null) ManeuverAvailable(this, EventArgs.Empty);
        }

        public void Suspend(IDictionary<string, object> appState)
        {
            if (IsNavigating && CurrentRoute.Geometry.Count > 0)
                appState.SaveValueTo(RouteKey, GeoHelper.ToSystemCoordinates(CurrentRoute.Geometry.Last()));
        }

        public async void Resume(IDictionary<string, object> appState)
        {
            var destination = appState.LoadValueFrom<GeoCoordinate>(RouteKey);
            if (destination != null && !IsNavigating)
                await CalculateRouteAndStartNavigation(positioning.Position, destination);
        }

        private void Start(IRoute route, GuidanceMode mode)
        {
            Stop();
            CurrentRoute = route;
            Mode = mode;
            ApplicationModel.Instance.CurrentDriveMode = ApplicationModel.DriveMode.Guidance;
            ResetTrackingValues();
            positioning.PositionChanged += OnPositionChanged;
            Update(positioning.Position);
            if (NavigationStarted != null) NavigationStarted(this, new EventArgs<IRoute>(route));
        }

        private void OnPositionChanged(object sender, EventArgs<GeoCoordinate> e)
        {
            Update(e.Value);
        }

        private void Update(GeoCoordinate position)
        {
            if (position == null || CurrentRoute == null) return;
            if (lastPosition != null) travelled += lastPosition.GetDistanceTo(position);
            lastPosition = position;

            var here = GeoHelper.ToNMAACoordinates(position);
            var points = CurrentRoute.Geometry;
            // The leg the car is on: the one whose end is nearest ahead (the leg with the least detour).
            int leg = 1;
            double best = double.MaxValue;
            for (int i = 1; i < points.Count; i++)
            {
                double detour = GeoHelper.GetPreciseDistanceBetween(points[i - 1], here) + GeoHelper.GetPreciseDistanceBetween(here, points[i]) - GeoHelper.GetPreciseDistanceBetween(points[i - 1], points[i]);
                if (detour < best) { best = detour; leg = i; }
            }
            double remaining = GeoHelper.GetPreciseDistanceBetween(here, points[leg]);
            for (int i = leg + 1; i < points.Count; i++)
                remaining += GeoHelper.GetPreciseDistanceBetween(points[i - 1], points[i]);
            DestinationDistance = (int)Math.Round(remaining);
            TimeToArrival = (int)Math.Round(remaining / (CurrentRoute.Duration > 0 ? CurrentRoute.Length / CurrentRoute.Duration : 13.9));

            var maneuvers = CurrentRoute.Maneuvers;
            var next = maneuvers.Skip(leg).FirstOrDefault() ?? maneuvers.LastOrDefault();
            if (next != NextManeuver)
            {
                NextManeuver = next;
                AfterNextManeuver = maneuvers.SkipWhile(m => m != next).Skip(1).FirstOrDefault();
                if (ManeuverAvailable != null) ManeuverAvailable(this, EventArgs.Empty);
            }
            NextManeuverDistance = next == null ? 0 : (int)Math.Round(GeoHelper.GetPreciseDistanceBetween(here, next.GeoCoordinates));

            CheckSpeed(position, CurrentRoute.RouteElements[Math.Min(leg, CurrentRoute.RouteElements.Count) - 1].RoadElement.SpeedLimit);

            if (remaining <= ArrivedMetres)
            {
                var reached = DestinationReached;
                Stop();
                if (reached != null) reached(this, EventArgs.Empty);
            }
        }

        private void CheckSpeed(GeoCoordinate position, double limit)
        {
            double speed = double.IsNaN(position.Speed) ? 0 : position.Speed;
            bool over = settings.SpeedWarnerEnabled && limit > 0 && speed > limit + settings.GetSpeedWarnerOffsetForSpeed(speed);
            if (over == IsOverspeeding) return;
            IsOverspeeding = over;
            if (over)
            {
                if (SpeedExceededBegin != null) SpeedExceededBegin(this, EventArgs.Empty);
                if (settings.SpeedWarnerAudioEnabled && SpeedExceededAudioAlert != null) SpeedExceededAudioAlert(this, EventArgs.Empty);
            }
            else if (SpeedExceededEnd != null) SpeedExceededEnd(this, EventArgs.Empty);
        }
    }
}
