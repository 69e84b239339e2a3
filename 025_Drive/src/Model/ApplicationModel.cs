/*
 * Holds the app's shared session state in one lazily created instance reached through Instance,
 * and copies a fixed set of its properties into and out of a string-keyed dictionary. SaveStateTo
 * writes seventeen properties under the key constants, and LoadStateFrom reads the same seventeen
 * back under the same keys, overwriting whatever the constructor or earlier code set.
 * CurrentPageUri, CurrentRoute and CurrentCountryCode are not in that set, so they hold only
 * in-memory values. The three mode flags are derived from CurrentDriveMode rather than stored.
 */
using System;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Drive.Model.Interfaces;
using Nokia.NMAA;
using System.Collections.Generic;
using System.Device.Location;

namespace Drive.Model
{
    public class ApplicationModel : IApplicationModel
    {
        /// <summary>
        /// Sentinel held in FTUSelectedVoice while no voice has been picked; the constructor starts
        /// with it, and being public and constant it can be compared against from other code.
        /// </summary>
        public const int NO_FTU_VOICE = -1;

        #region Key Constants

        /// <summary>
        /// Dictionary keys for the saved state; SaveStateTo and LoadStateFrom must use the same key
        /// for each property, and changing a value here means an entry saved under the old value is
        /// no longer looked up.
        /// </summary>
        private const string SEARCH_RESULTS_KEY = "SEARCH_RESULTS";
        private const string SEARCH_TERM_KEY = "SEARCH_TERM";
        private const string SEARCH_SELECTEDINDEX_KEY = "SEARCH_SELECTEDINDEX";
        private const string LAST_KNOWN_MAP_CENTER_KEY = "LAST_KNOWN_MAP_CENTER";
        private const string GUIDANCE_DESTINATION_KEY = "GUIDANCE_DESTINATION";
        private const string SIMULATE_GUIDANCE_KEY = "SIMULATE_GUIDANCE";
        private const string ASSISTANCE_TRACKING_STATE_KEY = "ASSISTANCE_TRACKING_STATE";
        private const string COUNTRY_CODE_KEY = "COUNTRY_CODE";
        private const string FTU_SELECTED_VOICE = "FTU_SELECTED_VOICE";
        private const string ROAMING_DIALOG_SHOWN = "ROAMING_DIALOG_SHOWN";
        private const string RESTART_GUIDANCE = "RESTART_GUIDANCE";        
        private const string CURRENT_DRIVE_MODE_KEY = "CURRENT_DRIVE_MODE";
        private const string CURRENT_REQUEST_ID_KEY = "CURRENT_REQUEST_ID";
        private const string CURRENT_DESTINATION_RANK_KEY = "CURRENT_DESTINATION_RANK";
        private const string APP_INITIALIZATION_STATE_KEY = "APP_INITIALIZATION_STATE";
        private const string DOWNLOAD_VOICE_DIALOG_SHOWN_KEY = "DOWNLOAD_VOICE_DIALOG_SHOWN";
        private const string CURRENT_COMMUTE_ID_KEY = "CURRENT_COMMUTE_ID";
        private const string CURRENT_TRACK_ID_KEY = "CURRENT_TRACK_ID";
        private const string COMMUTE_EDIT_INFO_KEY = "COMMUTE_EDIT_INFO";
        private const string SELECTED_PRODUCT_ID_KEY = "SELECTED_PRODUCT_ID";

        #endregion

        #region Public Properties

        /// <summary>
        /// Only one mode is current at a time; GuidanceMode, AssistanceMode and
        /// MyRouteAssistanceMode each test for one value, so None makes all three false.
        /// </summary>
        public enum DriveMode
        {
            None,
            Assistance,
            Guidance,
            MyRouteAssistance
        }

        public Destination[] CurrentDestinations { get; set; }

        public string SearchTerm { get; set; }

        /// <summary>
        /// Index into CurrentDestinations used by SelectedDestination; it is a separate property,
        /// so assigning CurrentDestinations directly leaves it unchanged.
        /// </summary>
        public int SelectedDestinationIndex { get; set; }

