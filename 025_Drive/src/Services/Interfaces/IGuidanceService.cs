/*
 * Contract for turn-by-turn guidance over an IRoute. It raises events for navigation start,
 * failure and stop, rerouting, speeding, arrival and maneuvers. It also exposes progress values
 * such as distances, times, delay, traffic state and the next two maneuvers. Navigation starts
 * from coordinates through CalculateRouteAndStartNavigation, from a ready route through
 * StartGuidance or its simulation variant, or with no route argument through StartAssistance.
 * Suspend and Resume carry state through an app state dictionary.
 */
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Threading.Tasks;
using Drive.FrameworkExtensions;
using Nokia.NMAA;

namespace Drive.Services.Interfaces
{
    public interface IGuidanceService
    {
        event EventHandler<EventArgs> FollowRoadChanged;
        event EventHandler<EventArgs<IRoute>> NavigationStarted;
        event EventHandler<EventArgs> NavigationFailed;
        event EventHandler<EventArgs> NavigationStopped;
        event EmptyEventHandler RerouteBegin;
        event EmptyEventHandler RerouteEnd;
        event EventHandler<EventArgs> SpeedExceededBegin;
        event EventHandler<EventArgs> SpeedExceededEnd;
        event EventHandler<EventArgs> SpeedExceededAudioAlert;
        event EventHandler<EventArgs> DestinationReached;
        event EventHandler<EventArgs> ManeuverAvailable;
        event EmptyEventHandler RecoveryRouteSwapBegin;
        event EmptyEventHandler RecoveryRouteSwapEnd;

        bool FollowRoad { get; }
        bool Rerouting { get; }
        bool IsOverspeeding { get; }
        int ElapsedDistance { get; }
        int ElapsedTime { get; }
        int TimeToArrival { get; }
        double Delay { get; }
        TrafficRequestState TrafficState { get; }
        GuidanceMode Mode { get; }
        /// <summary>
        /// NextManeuver and AfterNextManeuver give a two-step lookahead, and NextManeuverDistance
        /// gives the distance to the nearer one.
        /// </summary>
        IManeuver NextManeuver { get; }
        IManeuver AfterNextManeuver { get; }
        int NextManeuverDistance { get; }
        int DestinationDistance { get; }

        bool IsNavigating { get; }
        IRoute CurrentRoute { get; }
        IRoute RouteToFinalDestination { get; }
        IRoute RecoveryRoute { get; }

        IGeoCoordinates FirstIntersectionPoint { get; }
        IGeoCoordinates SecondIntersectionPoint { get; }
        IGeoCoordinates JoiningManeuverPoint1 { get; }
        IGeoCoordinates JoiningManeuverPoint2 { get; }
        string LastReroutingType { get; }
        bool OneWayStreet { get; }

        /// <summary>
        /// The result comes back as RoutingArgs inside a task, so callers await the calculation
        /// before reading its outcome.
        /// </summary>
        Task<RoutingArgs> CalculateRouteAndStartNavigation(GeoCoordinate defaultStartPosition, GeoCoordinate endPosition);
        void StartGuidance(IRoute route);
        void StartGuidanceSimulation( IRoute route );
        void StartAssistance();
        void ResetTrackingValues();
        void Stop();
        void RepeatVoiceCommand();

        /// <summary>
        /// Suspend and Resume take the same dictionary type, so values written on suspend can be
        /// read back on resume.
        /// </summary>
        void Suspend(IDictionary<string, object> appState);
        void Resume(IDictionary<string, object> appState);
    }
}
