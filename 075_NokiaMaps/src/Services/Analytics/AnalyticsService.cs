using Microsoft.Devices.Sensors;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Info;
using Microsoft.Phone.Shell;
using Nokia.Maps.OneWorld;
using Nokia.Maps.OneWorld.Venue.Controls;
using Nokia.Maps.OneWorld.Venue.Dto;
using Nokia.Maps.OneWorld.Venue.ViewModels;
using Nokia.Maps.Services.Analytics;
using Nokia.Maps.Services.Entities;
using Nokia.Maps.Services.Entities.Place;
using Nokia.Maps.Services.Events;
using Nokia.Maps.UIComponents;
using Nokia.Maps.UIComponents.Helper;
using Nokia.Maps.UIComponents.Routes.RouteEngines;
using Nokia.Maps.UIProcess;
using Nokia.Maps.UIProcess.Commands;
using Nokia.Maps.UIProcess.ViewModels;
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Threading;
using LocationServices = Nokia.Maps.UIComponents.Helper.LocationHelper;

namespace Nokia.Maps.Services.Analytics
{
    /// <summary>
    /// Collect analytics data through service events, forward collected data as events
    /// </summary>
    public class AnalyticsService : IApplicationService
    {
        #region Public members

        public AnalyticsService()
        {
            // XNoSEClientRequestID analytics
            this.newIdFormat = "uid{0}i";
            // The "i" suffix marks user ids created when no readable saved id existed.
            this.idFormat = "uid{0}";
            this.requestIdFormat = "rid{0}_{1}";
            this.requestContextFormat = "{0}:{1}:{2}";
        }

        // Summary: public analytics enum for logging app
        [DontObfuscate]
        public enum NACActivity
        {
            None = 0,
            Search = 1,
            Suggestion = 2,
            NearbyPlaceQuery,
            PinToStart,
            CallPlace,
            VisitPlaceWebsite,
            ComposeEmailToPlace,
            PlaceDetailPageAccessed,
            AdditionalSessionParameters,
            SharePlace,
            DirectionsQuery,
            ExploreCategoriesQuery,
            RecommendedPlacesQuery,
            UploadPhoto,
            AroundMe,
            UploadReview,
            WalkGuidanceStart,
            WalkGuidanceCancel,
            WalkGuidanceFinish,
            DriveAppStart,
            PtAppStart,
            StartupTime,
            FavoriteAdded,
            FavoriteModified,
            FavoriteRemoved,
            CollectionAdded,
            CollectionModified,
            CollectionRemoved,
            HistoryCleared,
            ARSummary,
            PtStationTapped,
            ApplicationContextSwitch,
            PageView,
            ArPlayback,
            VenueDownload,
            VenueTap,
            VenueSwitchFloor,
            VenueOpenDirectory,
            NmaaStatistics,
            Exception,
            AdCallToActionFired,
            AdDetails,
            AdError
        }

        [DontObfuscate]
        public enum NACEventOutcome
        {
            UnknownError = 0,
            NoResults,
            Success,
            CommunicationException,
            CommunicationTimeout,
            CommunicationNoNetwork,
            CommunicationAborted,
            AddContentFailed
        }

        // Summary: values for logging ARActivity analytics
        [DontObfuscate]
        public enum EntryPoint
        {
            Other = 0,
            ApplicationBar,
            InfoBubble,
            MapOptions,
            MapTeaser,
            ListTeaser
        }

        [DontObfuscate]
        public enum ARExitReason
        {
            Other = 0,
            MapTapped,
            ContextChange,
            Back
        }

        // Summary: values for context analytics
        [DontObfuscate]
        public enum ActionContext
        {
            map = 0,
            list,
            homescreen,
            ar,
            none
        }

        // Summary: origin of a result
        [DontObfuscate]
        public enum ResultOrigin
        {
            Unknown = 0,
            Offline,
            Online
        }

        // Summary: publicly available keys for Analytics activity data
        // These enums are interpreted by analytics and restricted to specific data values.
        // The data values are explicitly listed in the log arguments where they are used.
        [DontObfuscate]
        public enum NACLogParameters
        {
            // Summary: The dynamic request Id sent from the backend (used for correlating client/backend logs)
            XNoSEClientRequestID = 0,

            // Summary: Id of a place
            PlaceId,

            // Summary: context of action performed
            // valid values are 'list', 'map', 'homescreen'
            Context,

            // Summary: The rank of a place in search results
            Rank,

            // Summary: General purpose duration parameter
            Duration,

            // Summary: The time that elapsed between a service call request and the receiving of its response
            WaitForResponseDuration,

            // Summary: how did the network query end?
            // valid values are 'UnknownError', 'NoResults', 'CommunicationException'
            // 'CommunicationTimeout', 'CommunicationNoNetwork', 'CommunicationAborted', 'Success'
            QueryOutcome,

            // Summary: The name of the viewer this activity is tied to
            CurrentPage,

            // Summary: The rank of the suggestion used to initiate a search
            SearchSuggestionRank,

            // Summary: Category of a Nearby query
            NearbyPlaceQueryCategory,

            // Summary: Text of a suggestion query
            SuggestionQuery,

            // Summary: Type of an extended place query (ie: Place, Address, Coordinates, Region)
            Type,

            // Summary: The type of media shared.
            // valid values are 'message', 'email', 'twitter', 'facebook'
            Media,

            // Summary: Number of Search Requests during a session
            SearchesPerSession,

            // Summary: Number of Nearby Queries per session
            NearbyQueriesPerSession,

            // Summary: Number of Route Requests per session
            DirectionsQueriesPerSession,

            // Summary: Number of AAM Requests per session
            AroundMeQueriesPerSession,

            // Summary: device memory usage
            MemoryConsumptionPeak,

            // Summary: How long it took for the user to be able to begin interacting with the app.
            AppStartupDuration,

            // Summary: Informing user about the map type
            MapType,

            // Summary: How many favourite places saved on IAA under my places tab
            FavoriteCount,

            // Summary: How many Collections are there in the user's profile
            CollectionCount,

            // Summary: How are favourite places distributed among collections
            CollectionDistribution,

            // Summary: the origin of the search result
            // valid values are 'online' or 'offline'
            ResultOrigin,

            // Summary: Informing user about the display of Zoom controls
            ZoomControlsVisible,

            // Summary: List of parameters that were truncated. Needed to understand if one or multiple parameters values were truncated.
            ParameterTruncated,

            // Summary: Category ID for Around Me request
            AroundMeCategoryId,

            // Summary: Category ID for Explore request
            ExploreCategoryId,

            // Summary: Last context in non-AR pages when ArSummary is logged
            ArEntryContext,

            // Summary: The last part of AR the user interacted with before leaving the page
            AREntryFeature,

            // Summary: entryPoint/control used to exit ArPage
            ARExitFeature,

            // Summary: The entry point to ArPage
            EntryPoint,

            // Summary: Full name of the page being redirected to
            TargetPage,

            // Summary: Full name of the previous page (prior to current one being loaded)
            PreviousPageName,

            // Summary: NavigationMode (source page initialized PageView event)
            NavMode,

            // Summary: The ArPlayback angle in radians where the ArPage was closed
            ArPlaybackAngle,

            // Summary: Id of the venue being used
            VenueId,

            // Summary: Name of the venue being used
            VenueName,

            // Summary: City and country where the venue is located. Formatted to 'city, countryCode'
            VenueCityCountry,

            // Summary: The floor being switched to in the venue
            VenueFloor,

            // Summary: Is the user inside the venue?
            VenueIsUserInside,

            // Summary: AdActionType string representation
            AdActionType,

            // Summary: AdActionPlacement string representation
            AdActionPlacement,

            // Summary: AdErrorType string representation
            AdErrorType,

            // Summary: string representation of the errors (excluding exceptions, which are reported separately)
            AdErrorDetails,

            // Summary: Detailed analytics for Exceptions
            ExceptionMessage,

            // Summary: This parameter will be used to store exception stack trace
            ExceptionStackTrace
        }

        // Summary: symbolic lexicon for objects.
        // Interpreted by NAC only when sent with activity: NONE
        // used to tell NAC which of the object's fields to send
        [DontObfuscate]
        public enum NACObjectKeys
        {
            // Summary: when used with activity NONE summarizes the fields: 'Query', 'Id', 'Rank', 'NumberOfReviews', 'DestinationLatLon'
            Place = 0,

            // Summary: when used with activity NONE summarizes the fields: 'Id', 'Query', 'Rank', 'PrimaryCategory', 'NumberOfReviews', 'DestinationLatLon'
            SearchResult,

            // Summary: when used with activity NONE summarizes/extracts the fields: '[SearchResult], true' from list
            SearchResults,

            // Summary: a data event field between type of activity and Place object, referring to: list, map, homescreen or ar
            Context,

            // Summary: when used with event none is a symbolic way to specify activity
            Activity,

            // Summary: when used with SearchResult indicates to NAC the result is for Around Me pivot of the Search page
            ShowNearbyOnSearchPage,

            // Summary: when used with SearchResult determines which Search Result NAC should link the activity to
            SkipPlaceStackCheck,

            // Summary: used to indicate whether a request was made for the directions destination place
            IsDirectionsDestination,

            // Summary: uri of a page to be redirected to
            PageUri,

            // Summary: mode of transportation used in walk/vehicle guidance request
            TransportMode,

            // Sumamry: symbolic way to specify EntryPoint (used mostly for AR page related events)
            EntryPoint,

            // Sumamry: symbolic way to specify Exception message
            ExceptionMessage,

            // Sumamry: symbolic way to specify Exception stack trace
            ExceptionStackTrace
        }

        [DontObfuscate]
        public enum AdActionType
        {
            Web,
            Directions,
            Call
        }

        [DontObfuscate]
        public enum AdActionPlacement
        {
            InfoBubbleSecondaryAction,
            MapTeaser,
            ListTeaser,
            PageTeaser
        }

        [DontObfuscate]
        public enum AdErrorType
        {
            Teaser,
            Details
        } 

        [DontObfuscate]
        public enum AnalyticsLogLevel
        {
            None = 0,
            UsageEvents = 1,
            KeyPerformanceIndicators = 2,
            All = 3
        }

        public bool UsingCentralizedConsent
        {
            get { return this.logNac != null && this.logNac.UseCentralizedConsent; }
        }

        public bool AnalyticsEnabled
        {
            get
            {
                if (logNac == null)
                {
                    logNac = new LogNACActivities();
                }

                return logNac.Enabled;
            }
            set
            {
                PlaceService ps = PlaceService.Current;
                if (ps != null)
                {
                    PlaceService.Current.TrackingEnabled = value;
                }

                if (logNac == null)
                {
                    logNac = new LogNACActivities();
                }

                // Under centralized consent, the local enable flag and the event bindings are left
                // unchanged, and only place tracking follows the value.
                if (!logNac.UseCentralizedConsent)
                {
                    // logNac was assigned just above, so oldValue reflects only its Enabled flag.
                    // Events are bound on the off-to-on change and unbound on the on-to-off
                    // change.
                    bool oldValue = this.logNac != null && this.logNac.Enabled;
                    if (value && !oldValue)
                    {
                        BindEvents();
                    }
                    else if (!value)
                    {
                        if (oldValue)
                        {
                            UnbindEvents();
                        }
                    }

                    if (this.logNac != null)
                    {
                        logNac.Enabled = value;
                    }
                }
            }
        }

        public static AnalyticsService Current { get; private set; }

        public void StartService(ApplicationServiceContext context)
        {
            Current = this;
            // The log level is only read from resources when the app is resumed by activation. On
            // other starts it stays at its default of None.
            if (PhoneApplicationService.Current.StartupMode == StartupMode.Activate)
            {
                this.ResolveLogLevelFromSettings();
            }

            this.InitializeRequestInfoObjects();
            this.startedFtuFlow = FirstTimeUsagePage.ShowFTU;
            if (this.AnalyticsEnabled)
            {
                this.RestoreTombstone();
            }

            if (this.AnalyticsEnabled)
            {
                this.BindEvents();
            }

            // The frame may not exist yet at service start, so it is polled every 50 ms until
            // found.
            this.timer.Interval = TimeSpan.FromMilliseconds(50);
            this.timer.Tick += this.OnTimerTicked;
            this.timer.Start();
        }