        public int FTUSelectedVoice { get; set; }

        /// <summary>
        /// Reads and writes the chosen destination through the pair CurrentDestinations and
        /// SelectedDestinationIndex instead of a field of its own.
        /// </summary>
        public Destination SelectedDestination
        {
            get
            {
                Destination selectedDestination = null;
                // A null or empty list yields null; otherwise the index must lie in 0..Length-1,
                // since array indexing throws outside that range. With three results and index 2
                // this returns the third.
                if (CurrentDestinations != null && CurrentDestinations.Length > 0)
                    selectedDestination = CurrentDestinations[SelectedDestinationIndex];

                return selectedDestination;
            }
            set
            {
                // Setting replaces the whole list with a one-element array and resets the index to
                // 0, so the next get returns the assigned value; a list of five results becomes a
                // list of one.
                CurrentDestinations = new Destination[] { value };
                SelectedDestinationIndex = 0;
            }
        }

        public GeoCoordinate LastKnownMapCenter { get; set; }

        public bool SimulateGuidance { get; set; }

        public DriveMode CurrentDriveMode { get; set; }

        public Uri CurrentPageUri { get; set; }

        public string CurrentRequestId { get; set; }

        public string CurrentDestinationRank { get; set; }
        
        public bool GuidanceMode
        {
            get { return this.CurrentDriveMode == DriveMode.Guidance; }
        }

        public bool AssistanceMode
        {
            get { return this.CurrentDriveMode == DriveMode.Assistance; }
        }

        public bool MyRouteAssistanceMode
        {
            get { return this.CurrentDriveMode == DriveMode.MyRouteAssistance; }
        }

        public string CurrentCountryCode { get; set; }

        public bool RoamingDialogShown { get; set; }


        public bool RestartGuidance { get; set; }

        public AppInitializationState AppInitializationState { get; set; }

        public bool DownloadVoiceDialogShown { get; set; }

        /// <summary>
        /// Creates the single instance on first access and returns that same object afterwards; the
        /// private constructor keeps other code from making a second one.
        /// </summary>
        public static ApplicationModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new ApplicationModel();
                
