/*
 * Contract for MyRoute commute assistance: start and stop assistance for a commute and track, and
 * raise entered, lost, updated and destination events. It also controls which tracks are shown,
 * updates traffic per commute with callbacks, and suggests commutes for a position and start time.
 */
using System;
using System.Collections.Generic;
using System.Device.Location;
using Nokia.NMAA;

namespace Drive.Services.Interfaces
{
    public interface IMyRouteService
    {
        event EventHandler<IAssistanceEnteredArgs> AssistanceEntered;
        event EmptyEventHandler AssistanceLost;
        event EventHandler<IAssistanceUpdatedArgs> AssistanceUpdated;
        event EmptyEventHandler DestinationReached;

        ICommute AssistanceCommute { get; }
        uint AssistanceTrackId { get; set; }

        ICommuteOverview CreateCommuteOverview();
        /// <summary>
        /// The success callback receives a DateTime. errorCallback is optional and forceUpdate
        /// defaults to false, so a plain call passes only the commute and the success handler.
        /// </summary>
        void UpdateTraffic(ICommute commute, Action<DateTime> successCallback,
                                    Action<MyRouteError> errorCallback = null, bool forceUpdate = false);
        void CancelTrafficUpdate(ICommute commute);

        void StartAssistance (ICommute commute, ITrack track);
        void StopAssistance();

        /// <summary>
        /// Show and Hide return bool, so callers can see whether the track change was applied.
        /// </summary>
        bool ShowTrackInAssistance(ITrack track, TrackOrder order);
        bool HideTrackInAssistance(ITrack track);

        void SetUserPreferredTrackInAssistance (ITrack track);

        IList<ICommute> SuggestCommutes(IGeoCoordinates position, long startTime);
        bool HasValidTraffic(ICommute commute);
    }
}