        public void StopService()
        {
            this.UnbindEvents();
        }

        public void PhoneServiceIsActivated()
        {
            // State is restored before a new logger is created, so the first events after resuming
            // see the restored page and counters.
            this.RestoreTombstone();
            LogNACActivities.SetAnalyticsActive(this.CurrentPageName);
            this.logNac = new LogNACActivities();
        }

        public AnalyticsContent GetCurrentAnalyticsContent(CommunicationRequestType type, SearchResult result = null)
        {
            // Ids are only attached to nearby, recommended, search, suggestion and around-me
            // requests. Other requests get null.
            bool isTrackedRequest = type == CommunicationRequestType.GetPlacesNearby
                || type == CommunicationRequestType.GetRecommendedPlaces
                || type == CommunicationRequestType.GetSearchPlaces
                || type == CommunicationRequestType.GetPlaceSuggestions
                || type == CommunicationRequestType.GetAroundMePlaces;

            if (isTrackedRequest && this.AnalyticsEnabled)
            {
                if (this.root == null)
                {
                    this.TryAssignRootVisual();
                }

                // The request id is new on every call, while the user id stays stable for up to 30
                // days.
                this.currentAnalyticsCopy = new AnalyticsContent(this.GetUserId(), this.GetRequestId(), this.GetRequestContext(type, result));
                return this.currentAnalyticsCopy;
            }

            return null;
        }

        // Summary: return the cached or generate new Id (a new one is generated 30 days after creation)
        public string GetUserId()
        {
            // use cached user info if possible
            if (!string.IsNullOrEmpty(userInfo.Id))
            {
                return userInfo.Id;
            }

            bool saveAsNew = false;
            using (IsolatedStorageFile isolated = IsolatedStorageFile.GetUserStoreForApplication())
            using (IsolatedStorageFileStream stream = isolated.OpenFile(SavedUserIdInfo, FileMode.OpenOrCreate))
            {
                if (stream.Length > 0)
                {
                    try
                    {
                        DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(UserIdInfo));
                        UserIdInfo savedInfo = (UserIdInfo)jsonSerializer.ReadObject(stream);
                        TimeSpan timeFromSave = DateTime.Now.Subtract(savedInfo.CreatedDate);
                        // An id is reused while it is less than 30 days old. A saved id that is 30
                        // days or older falls through with saveAsNew still false, so it is
                        // replaced using the plain format.
                        if (MaxUserIdLifetime > timeFromSave.TotalDays)
                        {
                            // saving user info to avoid JSON operations each time
                            this.userInfo = savedInfo;
                            return savedInfo.Id;
                        }
                    }
                    catch
                    {
                        // serializer issues, will be recreated below
                        saveAsNew = true;
                    }
                }
                else
                {
                    saveAsNew = true;
                }
            }

            this.userInfo = this.CreateAndSaveNewUserInfo(saveAsNew);
            return this.userInfo.Id;
        }

        private void ClearUserId()
        {
            // Clearing history forces a fresh id immediately, whatever the age of the current one.
            userInfo = this.CreateAndSaveNewUserInfo(false);
        }

        #endregion

        #region Private members
        private string CurrentPageName
        {
            get
            {
                if (string.IsNullOrEmpty(this.pageName) && this.root != null && this.root.CurrentSource != null)
                {
                    this.pageName = this.GetPageFromUri(this.root.CurrentSource.OriginalString);
                }

                return this.pageName;
            }

            set { this.pageName = value; }
        }

        private readonly DispatcherTimer timer = new DispatcherTimer();

        private long startupTime;
         
        /// <summary>
        ///  string.IsNullOrEmpty(pageName) means user is outside of our app
        /// </summary>
        private string pageName;
        private string previousPage;

        //Summary: store place/request in string format
        private AnalyticsContent currentAnalyticsCopy;

        private PhoneApplicationFrame root;

        private LogNACActivities logNac;

        private AnalyticsLogLevel logLevel;

        private bool startedFtuFlow;

        // Summary: Storing a copy/reference of a result in case of navigation via place name in map to get routes
        // or call menu/share place. (fix for equality issue on ShowPlaceDetails)
        private Place tempPlace;

        // XNoSEClientRequestID analytics
        private Stack<AnalyticsRequestInfo> recRequestStack = new Stack<AnalyticsRequestInfo>();
        private Stack<AnalyticsRequestInfo> placeRequestStack = new Stack<AnalyticsRequestInfo>();
        private AnalyticsRequestInfo nearbyRequest;
        private AnalyticsRequestInfo searchRequest;
        private AnalyticsRequestInfo placeRequest;
        private AnalyticsRequestInfo exploreRequest;
        private AnalyticsRequestInfo suggestionRequest;
        private AnalyticsRequestInfo routeRequest;
        private AnalyticsRequestInfo revGeoRequest;
        private AnalyticsRequestInfo uploadPhotoRequest;
        private AnalyticsRequestInfo uploadReviewRequest;
        private AnalyticsRequestInfo arActivityInfo;
        private AnalyticsRequestInfo aroundMeRequest;
        
        /// <summary>
        /// Mapping between uri given from TabView and actual uri to PageName e.g., ../ApplicationPage ==> ApplicationPage
        /// </summary>
        private UriMapperBase uriMapper = null;
        private double arPlaybackDuration;
        private DateTime arPlaybackStartTime = DateTime.MinValue;

        #region analytics regex
        private static readonly Regex PageNameRegex = new Regex(@"[\w]+.xaml", RegexOptions.Compiled);
        private static readonly Regex MapperNameRegex = new Regex(@"^/+\b\w+\b", RegexOptions.Compiled);
        #endregion

        private async void OnPhoneServiceClosing(object sender, ClosingEventArgs e)
        {
            // On close, the page recorded before the last forward navigation is preferred over the
            // current page as the session's final page.
            string page = string.IsNullOrEmpty(previousPage) ? CurrentPageName : previousPage;
            CurrentPageName = page;
            Dictionary<object, object> additionalSessionParams = new Dictionary<object, object>();
            additionalSessionParams.Add(NACLogParameters.SearchesPerSession, searchRequest.RequestsThisSession);
            additionalSessionParams.Add(NACLogParameters.NearbyQueriesPerSession, nearbyRequest.RequestsThisSession);
            additionalSessionParams.Add(NACLogParameters.DirectionsQueriesPerSession, routeRequest.RequestsThisSession);
            additionalSessionParams.Add(NACLogParameters.AroundMeQueriesPerSession, aroundMeRequest.RequestsThisSession);
            // Peak memory is reported in whole megabytes through integer division. For example,
            // 157286400 bytes becomes 150.
            additionalSessionParams.Add(NACLogParameters.MemoryConsumptionPeak, DeviceStatus.ApplicationPeakMemoryUsage / 1024 / 1024);

            var eventParams = additionalSessionParams;

            // The suspension snapshot is discarded at close, so the next cold start does not
            // restore state from an earlier session.
            Storage.ClearPersistentKey("AnalyticsStateStorageKey");

            // Startup duration is only reported when it was measured and the first-time-usage flow
            // was not shown at start, because that flow would inflate the measured time.
            if (startupTime > 0 && !startedFtuFlow)
            {
                eventParams.Add(NACLogParameters.AppStartupDuration, startupTime);
            }

            // fetched
            if (MelsanorService.Current != null && MelsanorService.Current.FavoritesFetched)
            {
                IList<SearchResult> allFavorites = MelsanorService.Current.GetAllFavorites();
                eventParams.Add(NACLogParameters.FavoriteCount, allFavorites == null ? 0 : allFavorites.Count);

                // This handler is async void, so everything after this await runs later. The app
                // may finish closing before the session event below is logged.
                IList<Collection> allCollections = await MelsanorService.Current.GetAllCollectionsAsync();
                if (allCollections != null)
                {
                    eventParams.Add(NACLogParameters.CollectionCount, allCollections.Count);
                    if (allCollections.Count > 0)
                    {
                        // The distribution is a comma-separated list of favourite counts, one per
                        // collection, in collection order, for example "3,0,12".
                        eventParams.Add(NACLogParameters.CollectionDistribution, string.Join(",", allCollections.Select(coll => { return MelsanorService.Current.GetAllFavoritesForCollection(coll).Count; })));
                    }
                }
            }

            eventParams.Add(NACLogParameters.ZoomControlsVisible, SettingsService.Current.SdkSettings.IsZoomControlVisible);
            this.LogNacEvent(NACActivity.AdditionalSessionParameters, eventParams);

            // The analytics session is stopped only after the session summary event above has been
            // handed to the logger.
            LogNACActivities.StopNACAnalytics(page);
        }

        private void OnPhoneServiceDeactivated(object sender, DeactivatedEventArgs e)
        {
            // State is saved before the logger goes dormant, while the current page is still
            // known.
            this.Tombstone();
            LogNACActivities.SetAnalyticsDormant(this.CurrentPageName);
        }

        private void Tombstone()
        {
            var PersistentData = new AnalyticsPersistentData();
            PersistentData.CurrentPageName = this.CurrentPageName;
            PersistentData.StartupTime = this.startupTime;
            PersistentData.AroundMeRequest = this.aroundMeRequest;
            PersistentData.ARActivityInfo = this.arActivityInfo;
            PersistentData.PlaceRequests = this.placeRequestStack.ToArray();
            PersistentData.RecommendationRequests = this.recRequestStack.ToArray();
            PersistentData.NearbyRequest = this.nearbyRequest;
            PersistentData.SearchRequest = this.searchRequest;
            PersistentData.SuggestionRequest = this.suggestionRequest;
            PersistentData.PlaceRequest = this.placeRequest;
            PersistentData.RouteRequest = this.routeRequest;
            PersistentData.UploadPhotoRequest = this.uploadPhotoRequest;
            PersistentData.ExploreRequest = this.exploreRequest;
            PersistentData.RevGeoRequest = this.revGeoRequest;
            PersistentData.UploadReviewRequest = this.uploadReviewRequest;
            // Playback time already accumulated is combined with the time of the run still in
            // progress. For example, 12 s accumulated plus 5 s into the current run stores 17 s.
            // RestoreTombstone restarts the clock from the restore moment.
            PersistentData.ArPlaybackDuration = this.arPlaybackDuration + (this.arPlaybackStartTime != DateTime.MinValue ? DateTime.Now.Subtract(this.arPlaybackStartTime).TotalSeconds : 0);

            Storage.SetPersistentKey("AnalyticsStateStorageKey", PersistentData);
        }

        private void RestoreTombstone()
        {
            AnalyticsPersistentData persistentData = Storage.GetPersistentKey("AnalyticsStateStorageKey", (AnalyticsPersistentData)null);
            // Everything is reset to fresh objects first, so any field the saved data lacks still
            // holds a usable instance rather than null.
            this.InitializeRequestInfoObjects();
            if (persistentData == null)
            {
                return;
            }

            this.CurrentPageName = persistentData.CurrentPageName;
            this.startupTime = persistentData.StartupTime;

            // saved arrays are ordered top first, so they are reversed to rebuild the stacks in their original order
            this.placeRequestStack = persistentData.PlaceRequests == null ? new Stack<AnalyticsRequestInfo>() : new Stack<AnalyticsRequestInfo>(persistentData.PlaceRequests.Reverse());
            this.recRequestStack = persistentData.RecommendationRequests == null ? new Stack<AnalyticsRequestInfo>() : new Stack<AnalyticsRequestInfo>(persistentData.RecommendationRequests.Reverse());

            this.aroundMeRequest = persistentData.AroundMeRequest ?? new AnalyticsRequestInfo();
            this.searchRequest = persistentData.SearchRequest ?? new AnalyticsRequestInfo();
            this.nearbyRequest = persistentData.NearbyRequest ?? new AnalyticsRequestInfo();
            this.suggestionRequest = persistentData.SuggestionRequest ?? new AnalyticsRequestInfo();
            this.routeRequest = persistentData.RouteRequest ?? new AnalyticsRequestInfo();
            this.placeRequest = persistentData.PlaceRequest ?? new AnalyticsRequestInfo();
            this.uploadPhotoRequest = persistentData.UploadPhotoRequest ?? new AnalyticsRequestInfo();
            this.uploadReviewRequest = persistentData.UploadReviewRequest ?? new AnalyticsRequestInfo();
            this.exploreRequest = persistentData.ExploreRequest ?? new AnalyticsRequestInfo();
            this.revGeoRequest = persistentData.RevGeoRequest ?? new AnalyticsRequestInfo();
            this.arActivityInfo = persistentData.ARActivityInfo ?? new AnalyticsRequestInfo();
            this.arPlaybackDuration = persistentData.ArPlaybackDuration;
            // A positive saved duration means playback was running at suspension, so timing
            // resumes now. The time spent suspended is not counted.
            this.arPlaybackStartTime = persistentData.ArPlaybackDuration > 0 ? DateTime.Now : DateTime.MinValue;
        }

