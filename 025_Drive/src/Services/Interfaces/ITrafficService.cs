using System;
using System.Collections.Generic;
using System.Device.Location;
using Nokia.NMAA;

namespace Drive.Services.Interfaces
{
    /// <summary>
    /// ERROR is zero, so an unset state reads as an error.
    /// </summary>
    public enum TrafficRequestState : uint
    {
        ERROR = 0,                        //!<  An error occurred during the request. 
        IDLE,                             //!<  Nothing has happened yet. 
        DONE,                             //!<  Termination state with success. 
        BUSY,                             //!<  The receiving service is busy (e.g. because of simultaneous requests). 
        DECODING,                         //!<  The received network stream is being decoded. 
        REQUESTING,                       //!<  A request is currently ongoing. 
        /// <summary>
        /// Differs from ERROR in that the data does not exist for this area, not that the request
        /// failed.
        /// </summary>
        ERROR_NOT_AVAILABLE               //!<  The requested information is not availible for the current position.
    }

    public enum TrafficErrors
    {
        DriveOffline,
        PhoneOffline,
        NoInternet
    }

    /// <summary>
    /// Called when a route traffic request ends, with the final state and the route.
    /// </summary>
    public delegate void RouteRequestCompleteCallback(TrafficRequestState state, IRoute route);

    /// <summary>
    /// Traffic data for routes and areas.
    /// </summary>
    public interface ITrafficService
    {
        event EventHandler<TrafficRequestState> RequestStateChanged;

        /// <summary>
        /// Allows traffic requests for a while when the app is set offline.
        /// </summary>
        bool IsTemporaryOnline { set; }
        TrafficRequestState State { get; }

        IEnumerable<ITrafficEvent> RelevantTrafficEvents(IRoadElement roadElement, DrivingDirection direction);

        /// <summary>
        /// discardPreviouseRequests drops requests still waiting before this one is sent.
        /// </summary>
        void RequestTraffic(IRoute route, GeoCoordinate positionOnRoute, bool discardPreviouseRequests, RouteRequestCompleteCallback callback);
        /// <summary>
        /// Requests traffic for the area within radius of center.
        /// </summary>
        void RequestTraffic(GeoCoordinate center, uint radius, bool discardPreviouseRequests);

        /// <summary>
        /// Returns delays for the route from the given road element over the given distance.
        /// </summary>
        IDictionary<string, double> CalculateDelays(IRoute route, IRoadElement roadElement, double distance);

        ITraffic trafficEngine { get; }
    }
}