                return instance;
            }
        }

        public uint? CurrentCommuteId { get; set; }

        public uint? CurrentTrackId { get; set; }

        public CommuteEditInfo CommuteEditInfo { get; set; }

        public string SelectedProductId { get; set; }

        public IRoute CurrentRoute { get; set; }
        #endregion

        #region Private properties

        private static ApplicationModel instance;        

        #endregion

        /// <summary>
        /// Defaults for a fresh instance: no drive mode, no voice chosen, and an empty
        /// CommuteEditInfo object rather than null.
        /// </summary>
        private ApplicationModel()
        {
            CurrentDriveMode = DriveMode.None;
            FTUSelectedVoice = NO_FTU_VOICE;
            CommuteEditInfo = new CommuteEditInfo();
        }

        /// <summary>
        /// Overwrites every persisted property from the dictionary, including the CommuteEditInfo
        /// object the constructor created; it reads exactly the keys SaveStateTo writes.
        /// </summary>
        public void LoadStateFrom(IDictionary<string,object> state)
        {
            CurrentDestinations = FwUtils.LoadValueFrom<Destination[]>(state, SEARCH_RESULTS_KEY);
            SearchTerm = FwUtils.LoadValueFrom<string>(state, SEARCH_TERM_KEY);
            this.SelectedDestinationIndex = FwUtils.LoadValueFrom<int>(state, SEARCH_SELECTEDINDEX_KEY);
            this.LastKnownMapCenter = FwUtils.LoadValueFrom<GeoCoordinate>(state, LAST_KNOWN_MAP_CENTER_KEY);
            SimulateGuidance = FwUtils.LoadValueFrom<bool>(state, SIMULATE_GUIDANCE_KEY);
            FTUSelectedVoice = FwUtils.LoadValueFrom<int>(state, FTU_SELECTED_VOICE);
            RoamingDialogShown = FwUtils.LoadValueFrom<bool>(state, ROAMING_DIALOG_SHOWN);
            RestartGuidance = FwUtils.LoadValueFrom<bool>(state, RESTART_GUIDANCE);
            CurrentDriveMode = FwUtils.LoadValueFrom<DriveMode>(state, CURRENT_DRIVE_MODE_KEY);
            CurrentRequestId = FwUtils.LoadValueFrom<string>(state, CURRENT_REQUEST_ID_KEY);
            CurrentDestinationRank = FwUtils.LoadValueFrom<string>(state, CURRENT_DESTINATION_RANK_KEY);
            AppInitializationState = FwUtils.LoadValueFrom<AppInitializationState>(state, APP_INITIALIZATION_STATE_KEY);
            DownloadVoiceDialogShown = FwUtils.LoadValueFrom<bool>(state, DOWNLOAD_VOICE_DIALOG_SHOWN_KEY);
            CurrentCommuteId = FwUtils.LoadValueFrom<uint?>(state, CURRENT_COMMUTE_ID_KEY);
            CurrentTrackId = FwUtils.LoadValueFrom<uint?>(state, CURRENT_TRACK_ID_KEY);
            CommuteEditInfo = FwUtils.LoadValueFrom<CommuteEditInfo>(state, COMMUTE_EDIT_INFO_KEY);
            SelectedProductId = FwUtils.LoadValueFrom<string>(state, SELECTED_PRODUCT_ID_KEY);
        }

        /// <summary>
        /// Writes the same seventeen properties that LoadStateFrom reads; the two methods list them
        /// in slightly different order, but each property is paired with its own key in both.
        /// </summary>
        public void SaveStateTo(IDictionary<string, object> state)
        {
            FwUtils.SaveValueTo<Destination[]>(state, SEARCH_RESULTS_KEY, CurrentDestinations);
            FwUtils.SaveValueTo<string>(state, SEARCH_TERM_KEY, SearchTerm);
            FwUtils.SaveValueTo<int>(state, SEARCH_SELECTEDINDEX_KEY, SelectedDestinationIndex); 
            FwUtils.SaveValueTo<GeoCoordinate>(state, LAST_KNOWN_MAP_CENTER_KEY, LastKnownMapCenter);
            FwUtils.SaveValueTo<bool>(state, SIMULATE_GUIDANCE_KEY, SimulateGuidance);
            FwUtils.SaveValueTo<int>(state, FTU_SELECTED_VOICE, FTUSelectedVoice);
            FwUtils.SaveValueTo<bool>(state, ROAMING_DIALOG_SHOWN, RoamingDialogShown);
            FwUtils.SaveValueTo<bool>(state, RESTART_GUIDANCE, RestartGuidance);
            FwUtils.SaveValueTo<DriveMode>(state, CURRENT_DRIVE_MODE_KEY, CurrentDriveMode);
            FwUtils.SaveValueTo<string>(state, CURRENT_DESTINATION_RANK_KEY, CurrentDestinationRank);
            FwUtils.SaveValueTo<string>(state, CURRENT_REQUEST_ID_KEY, CurrentRequestId);
            FwUtils.SaveValueTo<AppInitializationState>(state, APP_INITIALIZATION_STATE_KEY, AppInitializationState);
            FwUtils.SaveValueTo<bool>(state, DOWNLOAD_VOICE_DIALOG_SHOWN_KEY, DownloadVoiceDialogShown);
            FwUtils.SaveValueTo<uint?>(state, CURRENT_COMMUTE_ID_KEY, this.CurrentCommuteId);
            FwUtils.SaveValueTo<uint?>(state, CURRENT_TRACK_ID_KEY, this.CurrentTrackId);
            FwUtils.SaveValueTo<CommuteEditInfo>(state, COMMUTE_EDIT_INFO_KEY, this.CommuteEditInfo);
            FwUtils.SaveValueTo<string>(state, SELECTED_PRODUCT_ID_KEY, SelectedProductId);
            
        }
    }
}