        #endregion

        #region AnalyticsEventFired event

        // <summary>
        // Fires an AnalyticsEventFired event
        // Decouples an event argument from its transport source
        // </summary>
        // <param name="sender">The arguments source</param>
        // <param name="e">The event arguments object</param>
        public void FireAnalyticsEvent(object sender, AnalyticsEventArgs e)
        {
            var handler = this.AnalyticsEventFired;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        // <summary>
        // Fired by the Analytics component
        // </summary>
        public event EventHandler<AnalyticsEventArgs> AnalyticsEventFired;

        #endregion

        #region AnalyticsCommandExecuted Event

        public void AddCommand(AnalyticsCommand command)
        {
            if (command == null)
            {
                return;
            }

            command.Executed += this.OnServiceAnalyticsCommandExecuted;
        }

        private void OnServiceAnalyticsCommandExecuted(object sender, AnalyticsEventArgs e)
        {
            var eventHandler = this.AnalyticsCommandExecuted;
            if (eventHandler != null)
            {
                eventHandler(sender, e);
            }
        }

        // <summary>
        // Fires an AnalyticsCommandExecuted event
        // Decouples an event argument from its bidner element
        // </summary>
        // <param name="sender">The arguments source</param>
        // <param name="e">The event arguments object</param>
        public event EventHandler<AnalyticsEventArgs> AnalyticsCommandExecuted;

        #endregion

        #region Bind Events

        private void BindEvents()
        {
            // Unbinding first keeps every handler subscribed exactly once, however often binding
            // is repeated.
            this.UnbindEvents();

            if (PhoneApplicationService.Current != null)
            {
                PhoneApplicationService.Current.Deactivated += this.OnPhoneServiceDeactivated;
                PhoneApplicationService.Current.Closing += this.OnPhoneServiceClosing;
            }

            if (PlaceService.Current != null)
            {
                // request stop
                PlaceService.Current.ResultReceived += this.OnPlaceServiceResultReceived;

                // request start
                PlaceService.Current.RequestQueued += this.OnPlaceServiceRequestQueued;
            }

            this.AnalyticsCommandExecuted += this.OnAnalyticsCommandExecuted;
            this.AnalyticsEventFired += this.OnAnalyticsEventFired;

            if (MapService.Current.RevGeoCoderService != null)
            {
                MapService.Current.RevGeoCoderService.LookupResultReady += this.OnRevGeoRequestReceived;
            }

            MelsanorService melsanorService = MelsanorService.Current;
            if (melsanorService != null)
            {
                melsanorService.FavoriteAdded += this.OnMelsanorFavoriteChanged;
                melsanorService.FavoriteRemoved += this.OnMelsanorFavoriteChanged;
                melsanorService.FavoriteRenamed += this.OnMelsanorFavoriteChanged;

                melsanorService.CollectionAdded += this.OnMelsanorCollectionChanged;
                melsanorService.CollectionRenamed += this.OnMelsanorCollectionChanged;
                melsanorService.CollectionRemoved += this.OnMelsanorCollectionChanged;
            }

            var mapControl = MapService.Current.MapControl;
            if (mapControl != null)
            {
                // attach to map control object tap events (parsing data from its fields)
                mapControl.ObjectTap += this.OnMapEngineObjectTap;

                // used for tracking the AR mode usage
                mapControl.LiveSight.IsVisibleChanging += this.OnMapControlIsLiveSightIsVisibleChanging;
                mapControl.LiveSight.ViewChanged += this.OnLiveSightLayerViewChanged;

                // used for tracking venue event
                mapControl.Layers.VenueLayer.BuildingCollection.NacVenueDownload += this.OnNacVenueDownload;
                mapControl.Layers.VenueLayer.BuildingCollection.FloorLevelChanged += this.OnNacVenueFloorChanged;
                mapControl.Layers.VenueLayer.BuildingSelected += this.OnNacVenueTap;
            }
        }

        #endregion

        #region Unbind Events

        private void UnbindEvents()
        {
            if (PhoneApplicationService.Current != null)
            {
                PhoneApplicationService.Current.Deactivated -= this.OnPhoneServiceDeactivated;
                PhoneApplicationService.Current.Closing -= this.OnPhoneServiceClosing;
            }

            if (PlaceService.Current != null)
            {
                // request stop
                PlaceService.Current.ResultReceived -= this.OnPlaceServiceResultReceived;

                // request start
                PlaceService.Current.RequestQueued -= this.OnPlaceServiceRequestQueued;
            }

            this.AnalyticsCommandExecuted -= this.OnAnalyticsCommandExecuted;
            this.AnalyticsEventFired -= this.OnAnalyticsEventFired;

            if (MapService.Current.MapControl != null && MapService.Current.RevGeoCoderService != null)
            {
                MapService.Current.RevGeoCoderService.LookupResultReady -= this.OnRevGeoRequestReceived;
            }

            MelsanorService melsanorService = MelsanorService.Current;
            if (melsanorService != null)
            {
                melsanorService.FavoriteAdded -= this.OnMelsanorFavoriteChanged;
                melsanorService.FavoriteRemoved -= this.OnMelsanorFavoriteChanged;
                melsanorService.FavoriteRenamed -= this.OnMelsanorFavoriteChanged;

                melsanorService.CollectionAdded -= this.OnMelsanorCollectionChanged;
                melsanorService.CollectionRenamed -= this.OnMelsanorCollectionChanged;
                melsanorService.CollectionRemoved -= this.OnMelsanorCollectionChanged;
            }

            var mapControl = MapService.Current.MapControl;
            if (mapControl != null)
            {
                // attach to map control object tap events (parsing data from its fields)
                mapControl.ObjectTap -= this.OnMapEngineObjectTap;

                // used for tracking the AR mode usage
                mapControl.LiveSight.ViewChanged -= this.OnLiveSightLayerViewChanged;
                mapControl.LiveSight.IsVisibleChanging -= this.OnMapControlIsLiveSightIsVisibleChanging;

                // used for tracking venue events
                mapControl.Layers.VenueLayer.BuildingCollection.NacVenueDownload -= this.OnNacVenueDownload;
                mapControl.Layers.VenueLayer.BuildingCollection.FloorLevelChanged -= this.OnNacVenueFloorChanged;
                mapControl.Layers.VenueLayer.BuildingSelected -= this.OnNacVenueTap;
            }
        }

        #endregion

        #region Nav based events

        private void OnAppNavigated(object sender, NavigationEventArgs e)
        {
            string previousPageName = this.CurrentPageName;

            this.CurrentPageName = this.GetPageFromUri(e.Uri.OriginalString);

            // Only user-initiated forward and back navigations are logged as page views. Other
            // modes, such as Refresh or Reset, only update the current page.
            if (e.IsNavigationInitiator &&
                (e.NavigationMode == NavigationMode.New || e.NavigationMode == NavigationMode.Back))
            {
                this.LogNacEvent(NACActivity.PageView,
                    new Dictionary<object, object>()
                    {
                        {NACLogParameters.NavMode, e.NavigationMode},
                        {NACLogParameters.PreviousPageName, previousPageName}
                    });
            }
        }

        private void OnAppNavigating(object sender, NavigatingCancelEventArgs e)
        {
            // event subscription still works if frame is being reset 
            // but just cheking for safety
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (this.root == null)
                {
                    this.root = ApplicationExtensions.GetRootFrame(Application.Current);
                    if (this.root != null)
                    {
                        this.root.Navigating += this.OnAppNavigating; // re-subscribe with the frame
                        this.root.Navigated += this.OnAppNavigated;

                        this.uriMapper = this.root.UriMapper;
                    }
                }
            });

