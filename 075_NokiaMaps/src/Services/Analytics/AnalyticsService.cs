using Microsoft.Devices.Sensors;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Info;
using Microsoft.Phone.Shell;
using Nokia.Analytics;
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
    public partial class AnalyticsService : IApplicationService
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
        // Their bodies are in AnalyticsService.Events.cs, which stays out of the build (see the README).
        partial void BindEvents();
        partial void UnbindEvents();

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
