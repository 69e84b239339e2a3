using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Linq;
using Drive.Services.Interfaces;
using Nokia.NMAA;

namespace Drive.Services
{
    /// <summary>
    /// Traffic on the route and around the car, from the engine's traffic feed when the app may go
    /// online; the engine here has no feed, so every request ends done with no incidents.
    /// </summary>
    public class TrafficService : ITrafficService
    {
        private readonly IAppSettingsService appSettings;
        private readonly ITrafficSettingsService trafficSettings;

        public event EventHandler<TrafficRequestState> RequestStateChanged;

        public TrafficService(IAppSettingsService appSettings, ITrafficSettingsService trafficSettings)
        {
            this.appSettings = appSettings;
            this.trafficSettings = trafficSettings;
            State = TrafficRequestState.IDLE;
            trafficEngine = new TrafficFeed();
        }

        public bool IsTemporaryOnline { private get; set; }
        public TrafficRequestState State { get; private set; }
        public ITraffic trafficEngine { get; private set; }

        public IEnumerable<ITrafficEvent> RelevantTrafficEvents(IRoadElement roadElement, DrivingDirection direction)
        {
            return trafficEngine.Events.Where(e => e.AffectedRoadElements.Any(r => r.Id == roadElement.Id));
        }

        public void RequestTraffic(IRoute route, GeoCoordinate positionOnRoute, bool discardPreviouseRequests, RouteRequestCompleteCallback callback)
        {
            var state = Request();
            if (callback != null) callback(state, route);
        }

        public void RequestTraffic(GeoCoordinate center, uint radius, bool discardPreviouseRequests)
        {
            Request();
        }

        /// <summary>The delay in seconds on the road element for each incident on it.</summary>
        public IDictionary<string, double> CalculateDelays(IRoute route, IRoadElement roadElement, double distance)
        {
            return RelevantTrafficEvents(roadElement, DrivingDirection.Along)
                .ToDictionary(e => e.GetHashCode().ToString(), e => e.EstimatedSpeedLimit > 0 ? distance / e.EstimatedSpeedLimit - distance / roadElement.AverageSpeed : 0);
        }

        private TrafficRequestState Request()
        {
            var state = !trafficSettings.TrafficEnabled ? TrafficRequestState.IDLE
                : !(appSettings.Online || IsTemporaryOnline) ? TrafficRequestState.ERROR
                : TrafficRequestState.DONE;
            SetState(TrafficRequestState.REQUESTING);
            SetState(state);
            return state;
        }

        private void SetState(TrafficRequestState state)
        {
            State = state;
            if (RequestStateChanged != null) RequestStateChanged(this, state);
        }

        private class TrafficFeed : ITraffic
        {
            public IList<ITrafficEvent> Events { get; } = new List<ITrafficEvent>();
        }
    }
}