            if (this.root != null && this.root.CurrentSource != null)
            {
                string fromPageName = this.GetPageFromUri(this.root.CurrentSource.OriginalString);
                string toPageName = this.GetPageFromUri(e.Uri.OriginalString);

                // Forward navigation remembers the page being left. Opening place details pushes
                // an empty recommendation entry, which the next recommended-places request fills
                // in.
                if (e.NavigationMode == NavigationMode.New) // log goto page
                {
                    this.previousPage = fromPageName;
                    if (toPageName == PlaceDetailsPageName)
                    {
                        this.recRequestStack.Push(new AnalyticsRequestInfo());
                    }
                }
                else // log page exit events
                {
                    // Only a user-initiated back from place details pops both stacks, keeping them
                    // in step with the page back stack.
                    if (fromPageName == PlaceDetailsPageName &&
                        e.NavigationMode == NavigationMode.Back &&
                        e.IsNavigationInitiator)
                    {
                        if (this.recRequestStack.Count > 0)
                        {
                            this.recRequestStack.Pop();
                        }

                        if (this.placeRequestStack.Count > 0)
                        {
                            this.placeRequestStack.Pop();
                        }
                    }
                    else if (fromPageName == DirectionsPageName &&
                              toPageName == MainPageName &&
                              e.NavigationMode == NavigationMode.Back)
                    {
                        // clear extended place stacks when returning to the map from routing
                        this.ClearPlaceRequestStacks();
                    }
                }
            }
        }

        private void OnTimerTicked(object sender, EventArgs e)
        {
            this.TryAssignRootVisual();
        }

        private void TryAssignRootVisual(bool forceAssignCurrentPage = false)
        {
            // The same timer instance is used as the lock, so overlapping ticks and request-time
            // calls assign the frame only once.
            lock (this.timer) // make sure we only do this operation once in case we get re-entered
            {
                if (this.root == null || forceAssignCurrentPage)
                {
                    if (this.root == null)
                    {
                        this.root = ApplicationExtensions.GetRootFrame(Application.Current);
                    }

                    if (this.root != null)
                    {
                        // Handlers are removed before being added so that repeated calls never
                        // subscribe twice.
                        this.root.Navigated -= this.OnAppNavigated;
                        this.root.Navigating -= this.OnAppNavigating;

                        this.root.Navigated += this.OnAppNavigated;
                        this.root.Navigating += this.OnAppNavigating;

                        // subscribing in delayed as per core - just trigger an initial showing
                        this.OnAppNavigated(this.root, new NavigationEventArgs(this.root.CurrentSource, this.root.CurrentSource, NavigationMode.New, false));

                        if (string.IsNullOrEmpty(this.pageName) && this.root.CurrentSource != null)
                        {
                            this.pageName = this.GetPageFromUri(this.root.CurrentSource.OriginalString);
                        }

                        // The 50 ms polling timer stops once the frame has been found.
                        if (this.timer.IsEnabled)
                        {
                            this.timer.Stop();
                        }
                    }
                }
            }
        }

        #endregion

        #region Analytics

        #region Summarize analytics

        // Summary: Filtering argument values
        private Dictionary<string, string> FilterNacParameters(Dictionary<object, object> eventParams)
        {
            var result = new Dictionary<string, string>();

            // Every event carries the current page name, overwriting any CurrentPage value the
            // caller supplied.
            eventParams.AddOrUpdate(NACLogParameters.CurrentPage, CurrentPageName);
            foreach (var kvp in eventParams)
            {
                // Only keys of the NACLogParameters type are forwarded. NACObjectKeys entries and
                // any other keys are dropped here, after ExtractNacObjectInfo has turned them into
                // log parameters.
                if (kvp.Key.GetType() != typeof(NACLogParameters))
                {
                    continue; // skip invalid keys
                }

                string key = kvp.Key.ToString();
                string value = kvp.Value != null ? kvp.Value.ToString() : string.Empty;
                bool isNoneContext = ((NACLogParameters)kvp.Key) == NACLogParameters.Context && value == ActionContext.none.ToString();
                // Parameters whose value is null or empty are dropped entirely rather than sent as
                // empty strings.
                if (!string.IsNullOrEmpty(value)) // zero length value keys will not appear in analytics
                {
                    // Values longer than 999 characters are cut to 999, and the key is added to
                    // the ParameterTruncated list. For example, "PlaceId,ExceptionStackTrace"
                    // records two truncated parameters.
                    if (value.Length > MaxLogLength) // check for truncation
                    {
                        value = value.Substring(0, MaxLogLength);
                        string truncatedValue;
                        if (result.TryGetValue(NACLogParameters.ParameterTruncated.ToString(), out truncatedValue))
                        {
                            truncatedValue += string.Format(CultureInfo.InvariantCulture, ",{0}", key);
                        }

                        truncatedValue = truncatedValue ?? key;
                        // The truncation list is only stored while it stays under 999 characters,
                        // so it can never need truncating itself.
                        if (truncatedValue.Length < MaxLogLength)
                        {
                            result.AddOrUpdate(NACLogParameters.ParameterTruncated.ToString(), truncatedValue);
                        }
                    }

                    // The request id is sent under the literal header-style key rather than the
                    // enum name. Only the first request id value seen is kept.
                    if ((NACLogParameters)kvp.Key == NACLogParameters.XNoSEClientRequestID && !result.ContainsKey(CustomRequestKey))
                    {
                        // the request id value is logged under the custom analytics request key ('X-NoSE-Client-RequestID')
                        result.Add(CustomRequestKey, value);
                    }
                    else if (!isNoneContext && !result.ContainsKey(key))
                    {
                        result.Add(key, value);
                    }
                }
            }

            return result;
        }

        // Summary: Log analytics entry with information derived from seragated NAC keys
        private void LogNacEvent(NACActivity activity, Dictionary<object, object> eventParams)
        {
            if (this.AllowLogging(activity))
            {
                // Object keys must be expanded before filtering, because the filter discards every
                // key that is not a NACLogParameters value.
                eventParams = this.ExtractNacObjectInfo(eventParams);

                var loggedParams = this.FilterNacParameters(eventParams);

                LogNACActivities.LogEvent(this.CurrentPageName, activity.ToString(), loggedParams, NacEventType.ActivityEvent);
            }
        }

        private void LogNmaaEvent(NACActivity activityType, string page, string activityEvent, Dictionary<object, object> eventParams)
        {
            if (this.AllowLogging(activityType))
            {
                // NMAA statistics are forwarded as-is, with no place expansion or truncation.
                // Their keys and values are cast with "as string", so non-string entries become
                // null.
                Dictionary<string, string> nacParameters = eventParams.ToDictionary(param => param.Key as string, param => param.Value as string);
                LogNACActivities.LogEvent(page, activityEvent, nacParameters, NacEventType.ActivityEvent);
            }
        }

        #endregion

        #region Prepare analytics

        private Dictionary<object, object> ExtractNacObjectInfo(Dictionary<object, object> eventParams)
        {
            object extractValue;

            string contextValue = null;
            // A Context supplied as an object key is moved to the log-parameter Context key. The
            // value "none" is removed without replacement.
            if (eventParams.TryGetValue(NACObjectKeys.Context, out extractValue))
            {
                contextValue = extractValue.ToString();
                eventParams.Remove(NACObjectKeys.Context);
                if (contextValue == ActionContext.none.ToString())
                {
                    // we will not send any context value to the backend since its none
                    contextValue = null;
                }
                else
                {
                    eventParams.AddOrUpdate(NACLogParameters.Context, contextValue);
                }
            }

            if (eventParams.TryGetValue(NACObjectKeys.PageUri, out extractValue) && extractValue != null)
            {
                eventParams.AddOrUpdate(NACLogParameters.TargetPage, this.GetPageFromUri(extractValue.ToString()));
            }

            SearchResult sr = null;
            // When a place is on the place stack, the top of the stack takes priority over any
            // Place or SearchResult passed with the event. SkipPlaceStackCheck lets the caller opt
            // out of that priority.
            if (placeRequestStack.Count > 0 && !eventParams.ContainsKey(NACObjectKeys.SkipPlaceStackCheck))
            {
                // The top entry's Results may hold a non-SearchResult, and then no place data is
                // added.
                sr = placeRequestStack.Peek().Results as SearchResult;
            }
            else if (eventParams.TryGetValue(NACObjectKeys.Place, out extractValue))
            {
                sr = extractValue as SearchResult;
            }
            else if (eventParams.TryGetValue(NACObjectKeys.SearchResult, out extractValue))
            {
                sr = extractValue as SearchResult;
            }

            if (sr != null)
            {
                string queryValue = sr.RequestQuery;
                string xNoSERequestId = string.Empty;
                if (eventParams.TryGetValue(NACLogParameters.XNoSEClientRequestID, out extractValue))
                {
                    xNoSERequestId = extractValue as string;
                    // An explicit, non-empty request id passed with the event overrides the query
                    // id stored on the result.
                    queryValue = string.IsNullOrEmpty(xNoSERequestId) ? queryValue : xNoSERequestId;
                }

                // Rank and request id are only attached when there is some query id. A result with
                // neither an id nor a query gets only its PlaceId.
                if (!string.IsNullOrEmpty(queryValue))
                {
                    if (!eventParams.ContainsKey(NACLogParameters.XNoSEClientRequestID))
                    {
                        eventParams.AddOrUpdate(NACLogParameters.XNoSEClientRequestID, sr.RequestQuery);
                    }
                    else if (string.IsNullOrEmpty(xNoSERequestId)) // key exists but value not set
                    {
                        eventParams.AddOrUpdate(NACLogParameters.XNoSEClientRequestID, queryValue);
                    }

                    // A rank of -1 marks an unranked result and is not logged.
                    if (sr.Rank > -1)
                    {
                        eventParams.AddOrUpdate(NACLogParameters.Rank, sr.Rank);
                    }
                }

                if (!string.IsNullOrEmpty(sr.Id))
                {
                    eventParams.AddOrUpdate(NACLogParameters.PlaceId, sr.Id);
                }

                if (sr.IsFavorite && !string.IsNullOrEmpty(contextValue))
                {
                    // For favourites the context gets a "-favorite" suffix. For example, "list"
                    // becomes "list-favorite".
                    eventParams.AddOrUpdate(NACLogParameters.Context, Helper.Template(FavTemplate, contextValue));
                }
            }

            return eventParams;
        }

        private AnalyticsLogLevel GetLogLevelForActivity(NACActivity activity)
        {
            switch (activity)
            {
                case NACActivity.None:
                    return AnalyticsLogLevel.None;
                default:
                    return AnalyticsLogLevel.UsageEvents;
            }
        }

        #endregion

        #region NAC analytics helpers

        private void ResolveLogLevelFromSettings()
        {
            // Any value outside 0 to 3 falls back to None. This lookup only runs when the app
            // starts by activation.
            int log = (int)Application.Current.Resources["IAALogLevel"];
            switch (log)
            {
                case 0:
                    this.logLevel = AnalyticsLogLevel.None;
                    break;
                case 1:
                    this.logLevel = AnalyticsLogLevel.UsageEvents;
                    break;
                case 2:
                    this.logLevel = AnalyticsLogLevel.KeyPerformanceIndicators;
                    break;
                case 3:
                    this.logLevel = AnalyticsLogLevel.All;
                    break;
                default:
                    this.logLevel = AnalyticsLogLevel.None;
                    break;
            }
        }

        private string GetPageFromUri(string uri)
        {
            string result = string.Empty;
            // The frame's URI mapper is applied first, so a mapped short URI resolves to the real
            // page before the name is taken.
            var url = this.uriMapper != null ? this.uriMapper.MapUri(new Uri(uri, UriKind.RelativeOrAbsolute)).OriginalString : uri;

            if (!string.IsNullOrEmpty(url))
            {
                // A "Name.xaml" match is preferred, and the ".xaml" suffix is stripped. For
                // example, "/Views/SearchPage.xaml?q=x" becomes "SearchPage".
                if (PageNameRegex.IsMatch(url))
                {
                    var match = PageNameRegex.Match(url);
                    return match.Value.Replace(".xaml", string.Empty);
                }
                else if (MapperNameRegex.IsMatch(url))
                {
                    var match = MapperNameRegex.Match(url);
                    return match.Value.Replace("/", string.Empty);
                }
            }

            // A URI that matches neither pattern gives an empty page name, which is treated as
            // being outside the app.
            return result;
        }

        #endregion

        private bool AllowLogging(NACActivity activity)
        {
            // Levels are compared numerically, and every activity other than None maps to
            // UsageEvents (1). Logging therefore happens only when the configured level is None
            // (0) or UsageEvents (1).
            return this.AnalyticsEnabled && this.logLevel <= this.GetLogLevelForActivity(activity) && this.logNac != null;
        }

        private void ClearPlaceRequestStacks()
        {
            if (this.placeRequestStack.Count > 0)
            {
                this.placeRequestStack.Clear();
            }

            if (this.recRequestStack.Count > 0)
            {
                this.recRequestStack.Clear();
            }
        }

        #region Event-specific handlers

        private void OnAnalyticsEventFired(object sender, AnalyticsEventArgs e)
        {
            if (e == null || e.CustomParameters == null)
            {
                return;
            }
            if (e.EventType == NACActivity.NmaaStatistics)
            {
                if (e.Activity == null)
                {
                    return;
                }
                this.LogNmaaEvent(e.EventType, MapEngineStatistics.Current.ScreenNameAnalytics, e.Activity, e.CustomParameters);
                return;
            }

            object value;
            if (e.CustomParameters.TryGetValue(NACObjectKeys.Activity, out value))
            {
                if (value.GetType() == typeof(NACActivity))
                {
                    NACActivity act = (NACActivity)value;
                    bool shouldLogActivityEvent = true;
                    // The Activity key is removed before logging, because it is an object key that
                    // the filter would drop anyway, and it must not be seen again on re-entry.
                    e.CustomParameters.Remove(NACObjectKeys.Activity);
                    switch (act)
                    {
                        case NACActivity.StartupTime:
                            shouldLogActivityEvent = false;
                            object durationValue;
                            if (e.CustomParameters.TryGetValue(NACLogParameters.AppStartupDuration, out durationValue))
                            {
                                // The startup duration is only stored here. It is reported with
                                // the session summary on close.
                                this.startupTime = (long)durationValue;
                            }

                            break;
                        case NACActivity.Suggestion:
                            shouldLogActivityEvent = false;
                            // The rank is reset first, so a suggestion that is not found in the
                            // last suggestion list leaves -1 and the next search carries no
                            // suggestion rank.
                            this.searchRequest.SuggestionRank = -1; // 0 is a valid suggestion value, -1 makes it invalid
                            if (this.suggestionRequest.Results is string[]
                                && e.CustomParameters.TryGetValue(NACObjectKeys.Context, out value))
                            {
                                var suggestionValue = value as string;
                                if (!string.IsNullOrEmpty(suggestionValue))
                                {
                                    var suggestions = new List<string>(this.suggestionRequest.Results as string[]);
                                    // IndexOf gives a zero-based rank, or -1 when the text is
                                    // absent. For example, the third suggestion has rank 2.
                                    this.searchRequest.SuggestionRank = suggestions.IndexOf(suggestionValue);
                                }
                            }

                            break;
                        case NACActivity.HistoryCleared:
                            shouldLogActivityEvent = false;
                            this.ClearUserId();
                            break;
                        case NACActivity.SharePlace:
                            // Share is only logged once a media type is known. The first call,
                            // which carries the place, just remembers it for that later call.
                            shouldLogActivityEvent = e.CustomParameters.ContainsKey(NACLogParameters.Media);
                            if (e.CustomParameters.TryGetValue(NACObjectKeys.Place, out value))
                            {
                                // will use this later to populate params
                                this.tempPlace = value as Place;
                            }
                            else if (this.tempPlace != null)
                            {
                                // ShowPlaceDetails equality issue
                                e.CustomParameters.AddOrUpdate(NACObjectKeys.Place, this.tempPlace);
                                e.CustomParameters.AddOrUpdate(NACLogParameters.XNoSEClientRequestID, this.GetCurrentPlaceRequestId());
                                e.CustomParameters.AddOrUpdate(NACLogParameters.Context, this.GetCurrentPlaceContext());
                                this.tempPlace = null; // reset
                            }

                            break;
                        case NACActivity.UploadPhoto:
                        case NACActivity.UploadReview:
                            // Uploads are not logged here. The parameters are kept and logged when
                            // the service returns the upload result.
                            shouldLogActivityEvent = false;
                            if (e.CustomParameters.TryGetValue(NACObjectKeys.Place, out value))
                            {
                                e.CustomParameters.AddOrUpdate(NACLogParameters.XNoSEClientRequestID, this.GetCurrentPlaceRequestId());
                                e.CustomParameters.AddOrUpdate(NACLogParameters.Context, this.GetCurrentPlaceContext());
                            }

                            if (act == NACActivity.UploadReview)
                            {
                                this.uploadReviewRequest.Results = e.CustomParameters;
                            }
                            else
                            {
                                this.uploadPhotoRequest.Results = e.CustomParameters;
                            }

                            break;
                        case NACActivity.WalkGuidanceFinish:
                        case NACActivity.WalkGuidanceCancel:
                            object searchResultValue;
                            bool useSearchResult = e.CustomParameters.TryGetValue(NACObjectKeys.SearchResult, out searchResultValue);
                            e.CustomParameters.AddOrUpdate(NACLogParameters.XNoSEClientRequestID, this.GetCurrentPlaceRequestId(useSearchResult, searchResultValue as SearchResult));
                            e.CustomParameters.AddOrUpdate(NACLogParameters.Context, this.GetCurrentPlaceContext(useSearchResult, searchResultValue as SearchResult));
                            break;
                    }

                    if (shouldLogActivityEvent)
                    {
                        this.LogNacEvent(act, e.CustomParameters);
                    }
                }
            }
            else if (e.CustomParameters.TryGetValue(NACObjectKeys.Context, out value))
            {
                // share feature logs this event during reverse geocoding request, so update place request info
                this.placeRequest.Results = e.CustomParameters;
                this.revGeoRequest.Results = e.CustomParameters;
            }
        }

        private void OnAnalyticsCommandExecuted(object sender, AnalyticsEventArgs e)
        {
            if (e == null || e.CustomParameters == null)
            {
                return;
            }

            // Activity defaults to None, and None is never logged. Commands not matched below
            // therefore only update tracking state.
            NACActivity activity = e.CustomParameters.ContainsKey(NACObjectKeys.Activity)
                && e.CustomParameters[NACObjectKeys.Activity] is NACActivity
                ? (NACActivity)e.CustomParameters[NACObjectKeys.Activity] : NACActivity.None;

            bool getRequestIdFromStack = false;
            bool pickStackTop = false;
            object stackPlace = null;
            if (sender is CallPhoneCommand)
            {
                activity = NACActivity.CallPlace;
                getRequestIdFromStack = true;
            }
            else if (sender is NavigateWebsiteCommand)
            {
                activity = NACActivity.VisitPlaceWebsite;
                getRequestIdFromStack = true;
            }
            else if (sender is ComposeEmailCommand)
            {
                activity = NACActivity.ComposeEmailToPlace;
                getRequestIdFromStack = true;
            }
            else if (sender is PinPlaceCommand)
            {
                activity = NACActivity.PinToStart;
                getRequestIdFromStack = true;
            }
            else if (sender is DirectionsCommand)
            {
                activity = NACActivity.DirectionsQuery;
                getRequestIdFromStack = true;

                ++this.routeRequest.RequestsThisSession;

                // place stack pushed only for directions when leaving first tab(list/map)
                // not for both
                object contextValue;
                if (e.CustomParameters != null && e.CustomParameters.TryGetValue(NACObjectKeys.Context, out contextValue))
                {
                    var context = contextValue.ToString();
                    e.CustomParameters.AddOrUpdate(NACLogParameters.Context, contextValue); // this key is removed later in filter method if value == ActionContext.none
                    // A place is pushed when directions start from the list, or from the map when
                    // it is the directions destination. Other map cases leave the stack unchanged.
                    if ((context == ActionContext.list.ToString() || (context == ActionContext.map.ToString() &&
                         e.CustomParameters.TryGetValue(NACObjectKeys.IsDirectionsDestination, out contextValue) &&
                         contextValue is bool && (bool)contextValue)))
                    {
                        this.AddPlaceToStack(e.CustomParameters);
                    }
                }
            }
            else if (sender is NavigateToPlaceCommand)
            {
                this.AddPlaceToStack(e.CustomParameters);
            }
            else if (sender is MapCommand)
            {
                object showNearByValue;
                // When moving onto the search page's nearby pivot, the most recent recommendation
                // entry becomes the search request, so later lookups find results under
                // SearchPage.
                if (e.CustomParameters != null && e.CustomParameters.TryGetValue(NACObjectKeys.ShowNearbyOnSearchPage, out showNearByValue) && (bool)showNearByValue)
                {
                    // pop last added (search/nearby) from recommendation stack to make it accessible from the search stack 
                    if (this.recRequestStack.Count > 0)
                    {
                        this.searchRequest = this.recRequestStack.Pop();
                    }

                    // clear extended place stack for transition between search and nearby tab when on list or map
                    // sequence is important here, clearPlaceRequest() should always come after recRequestStack.Pop() if any
                    this.ClearPlaceRequestStacks();
                }
            }
            else if (sender is StartGuidanceCommand)
            {
                object transportModeValue;
                if (e.CustomParameters.TryGetValue(NACObjectKeys.TransportMode, out transportModeValue))
                {
                    // The transport mode value is cast directly. Modes other than car, public
                    // transport and walk keep the activity from the parameters.
                    RouteProvider.TransportMode transportMode = (RouteProvider.TransportMode)transportModeValue;
                    getRequestIdFromStack = true;
                    // When the event names a SearchResult, the request id and context are looked
                    // up for that place in the stack instead of the stack top.
                    pickStackTop = e.CustomParameters.TryGetValue(NACObjectKeys.SearchResult, out stackPlace);

                    switch (transportMode)
                    {
                        case RouteProvider.TransportMode.Car:
                            activity = NACActivity.DriveAppStart;
                            break;
                        case RouteProvider.TransportMode.Pt:
                            activity = NACActivity.PtAppStart;
                            break;
                        case RouteProvider.TransportMode.Walk:
                            activity = NACActivity.WalkGuidanceStart;
                            break;
                    }
                }
            }
            else if (sender is ContextChangeCommand) // do not push a new stack
            {
                // bugfix for request ID based on previous navigation
                if (e.CustomParameters.TryGetValue(NACObjectKeys.IsDirectionsDestination, out stackPlace))
                {
                    e.CustomParameters.Remove(NACObjectKeys.IsDirectionsDestination);
                    // This replays the event as a map-destination directions command on a copy of
                    // the parameters, so the destination is pushed and logged. The original event
                    // then skips the place stack check.
                    this.OnAnalyticsCommandExecuted(new DirectionsCommand(ActionContext.map, null, ActionType.DirectionsDestination), new AnalyticsEventArgs(new Dictionary<object, object>(e.CustomParameters)));
                    e.CustomParameters.Remove(NACObjectKeys.Context);
                    e.CustomParameters.Remove(NACObjectKeys.SearchResult);
                    e.CustomParameters.AddOrUpdate(NACObjectKeys.SkipPlaceStackCheck, true);
                }
            }

            if (getRequestIdFromStack)
            {
                e.CustomParameters.AddOrUpdate(NACLogParameters.XNoSEClientRequestID, this.GetCurrentPlaceRequestId(pickStackTop, stackPlace as SearchResult));
                e.CustomParameters.AddOrUpdate(NACLogParameters.Context, this.GetCurrentPlaceContext(pickStackTop, stackPlace as SearchResult));
            }

            if (activity != NACActivity.None)
            {
                this.LogNacEvent(activity, e.CustomParameters);
            }
        }

        // Summary: Push to stack a search result, from the value of either of the following 3 command parameters:
        // SearchResult or Place or customParams object itself
        private void AddPlaceToStack(Dictionary<object, object> customParams = null, SearchResult result = null)
        {
            object extraction;
            if (result == null && customParams != null)
            {
                if (customParams.TryGetValue(NACObjectKeys.Place, out extraction) ||
                    customParams.TryGetValue(NACObjectKeys.SearchResult, out extraction)
                   )
                {
                    result = extraction as SearchResult;
                }
            }

            AnalyticsRequestInfo newPlaceRequestInfo;
            SearchResult peek = this.placeRequestStack.Count > 0 ? this.placeRequestStack.Peek().Results as SearchResult : null;
            // Re-opening the place already on top of the stack replaces that entry instead of
            // stacking a duplicate. The result carrying a query id is chosen, in this order: the
            // existing top, the popped entry, then the incoming result.
            if (peek != null && peek.Equals(result))
            {
                // update request id in existing result object instead of pushing a new one
                newPlaceRequestInfo = this.placeRequestStack.Pop();
                SearchResult target = null;
                if (!string.IsNullOrEmpty(peek.RequestQuery)) // possibly going back without re-rendering so less importance to see place.request id
                {
                    target = peek;
                }
                else if (newPlaceRequestInfo != null && // all places in stack have same query id
                         newPlaceRequestInfo.Results is SearchResult
                         && !string.IsNullOrEmpty(((SearchResult)newPlaceRequestInfo.Results).RequestQuery)) // only first place will have query id
                {
                    target = newPlaceRequestInfo.Results as SearchResult;
                }
                else if (result != null && !string.IsNullOrEmpty(result.RequestQuery)) // navigating to place detail from pin?
                {
                    target = result;
                }

                if (target != null)
                {
                    // preventing multiple key exceptions
                    if (customParams == null)
                    {
                        customParams = new Dictionary<object, object>();
                    }

                    // Place is removed and SearchResult is set, so the later extraction reads the
                    // chosen target through the SearchResult key.
                    customParams.Remove(NACObjectKeys.Place);
                    customParams.AddOrUpdate(NACObjectKeys.SearchResult, target);
                }
            }
            else // new place request
            {
                newPlaceRequestInfo = new AnalyticsRequestInfo
                {
                    Results = result
                };
            }

            if (customParams != null && this.placeRequest != null)
            {
                this.placeRequest.Results = customParams;
                object contextValue;
                if (customParams.TryGetValue(NACObjectKeys.Context, out contextValue) && newPlaceRequestInfo != null)
                {
                    // The context is stored per stack entry so that later place actions can report
                    // where the place was opened from.
                    newPlaceRequestInfo.Context = contextValue.ToString();
                }
            }

            this.placeRequestStack.Push(newPlaceRequestInfo);
        }

        private void OnMapControlIsLiveSightIsVisibleChanging(object sender, LiveSightIsVisibleEventArgs e)
        {
            // summarize ar page exit event reasons

            object reason = null;
            // An absent reason maps to no reason: the switch is skipped and reason stays null.
            LiveSightChangeReason param = e.Reason.GetValueOrDefault();
            if (e.Reason != null)
            {
                switch (param)
                {
                    case LiveSightChangeReason.ApplicationBackKeyPress:
                        reason = ARExitReason.Back;
                        break;
                    case LiveSightChangeReason.MapTap:
                        reason = EntryPoint.InfoBubble;
                        break;
                    case LiveSightChangeReason.OptionMenu:
                        reason = EntryPoint.MapOptions;
                        break;
                    case LiveSightChangeReason.UserTap:
                        reason = ARExitReason.MapTapped;
                        break;
                }
            }

            if (e.IsVisible)
            {
                // ArPage tracking
                if (this.arActivityInfo.Results == null)
                {
                    // Results holds exactly two slots: the entry reason and the exit reason. The
                    // exit slot is filled when AR is hidden.
                    this.arActivityInfo.Results = new object[] { reason, null };
                }

                if (this.arActivityInfo != null)
                {
                    this.arActivityInfo.StartRequestTime = DateTime.Now;
                    // The per-visit around-me counter restarts on every entry. Around-me requests
                    // increment it while AR is open.
                    this.arActivityInfo.RequestsThisSession = 0;
                    this.arActivityInfo.Context = this.CurrentPageName;
                }
            }
            else
            {
                // update exit reason
                object[] results = this.arActivityInfo == null ? null : this.arActivityInfo.Results as object[];
                if (results != null && results.Length == 2)
                {
                    results[1] = reason;
                }

                // log arsummary
                this.HandleArControlStopped();
            }
        }

        private void OnLiveSightLayerViewChanged(object sender, LiveSightViewChangedEventArgs e)
        {
            if (e.Current == LiveSightView.Immersed)
            {
                this.arPlaybackStartTime = DateTime.Now;
                this.LogNacEvent(NACActivity.ArPlayback, new Dictionary<object, object>
                {
                    { NACLogParameters.ArPlaybackAngle, MapService.Current.MapControl.LiveSight == null ? 0 : MapService.Current.MapControl.LiveSight.PlaybackMeasure}
                });
            }
            else if (e.Previous == LiveSightView.Immersed)
            {
                if (this.arPlaybackStartTime != DateTime.MinValue)
                {
                    this.LogNacEvent(NACActivity.ArPlayback, new Dictionary<object, object>
                    {
                        { NACLogParameters.Duration, DateTime.Now.Subtract(this.arPlaybackStartTime).TotalSeconds + this.arPlaybackDuration }
                    });

                    // ArPlayback finalization
                    this.arPlaybackDuration = 0;
                    this.arPlaybackStartTime = DateTime.MinValue;
                }
            }
        }

        // Summary: Log ArSummary events
        private void HandleArControlStopped()
        {
            if (this.arActivityInfo == null || this.arActivityInfo.StartRequestTime == DateTime.MinValue)
            {
                return;
            }

            // The duration is measured in seconds using invariant formatting, for example "42.5".
            string duration = string.Format(CultureInfo.InvariantCulture, "{0}", DateTime.Now.Subtract(this.arActivityInfo.StartRequestTime).TotalSeconds);
            object[] results = this.arActivityInfo.Results as object[];
            // When the entry and exit data is missing, both are reported as Other.
            if (results == null || results.Length != 2) // should be tracking enter & exit
            {
                results = new object[] { EntryPoint.Other, ARExitReason.Other };
            }

            var eventParams = new Dictionary<object, object>
            {
                { NACLogParameters.ArEntryContext, this.arActivityInfo.Context },
                { NACLogParameters.AREntryFeature, results[0] ?? EntryPoint.Other },
                { NACLogParameters.ARExitFeature, results[1] ?? (this.arActivityInfo.Context == this.CurrentPageName // if same page (MapPage), no tap event on Pivot or Pin, hence Other
                    ? ARExitReason.Other : ARExitReason.ContextChange) },
                { NACLogParameters.Duration, duration },
                { NACLogParameters.AroundMeQueriesPerSession, this.arActivityInfo.RequestsThisSession },
                { NACObjectKeys.SkipPlaceStackCheck, true }
            };

            // reset tracking state
            this.arActivityInfo.Results = null;
            this.arActivityInfo.StartRequestTime = DateTime.MinValue;
            this.arActivityInfo.RequestsThisSession = 0;

            this.LogNacEvent(NACActivity.ARSummary, eventParams);
        }

        private void OnMelsanorFavoriteChanged(object sender, MelsanorResultArgs e)
        {
            if (e == null)
            {
                return;
            }

            NACActivity activity;
            switch (e.RequestType)
            {
                case CommunicationRequestType.FavoriteAdded:
                    activity = NACActivity.FavoriteAdded;
                    break;
                case CommunicationRequestType.FavoriteRenamed:
                    activity = NACActivity.FavoriteModified;
                    break;
                case CommunicationRequestType.FavoriteRemoved:
                    activity = NACActivity.FavoriteRemoved;
                    break;
                default:
                    return;
            }

            Place place = e.Data as Place;
            if (place != null)
            {
                var eventParams = new Dictionary<object, object>
                {
                    {NACObjectKeys.Place, place},
                    {NACLogParameters.XNoSEClientRequestID, this.GetCurrentPlaceRequestId()},
                    {NACLogParameters.Context, this.GetCurrentPlaceContext()}
                };

                this.LogNacEvent(activity, eventParams);
            }
        }

        private void OnMelsanorCollectionChanged(object sender, MelsanorResultArgs e)
        {
            if (e == null)
            {
                return;
            }

            NACActivity activity;
            switch (e.RequestType)
            {
                case CommunicationRequestType.CollectionAdded:
                    activity = NACActivity.CollectionAdded;
                    break;
                case CommunicationRequestType.CollectionRenamed:
                    activity = NACActivity.CollectionModified;
                    break;
                case CommunicationRequestType.CollectionRemoved:
                    activity = NACActivity.CollectionRemoved;
                    break;
                default:
                    return;
            }

            // no data logging
            this.LogNacEvent(activity, new Dictionary<object, object> { { NACObjectKeys.SkipPlaceStackCheck, true } });
        }

        private void OnRevGeoRequestReceived(object sender, RevGeoEntityEventArgs e)
        {
            // specific information required if page is PlaceDetailsPage
            if (this.CurrentPageName == PlaceDetailsPageName)
            {
                // The reverse-geocoding result is merged into parameters captured earlier by the
                // context-only event, when there are any.
                var data = this.revGeoRequest.Results as Dictionary<object, object> ?? new Dictionary<object, object>();

                data.AddOrUpdate(NACLogParameters.Type, "Address");
                if (e != null)
                {
                    if (e.Error == null)
                    {
                        data.AddOrUpdate(NACLogParameters.QueryOutcome, e.StartLocation == null
                                ? NACEventOutcome.NoResults
                                : NACEventOutcome.Success);
                    }
                    else
                    {
                        data.AddOrUpdate(NACLogParameters.QueryOutcome, NACEventOutcome.CommunicationException);
                    }
                }

                this.LogRequestResults(this.revGeoRequest, NACActivity.PlaceDetailPageAccessed, data, DateTime.Now);
            }
        }

        private void OnPlaceServiceRequestQueued(object sender, CommunicationResultArgs e)
        {
            switch (e.RequestType)
            {
                case CommunicationRequestType.UploadPhoto:
                    this.uploadPhotoRequest = this.UpdateAnalyticsRequestInfo(this.uploadPhotoRequest, e);
                    break;
                case CommunicationRequestType.UploadReview:
                    this.uploadReviewRequest = this.UpdateAnalyticsRequestInfo(this.uploadReviewRequest, e);
                    break;
                case CommunicationRequestType.GetPlaceSuggestions:
                    this.suggestionRequest = this.UpdateAnalyticsRequestInfo(this.suggestionRequest, e);
                    break;
                case CommunicationRequestType.GetRecommendedPlaces:
                    // The recommendation entry on top, often the empty one pushed on entering
                    // place details, is updated in place rather than stacked again.
                    var beforeInsert = this.recRequestStack.Count > 0 ? this.recRequestStack.Pop() : new AnalyticsRequestInfo();
                    this.recRequestStack.Push(this.UpdateAnalyticsRequestInfo(beforeInsert, e));
                    break;
                case CommunicationRequestType.GetExtendedPlaceInformation:
                    this.placeRequest = this.UpdateAnalyticsRequestInfo(this.placeRequest, e);
                    break;
                case CommunicationRequestType.GetSearchPlaces:
                    this.searchRequest = this.UpdateAnalyticsRequestInfo(this.searchRequest, e);
                    break;
                case CommunicationRequestType.GetPlacesNearby:
                    this.nearbyRequest = this.UpdateAnalyticsRequestInfo(this.nearbyRequest, e);
                    break;
                case CommunicationRequestType.GetExplorePlaces:
                    this.exploreRequest = this.UpdateAnalyticsRequestInfo(this.exploreRequest, e);
                    break;
                case CommunicationRequestType.GetAroundMePlaces:
                    // The query, for example the category id, is parked in Results until the
                    // response arrives. There it is logged as AroundMeCategoryId and then replaced
                    // by the results.
                    this.aroundMeRequest.Results = e.Query; // temporarily set the id of request in Results field
                    this.aroundMeRequest = this.UpdateAnalyticsRequestInfo(this.aroundMeRequest, e);
                    ++this.arActivityInfo.RequestsThisSession;
                    break;
                case CommunicationRequestType.GetMorePlacePaginationCollection:
                    break;
                case CommunicationRequestType.GetShortUrl:
                    break;
            }
        }

        private AnalyticsRequestInfo UpdateAnalyticsRequestInfo(AnalyticsRequestInfo info, CommunicationResultArgs args)
        {
            return this.HandleUpdateAnalyticsRequestInfo(args.RequestTicket, info, args.Result as AnalyticsContent);
        }

        private AnalyticsRequestInfo HandleUpdateAnalyticsRequestInfo(Guid requestId, AnalyticsRequestInfo info, AnalyticsContent content)
        {
            if (info != null)
            {
                // Each queued request increments the session count and replaces the ticket, start
                // time and request id. Only the response whose ticket matches the latest request
                // is logged.
                info.RequestsThisSession++;
                info.Handle = requestId;
                info.StartRequestTime = DateTime.Now;
                info.RequestQuery = content == null ? string.Empty : content.RequestId;
            }

            return info;
        }

        private void OnPlaceServiceResultReceived(object sender, CommunicationResultArgs e)
        {
            // Failed requests return here, so the failure branch of the outcome mapping is not
            // reached from this handler.
            if (e.Failed)
            {
                return;
            }

            DateTime requestReceivedTime = DateTime.Now;

            NACActivity activity = NACActivity.None;
            AnalyticsRequestInfo requestInfo = null;

            ResultOrigin resultOrigin = ResultOrigin.Unknown;
            Dictionary<object, object> eventParams = new Dictionary<object, object>();

            switch (e.RequestType)
            {
                case CommunicationRequestType.GetPlaceSuggestions:
                    eventParams.Add(NACLogParameters.SuggestionQuery, e.Query);
                    eventParams.AddOrUpdate(NACObjectKeys.SkipPlaceStackCheck, true);
                    this.suggestionRequest.Results = e.Result;
                    requestInfo = this.suggestionRequest;
                    break;
                case CommunicationRequestType.GetExtendedPlaceInformation:
                    Place place = e.Result as Place;
                    if (place != null)
                    {
                        System.Windows.Threading.Dispatcher current = Deployment.Current.Dispatcher;
                        // Place details are handled on the UI dispatcher so they can read the
                        // frame's back stack. Logging for this case happens inside the callback,
                        // because the outer requestInfo is still null at the final check below.
                        current.BeginInvoke(() =>
                        {
                            this.placeRequest.RequestQuery = this.GetLastRequestIdInBackstack(place as SearchResult) ?? this.placeRequest.RequestQuery;
                            activity = NACActivity.PlaceDetailPageAccessed;
                            // Without an id the type is Address for online places. Offline places
                            // and places with ids are Region when they have a valid bounding box
                            // and Place otherwise.
                            string resultType = string.IsNullOrEmpty(place.Id) ? (!place.IsOffline ? "Address" : (place.IsBoundingBoxValid ? "Region" : "Place")) : (place.IsBoundingBoxValid ? "Region" : "Place"); // recommendation sdk issue
                            resultOrigin = place.IsOffline ? ResultOrigin.Offline : ResultOrigin.Online;

                            if (this.placeRequest.Results is Dictionary<object, object>)
                            {
                                var copy = this.placeRequest.Results as Dictionary<object, object>;
                                foreach (var param in copy)
                                {
                                    if (param.Key != null && param.Value != null)
                                    {
                                        eventParams.AddOrUpdate(param.Key, param.Value);
                                    }
                                }
                            }

                            eventParams.AddOrUpdate(NACLogParameters.Type, resultType);
                            eventParams.AddOrUpdate(NACLogParameters.PlaceId, place.Id);
                            eventParams.Add(NACLogParameters.ResultOrigin, resultOrigin);

                            // push either a result sent from pp/list or update the requestId on the stack's top
                            this.AddPlaceToStack(this.placeRequest.Results as Dictionary<object, object>, place as SearchResult);

                            requestInfo = this.placeRequest;
                            if (requestInfo != null && e.RequestTicket == requestInfo.Handle)
                            {
                                this.AddQueryOutcomeForCommunicationResult(ref eventParams, e);
                                this.LogRequestResults(requestInfo, activity, eventParams, requestReceivedTime);
                            }
                        });
                    }

                    break;
                case CommunicationRequestType.GetSearchPlaces:
                    activity = NACActivity.Search;
                    requestInfo = this.searchRequest;

                    if (this.searchRequest.SuggestionRank > -1)
                    {
                        eventParams.Add(NACLogParameters.SearchSuggestionRank, this.searchRequest.SuggestionRank);
                        // The suggestion rank is used once and then reset, so it attaches only to
                        // the first search after a suggestion.
                        this.searchRequest.SuggestionRank = -1; // reset, since analytics cannot process '-1'
                    }

                    this.suggestionRequest.Results = null;
                    this.searchRequest = this.UpdateRequestInfoWithResults(this.searchRequest, e, out resultOrigin);
                    eventParams.Add(NACLogParameters.ResultOrigin, resultOrigin);

                    // push individual places on backstack when user clicks pin (in searchPage), as per the behavior
                    // in PlaceDetailsPage's OnNavigatedTo there is a subsequent request for extended place info, when its
                    // a pin tap leading to a new request queued (i.e.; calling the Extended call again via url)
                    // where push to the stack will update the requestId field based on the current peek into the stack.
                    eventParams.AddOrUpdate(NACObjectKeys.SkipPlaceStackCheck, true); // we never want to update requestId in SP because of this event

                    break;
                case CommunicationRequestType.GetRecommendedPlaces:
                    var beforeInsert = this.recRequestStack.Count > 0 ? this.recRequestStack.Pop() : new AnalyticsRequestInfo(); // new instance for my places/fav tabs
                    // always a new stack peek here
                    this.recRequestStack.Push(this.UpdateRequestInfoWithResults(beforeInsert, e, out resultOrigin));
                    // The logging activity stays None for recommendations, so only the stack is
                    // updated and nothing is logged.
                    requestInfo = this.recRequestStack.Peek();
                    eventParams.Add(NACLogParameters.ResultOrigin, resultOrigin);
                    break;
                case CommunicationRequestType.GetPlacesNearby:
                    activity = NACActivity.NearbyPlaceQuery;
                    this.nearbyRequest = this.UpdateRequestInfoWithResults(this.nearbyRequest, e, out resultOrigin);
                    requestInfo = this.nearbyRequest;
                    eventParams.Add(NACLogParameters.NearbyPlaceQueryCategory, e.Query);
                    eventParams.Add(NACLogParameters.ResultOrigin, resultOrigin);
                    eventParams.AddOrUpdate(NACObjectKeys.SkipPlaceStackCheck, true); // see SP handler above
                    break;
                case CommunicationRequestType.UploadPhoto:
                    activity = NACActivity.UploadPhoto;
                    requestInfo = this.uploadPhotoRequest;
                    // Upload events reuse the parameters saved when the command fired. When none
                    // were saved, LogRequestResults replaces the null with an empty map.
                    eventParams = this.uploadPhotoRequest.Results as Dictionary<object, object>;
                    break;
                case CommunicationRequestType.UploadReview:
                    activity = NACActivity.UploadReview;
                    requestInfo = this.uploadReviewRequest;
                    eventParams = this.uploadReviewRequest.Results as Dictionary<object, object>;
                    break;
                case CommunicationRequestType.GetAroundMePlaces:
                    activity = NACActivity.AroundMe;
                    requestInfo = this.aroundMeRequest;
                    eventParams.AddOrUpdate(NACLogParameters.AroundMeCategoryId, this.aroundMeRequest.Results);
                    this.aroundMeRequest = this.UpdateRequestInfoWithResults(this.aroundMeRequest, e, out resultOrigin);
                    eventParams.AddOrUpdate(NACObjectKeys.SkipPlaceStackCheck, true); // see SP handler above
                    break;
                case CommunicationRequestType.GetMorePlacePaginationCollection:
                    break;
                case CommunicationRequestType.GetExplorePlaces:
                    break;
                case CommunicationRequestType.GetShortUrl:
                    break;
            }

            if (requestInfo != null && e.RequestTicket == requestInfo.Handle)
            {
                this.AddQueryOutcomeForCommunicationResult(ref eventParams, e);
                this.LogRequestResults(requestInfo, activity, eventParams, requestReceivedTime);
            }
        }

        // Log NAC tap events on map (e.g. Venues, PT MapIcons)
        private void OnMapEngineObjectTap(object sender, MapObjectTappedEventArgs args)
        {
            if (args != null && args.MapObject is PtInfoBubbleData)
            {
                this.LogNacEvent(NACActivity.PtStationTapped, new Dictionary<object, object>
                {
                    { NACLogParameters.Context, ActionContext.map }
                });
            }
        }

        // Log NAC venue download on map
        private void OnNacVenueDownload(object sender, EventArgs eventArgs)
        {
            var venue = sender as VenueObject;
            if (venue == null)
            {
                return;
            }

            Dictionary<object, object> eventParams = this.ExtractVenueParams(venue, NACActivity.VenueDownload);
            if (eventParams != null)
            {
                this.LogNacEvent(NACActivity.VenueDownload, eventParams);
            }
        }

        // Log NAC venue tap on map
        private void OnNacVenueTap(object sender, EventArgs e)
        {
            var venueLayer = sender as VenueCoreLayer;
            if (venueLayer == null)
            {
                return;
            }

            Building building = venueLayer.BuildingCollection.SelectedBuilding != null
                ? venueLayer.BuildingCollection.SelectedBuilding.Building
                : null;

            if (building == null)
            {
                return;
            }

            Dictionary<object, object> eventParams = this.ExtractVenueParams(building.ToVenueObject(), NACActivity.VenueTap);
            if (eventParams != null)
            {
                this.LogNacEvent(NACActivity.VenueTap, eventParams);
            }
        }

        // Log NAC venue change floor on map
        private void OnNacVenueFloorChanged(object sender, EventArgs eventArgs)
        {
            var floor = sender as Floor;
            if (floor == null)
            {
                return;
            }

            VenueCoreLayer venueLayer = MapService.Current.MapControl.Layers.VenueLayer;
            Building building = venueLayer.BuildingCollection.SelectedBuilding != null
                ? venueLayer.BuildingCollection.SelectedBuilding.Building
                : null;

            if (building == null)
            {
                return;
            }

            Dictionary<object, object> eventParams = this.ExtractVenueParams(building.ToVenueObject(), NACActivity.VenueSwitchFloor);
            if (eventParams != null)
            {
                eventParams.Add(NACLogParameters.VenueFloor, floor.Index);
                this.LogNacEvent(NACActivity.VenueSwitchFloor, eventParams);
            }
        }

        private Dictionary<object, object> ExtractVenueParams(VenueObject venue, NACActivity activity)
        {
            Dictionary<object, object> result = null;
            try
            {
                // A location fix is only consulted when positioning is enabled. Otherwise the user
                // is reported as outside.
                bool isInInsideVenue = LocationServices.IsPositioningEnabled
                    && MapMathHelper.IsInside(venue.VenueData.BuildingBoundingBox, MapService.Current.MapControl.LocationSource.Location);

                result = new Dictionary<object, object>
                {
                    { NACLogParameters.VenueId, venue.Id },
                    { NACLogParameters.VenueName, venue.Title },
                    { NACLogParameters.VenueCityCountry, venue.Address.City + ", " + venue.Address.CountryCode }
                };

                if (activity == NACActivity.VenueDownload || activity == NACActivity.VenueTap)
                {
                    result.Add(NACLogParameters.VenueIsUserInside, isInInsideVenue);
                }
            }
            catch (Exception)
            {
                // skip when venue data is null or unexpected errors occurr 
            }

            return result;
        }

        private void AddQueryOutcomeForCommunicationResult(ref Dictionary<object, object> eventParams, CommunicationResultArgs args)
        {
            if (args == null || eventParams == null)
            {
                return;
            }
            if (!args.Failed)
            {
                // An empty result array counts as NoResults, and so does a null result. Any other
                // non-null result counts as Success.
                bool responseSuccess = args.Result is object[] ? (args.Result as object[]).Any() : args.Result != null;
                eventParams.AddOrUpdate(NACLogParameters.QueryOutcome, responseSuccess ? NACEventOutcome.Success : NACEventOutcome.NoResults);
            }
            else
            {
                NACEventOutcome outcome = NACEventOutcome.UnknownError;
                switch (args.FailReason)
                {
                    case CommunicationFailReason.CommunicationException:
                        outcome = NACEventOutcome.CommunicationException;
                        break;
                    case CommunicationFailReason.CommunicationTimeout:
                        outcome = NACEventOutcome.CommunicationTimeout;
                        break;
                    case CommunicationFailReason.CommunicationNoNetwork:
                        outcome = NACEventOutcome.CommunicationNoNetwork;
                        break;
                    case CommunicationFailReason.CommunicationAborted:
                        outcome = NACEventOutcome.CommunicationAborted;
                        break;
                    case CommunicationFailReason.AddContentFailed:
                        outcome = NACEventOutcome.AddContentFailed;
                        break;
                }

                eventParams.AddOrUpdate(NACLogParameters.QueryOutcome, outcome);
            }
        }

        // Summary: update the contents of an object to reflect results/metadata of a map/search request
        private AnalyticsRequestInfo UpdateRequestInfoWithResults(AnalyticsRequestInfo info, CommunicationResultArgs e, out ResultOrigin resultOrigin)
        {
            resultOrigin = ResultOrigin.Unknown;
            if (info == null)
            {
                return null;
            }

            var searchResultArray = e.Result as SearchResult[];
            // Results are cleared first, so a response of an unexpected type leaves no stale
            // results behind.
            info.Results = null;
            // Results are only stored when a request id is known. Each result is stamped with that
            // id, so later actions on it report the list it came from.
            if (searchResultArray != null && info.RequestQuery != null)
            {
                foreach (var result in searchResultArray)
                {
                    result.RequestQuery = info.RequestQuery;
                }

                info.Results = searchResultArray;
                if (searchResultArray.Length > 0)
                {
                    // The origin is taken from the first result only, and an empty list leaves it
                    // Unknown.
                    resultOrigin = searchResultArray[0].IsOffline ? ResultOrigin.Offline : ResultOrigin.Online;
                }
            }
            else
            {
                var place = e.Result as Place;
                if (place != null)
                {
                    info.Results = place;
                    resultOrigin = place.IsOffline ? ResultOrigin.Offline : ResultOrigin.Online;
                }
            }

            return info;
        }

        private string GetLastRequestIdInBackstack(SearchResult place)
        {
            // get last request id in backstack (ordered by latest first )
            if (this.root != null && this.root.BackStack != null)
            {
                var backstack = this.root.BackStack as Stack<JournalEntry>;
                JournalEntry[] journals = backstack != null && backstack.Any()
                    ? backstack.ToArray()
                    : null;

                if (journals != null)
                {
                    string distinctPreviousRequestId = string.Empty;

                    // don't bother going any deeper than the first one
                    int cur = 0;

                    // bug fix for request id hue to previous page query being used instead of actual result page
                    while (cur < journals.Length - 1 && string.IsNullOrEmpty(distinctPreviousRequestId))
                    {
                        JournalEntry entry = journals[cur++];
                        string pageName = entry != null && entry.Source != null ? this.GetPageFromUri(entry.Source.OriginalString) : string.Empty;
                        var src = this.FindSearchResultByPage(pageName, place);
                        if (src != null)
                        {
                            distinctPreviousRequestId = src.RequestQuery;
                        }
                    }

                    // An empty string is returned when no page matched. Callers that use ?? only
                    // fall back on null, which this path never returns.
                    return distinctPreviousRequestId;
                }
            }

            return string.Empty;
        }

        // Summary: finds the given result among the results of the request that belongs to a page
        private SearchResult FindSearchResultByPage(string page, SearchResult result)
        {
            if (!string.IsNullOrEmpty(page) && result != null)
            {
                SearchResult found = null;
                if (page == PlaceDetailsPageName)
                {
                    // Recommendation entries are searched from the newest to the oldest.
                    AnalyticsRequestInfo[] requests = this.recRequestStack.ToArray();
                    for (int i = 0; found == null && i < requests.Length; i++)
                    {
                        found = this.FindSearchResultInRequestInfo(requests[i], result);
                    }
                }
                else if (page == NearbyPageName)
                {
                    // A nearby page result can come from either the nearby or the around-me
                    // request.
                    found = this.FindSearchResultInRequestInfo(this.nearbyRequest, result) ?? this.FindSearchResultInRequestInfo(this.aroundMeRequest, result);
                }
                else if (page == SearchPageName || page == DirectionsPageName)
                {
                    found = this.FindSearchResultInRequestInfo(this.searchRequest, result);
                }
                else
                {
                    found = this.FindSearchResultInRequestInfo(this.nearbyRequest, result) ?? this.FindSearchResultInRequestInfo(this.nearbyRequest, result);
                }

                return found;
            }

            return null;
        }

        private SearchResult FindSearchResultInRequestInfo(AnalyticsRequestInfo info, SearchResult target)
        {
            if (target != null && info.Results != null)
            {
                SearchResult[] results = info.Results as SearchResult[];
                for (int i = 0; results != null && i < results.Length; i++)
                {
                    if (target.Equals(results[i]))
                    {
                        return results[i];
                    }
                }
            }

            return null;
        }

        private void LogRequestResults(AnalyticsRequestInfo request, NACActivity activity, Dictionary<object, object> eventParams, DateTime logTime)
        {
            if (activity == NACActivity.None || request == null)
            {
                return;
            }

            if (eventParams == null)
            {
                eventParams = new Dictionary<object, object>();
            }

            // The wait time is in milliseconds using invariant formatting, for example "350". An
            // unset start time gives an empty value, so the parameter is dropped.
            string waitTime = string.Format(CultureInfo.InvariantCulture, "{0}", logTime.Subtract(request.StartRequestTime).TotalMilliseconds);

            // 1. for any possible exceptions; uninitialized
            // 2. having logTime & startTime equal will lead to a wait time of '0'
            if (logTime == DateTime.MinValue || request.StartRequestTime == DateTime.MinValue)
            {
                waitTime = string.Empty;
            }

            if (eventParams.ContainsKey(NACLogParameters.WaitForResponseDuration))
            {
                eventParams[NACLogParameters.WaitForResponseDuration] = waitTime;
            }
            else
            {
                eventParams.Add(NACLogParameters.WaitForResponseDuration, waitTime);
            }

            string queryValue = request.RequestQuery;
            // A request id already in the parameters is kept. The request's own id only fills the
            // gap.
            if (!string.IsNullOrEmpty(queryValue) && !eventParams.ContainsKey(NACLogParameters.XNoSEClientRequestID))
            {
                eventParams.Add(NACLogParameters.XNoSEClientRequestID, queryValue);
            }

            this.LogNacEvent(activity, eventParams);
        }

        private string GetCurrentPlaceRequestId(bool searchBackstack = false, SearchResult target = null)
        {
            if (this.placeRequestStack.Count > 0)
            {
                // search based on run time type for now (value top/second level stack be the same)
                if (searchBackstack && target != null)
                {
                    // Entries are matched by place id because stack entries can be different
                    // objects for the same place. The first match from the top wins.
                    foreach (var request in this.placeRequestStack)
                    {
                        SearchResult sr = request.Results as SearchResult;
                        if (sr != null && target.Id == sr.Id) // searching by reference will not give expected results for
                        {
                            return sr.RequestQuery;
                        }
                    }
                }
                else
                {
                    AnalyticsRequestInfo request = this.placeRequestStack.Peek();
                    SearchResult sr = request.Results as SearchResult;
                    if (sr != null)
                    {
                        // return even if empty: calling search.reverseGeocode search.show (resulting in InvalidOperationException on pp page)
                        if (!string.IsNullOrEmpty(sr.RequestQuery))
                        {
                            return sr.RequestQuery;
                        }

                        // for navigating via pins
                        return this.GetLastRequestIdInBackstack(sr);
                    }
                }
            }

            return string.Empty;
        }

        private string GetCurrentPlaceContext(bool searchBackstack = false, SearchResult target = null)
        {
            if (this.placeRequestStack.Count > 0)
            {
                // search based on run time type for now (value top/second level stack be the same)
                if (searchBackstack && target != null)
                {
                    foreach (var request in this.placeRequestStack)
                    {
                        SearchResult sr = request.Results as SearchResult;
                        if (sr != null && target.Id == sr.Id) // searching by reference will not give expected results for
                        {
                            return request.Context;
                        }
                    }
                }
                else
                {
                    AnalyticsRequestInfo request = this.placeRequestStack.Peek();
                    return request.Context;
                }
            }

            // An empty context is dropped by the filter, which avoids sending nulls.
            return string.Empty; // cannot be null, appropriate value checks in filter method
        }

        private void InitializeRequestInfoObjects()
        {
            this.searchRequest = new AnalyticsRequestInfo();
            this.placeRequest = new AnalyticsRequestInfo();
            this.suggestionRequest = new AnalyticsRequestInfo();
            this.routeRequest = new AnalyticsRequestInfo();
            this.uploadPhotoRequest = new AnalyticsRequestInfo();
            this.uploadReviewRequest = new AnalyticsRequestInfo();
            this.nearbyRequest = new AnalyticsRequestInfo();
            this.exploreRequest = new AnalyticsRequestInfo();
            this.revGeoRequest = new AnalyticsRequestInfo();
            this.arActivityInfo = new AnalyticsRequestInfo();
            this.aroundMeRequest = new AnalyticsRequestInfo();
        }
        #endregion

        #region XNoSEClientRequestID analytics generation

        private const string SavedUserIdInfo = "SavedUserInfo.json";
        private const string DirectionsPageName = "DirectionsPage";
        private const string MainPageName = "Main";
        private const string NearbyPageName = "NearbyPage";
        private const string PlaceDetailsPageName = "PlaceDetailsPage";
        private const string SearchPageName = "SearchPage";
        private const string FavTemplate = "{0}-favorite";
        
        // Summary: The following header will be sent with requests for analytics
        private readonly string newIdFormat;
        private readonly string idFormat;
        private readonly string requestIdFormat;
        private readonly string requestContextFormat;
        private const string CustomRequestKey = "X-NoSE-Client-RequestID";
        private const int MaxLogLength = 999;
        private const int RandomHexIdLength = 16;
        private const int MaxUserIdLifetime = 30; // in days

        public struct UserIdInfo
        {
            public string Id;
            public DateTime CreatedDate;
        }

        private string GetRequestContext(CommunicationRequestType type, SearchResult result)
        {
            string query = string.Empty;
            string rank = string.Empty;
            // A search started from a suggestion is tied to the suggestion request and to the
            // suggestion's position in the list. A rank of -1 means the search did not come from a
            // suggestion.
            if (type == CommunicationRequestType.GetSearchPlaces && this.searchRequest.SuggestionRank > -1)
            {
                query = this.suggestionRequest.RequestQuery;
                rank = this.searchRequest.SuggestionRank.ToString(CultureInfo.InvariantCulture);
            }
            else if (result != null && !string.IsNullOrEmpty(this.previousPage))
            {
                SearchResult previousResult = this.FindSearchResultByPage(this.previousPage, result);
                if (previousResult != null && !string.IsNullOrEmpty(previousResult.RequestQuery))
                {
                    query = previousResult.RequestQuery;
                    // Ranks of -1 or less mean "no rank" and are written as an empty field, not as
                    // a negative number.
                    rank = result.Rank <= -1 ? string.Empty : result.Rank.ToString(CultureInfo.InvariantCulture);
                }
            }
            else if (type == CommunicationRequestType.GetRecommendedPlaces)
            {
                query = this.placeRequest.RequestQuery;
            }

            if (string.IsNullOrEmpty(query))
            {
                return string.Empty;
            }

            // The context string is "query:rank:previousPage". The rank part may be empty, as in
            // "abc::SearchPage". When no query was found the whole context is empty rather than a
            // string of bare colons.
            return string.Format(CultureInfo.InvariantCulture, this.requestContextFormat, query, rank, this.previousPage);
        }

        private string GetRequestId()
        {
            // The request id is "rid" followed by 16 random hex digits, an underscore and the UTC
            // milliseconds since 1970 formatted with "#" so no fraction is written. An example is
            // "rid0A1B2C3D4E5F6071_1400000000000".
            return string.Format(CultureInfo.InvariantCulture, this.requestIdFormat, this.GetRandomHexNumber(RandomHexIdLength), DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1, 0, 0, 0)).TotalMilliseconds.ToString("#"));
        }

        // On the client side, "X-NoSE-Client-RequestID" is built by combining a random 16 digit id
        // and a timestamp (milliseconds from epoch).
        private string GetRandomHexNumber(int digits)
        {
            // Each random byte yields two hex digits, so the buffer holds half the requested
            // digits, rounded up. For 16 digits that is 8 bytes giving 16 characters; for an odd
            // count such as 5 it is 3 bytes giving 6 characters, and the Substring cuts the result
            // back to 5.
            byte[] buffer = new byte[(digits + 1) / 2];
            new RNGCryptoServiceProvider().GetBytes(buffer);
            string result = buffer.Aggregate(string.Empty, (current, b) => current + b.ToString("X2"));
            return result.Substring(0, digits);
        }

        private UserIdInfo userInfo;
        /// <summary>
        /// This writes a new id to isolated storage every time it is called. Callers keep the
        /// returned value in userInfo, which acts as the in-memory cache.
        /// </summary>
        private UserIdInfo CreateAndSaveNewUserInfo(bool saveAsNew)
        {
            // An id created because the stored file was missing or unreadable uses the "uid{0}i"
            // format. An id created on rotation or when history is cleared uses the plain "uid{0}"
            // format, so the two cases can be told apart downstream.
            UserIdInfo userInfo = new UserIdInfo
            {
                Id = string.Format(
                    CultureInfo.InvariantCulture,
                    saveAsNew ? this.newIdFormat : this.idFormat,
                    this.GetRandomHexNumber(RandomHexIdLength)),
                CreatedDate = DateTime.Now
            };

            using (IsolatedStorageFile isolated = IsolatedStorageFile.GetUserStoreForApplication())
            using (IsolatedStorageFileStream stream = isolated.CreateFile(SavedUserIdInfo))
            {
                DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(UserIdInfo));
                jsonSerializer.WriteObject(stream, userInfo);
            }

            return userInfo;
        }

        #endregion

        #endregion
    }
}
