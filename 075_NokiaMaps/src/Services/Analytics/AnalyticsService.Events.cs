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
    // Moved unchanged out of AnalyticsService.cs, and left out of the build: the event bindings and the
    // handlers reach the place requests, AR, venue, route and command parts that this fragment lacks.
    public partial class AnalyticsService
    {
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

        #region Bind Events

        partial void BindEvents()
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

        partial void UnbindEvents()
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

        #endregion
    }
}
