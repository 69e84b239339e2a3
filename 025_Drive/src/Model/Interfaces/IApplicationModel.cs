using Drive.Entities;
using Drive.FrameworkExtensions;
using Drive.Model;
using Nokia.NMAA;
using System;
using System.Collections.Generic;
using System.Device.Location;

namespace Drive.Model.Interfaces
{
    /// <summary>
    /// The object ApplicationModel as its callers see it.
    /// </summary>
    public interface IApplicationModel
    {
        Destination[] CurrentDestinations { get; set; }
        string SearchTerm { get; set; }
        int SelectedDestinationIndex { get; set; }
        int FTUSelectedVoice { get; set; }
        Destination SelectedDestination { get; set; }
        GeoCoordinate LastKnownMapCenter { get; set; }
        bool SimulateGuidance { get; set; }
        ApplicationModel.DriveMode CurrentDriveMode { get; set; }
        Uri CurrentPageUri { get; set; }
        string CurrentRequestId { get; set; }
        string CurrentDestinationRank { get; set; }
        bool GuidanceMode { get; }
        bool AssistanceMode { get; }
        bool MyRouteAssistanceMode { get; }
        string CurrentCountryCode { get; set; }
        bool RoamingDialogShown { get; set; }
        bool RestartGuidance { get; set; }
        AppInitializationState AppInitializationState { get; set; }
        bool DownloadVoiceDialogShown { get; set; }
        uint? CurrentCommuteId { get; set; }
        uint? CurrentTrackId { get; set; }
        CommuteEditInfo CommuteEditInfo { get; set; }
        string SelectedProductId { get; set; }
        IRoute CurrentRoute { get; set; }
        void LoadStateFrom(IDictionary<string,object> state);
        void SaveStateTo(IDictionary<string, object> state);
    }
}
