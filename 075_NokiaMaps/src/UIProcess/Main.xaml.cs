/*
 * Code-behind for the main map page. The constructor points the application bar commands at other
 * pages. OnNavigatedTo resets the shared map control's offsets and restores a saved
 * DefaultMapNavigationMessage. On a new navigation it also puts the message's markers on the map,
 * reverse-geocoding the message's center for protocol launches, and reports startup time.
 * BindEvents and UnbindEvents attach and remove matching handlers for map resolve, LiveSight
 * visibility, account sign-in and menu clicks. The isAppToAppContext flag is set in OnNavigatedTo,
 * read by HandleFavoriteInfoBubble and cleared by HandlePageNavigationChanged.
 */
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Phone.Applications.Common.Commands;
using Microsoft.Phone.Shell;
using Nokia.Maps.Extensions.UIComponents;
using Nokia.Maps.Logging;
using Nokia.Maps.Navigation;
using Nokia.Maps.Navigation.Mapper;
using Nokia.Maps.Navigation.Mapper.Protocol;
using Nokia.Maps.Navigation.Routing;
using Nokia.Maps.Navigation.Routing.Protocol;
using Nokia.Maps.OneWorld;
using Nokia.Maps.Rendering;
using Nokia.Maps.Rendering.CloudShapes;
using Nokia.Maps.Services;
using Nokia.Maps.Services.Analytics;
using Nokia.Maps.Services.Entities.Place;
using Nokia.Maps.Services.Events;
using Nokia.Maps.UIComponents;
using Nokia.Maps.UIComponents.Helper;
using Nokia.Maps.UIComponents.InfoBubble.Data;
using Nokia.Maps.UIComponents.Map.Utils;
using Nokia.Maps.UIComponents.MapEngines.NMAA;
using Nokia.Maps.UIComponents.MapToolsShearableLayout;
using Nokia.Maps.UIComponents.My360.ViewModels;
using Nokia.Maps.UIComponents.Weather;
using Nokia.Maps.UIProcess.Commands;
using System.Windows;
using System.Windows.Navigation;
using System.Windows.Resources;
using System.Windows.Threading;

namespace Nokia.Maps.UIProcess
{
    public class Main : AppBasePage
    {
        /// <summary>
        /// True only when a new navigation reached this page with an empty back stack through the
        /// protocol entry point. While it is true, HandleFavoriteInfoBubble attaches no
        /// closed-bubble cleanup.
        /// </summary>
        private bool isAppToAppContext = false;
        /// <summary>
        /// Both PageUri and InitializeComponent's LoadComponent use this path, so the page identity
        /// and the loaded XAML stay the same.
        /// </summary>
        public const string PageUrl = "/Nokia.Maps;component/UIProcess/Main.xaml";
        /// <summary>
        /// Shared by the constructor, OnNavigatedTo and the feedback menu click, which all call
        /// into the same helper instance.
        /// </summary>
        private readonly FeedbackHelper feedback = new FeedbackHelper();

        internal Nokia.Maps.UIProcess.AppBasePage MainPage;
        internal System.Windows.Controls.Grid LayoutRoot;
        internal System.Windows.VisualStateGroup CommonStates;
        internal System.Windows.VisualState Normal;
        internal System.Windows.VisualState Loading;
        internal Nokia.Maps.UIComponents.BindableApplicationBar TheApplicationBar;
        internal Nokia.Maps.UIComponents.BindableApplicationBarIconButton SearchAppBarIconButton;
        internal Nokia.Maps.UIComponents.BindableApplicationBarIconButton PlacesAppBarIconButton;
        internal Nokia.Maps.UIComponents.BindableApplicationBarIconButton CollectionsAppBarIconButton;
        internal Nokia.Maps.UIComponents.BindableApplicationBarMenuItem DirectionsAppBarMenuItem;
        internal Nokia.Maps.UIComponents.BindableApplicationBarMenuItem ManageMapsAppBarMenuItem;
        internal Nokia.Maps.UIComponents.BindableApplicationBarMenuItem SettingsAppBarMenuItem;
        internal Nokia.Maps.UIComponents.BindableApplicationBarMenuItem FeedbackAppBarMenuItem;
        internal Nokia.Maps.UIComponents.BindableApplicationBarMenuItem AboutAppBarMenuItem;
        internal Nokia.Maps.UIComponents.BindableApplicationBarMenuItem SSOLoginAppBarMenuItem;
        internal System.Windows.Controls.Grid LoadingGrid;
        /// <summary>
        /// Set by InitializeComponent so the XAML is loaded and the fields are looked up at most
        /// once per instance.
        /// </summary>
        private bool _contentLoaded;

        public Main() :
            base(AppBasePage.PageType.Context)
        {
            // Must run before anything below, because it fills the application bar fields through
            // FindName; until then they are null.
            this.InitializeComponent();

            LayoutRoot.FlowDirection = ScreenHelper.FlowDirection;
            IsTabStop = true;

            if (TheApplicationBar != null)
            {
                IApplicationBar appBar = TheApplicationBar;

                // Directions opens DirectionsPage with a message that enters directions mode,
                // starts with the expandable panel open and turns Tracking off.
                DirectionsAppBarMenuItem.Command = new ContextChangeCommand("/Nokia.Maps;component/UIProcess/DirectionsPage.xaml", new DirectionsNavigationMessage(NavigationMessageType.EnterDirectionsMode, null, null, new UIComponents.ExpandableComponentData()
                    {
                        IsOpen = true,
                    })
                {
                    Tracking = false
                }, false, AnalyticsService.EntryPoint.ApplicationBar);

                // Search passes no navigation message, unlike the other three commands.
                SearchAppBarIconButton.Command = new ContextChangeCommand("/Nokia.Maps;component/UIProcess/SearchPage.xaml", null, false, AnalyticsService.EntryPoint.ApplicationBar);

                PlacesAppBarIconButton.Command = new ContextChangeCommand("/Nokia.Maps;component/UIProcess/NearbyPage.xaml", new MapNavigationMessage(NavigationMessageType.ViewMap)
                {
                    Tracking = false
                }, true, AnalyticsService.EntryPoint.ApplicationBar);

                CollectionsAppBarIconButton.Command = new ContextChangeCommand("/Nokia.Maps;component/UIProcess/CollectionsPage.xaml", new CollectionsNavigationMessage()
                {
                    Tracking = false
                }, true, AnalyticsService.EntryPoint.ApplicationBar);

                // Runs after every command has been assigned, so the bar it handles already
                // carries them.
                HandleApplicationBar(appBar);
                // The feedback item's visibility is set here and set again on every OnNavigatedTo.
                feedback.SetFeedbackMenuItemVisibility(appBar, FeedbackAppBarMenuItem);
            }
        }

        /// <summary>
        /// Key under which this page's state is tombstoned.
        /// </summary>
        protected override string PageTombStoneId
        {
            get
            {
                return "/Main";
            }
        }

        protected override string PageUri
        {
            get
            {
                return PageUrl;
            }
        }

        protected async override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Puts the shared map control back at zero translation with no hidden bottom margin
            // before this page shows it.
            var mapControl = MapService.Current.MapControl;
            if (mapControl != null)
            {
                if (mapControl.TranslateTransform != null)
                {
                    mapControl.TranslateTransform.X = 0;
                    mapControl.TranslateTransform.Y = 0;
                }
                mapControl.HiddenMapMarginBottom = 0;
            }

            // A saved message is restored only when no current message exists, so a message set by
            // the caller takes precedence over stored state.
            if (NavigationMessage.Current == null && Storage.GetState() is DefaultMapNavigationMessage)
            {
                NavigationMessage.Current = Storage.GetState() as DefaultMapNavigationMessage;
            }

            if (e != null && e.NavigationMode == NavigationMode.New)
            {
                // Computed before base.OnNavigatedTo and only for new navigations; back
                // navigations keep the earlier value.
                isAppToAppContext = (!this.NavigationService.BackStack.Any() && NokiaUriMapper.EntryPoint == AppEntrypoint.Protocol);
            }
            base.OnNavigatedTo(e);
            feedback.SetFeedbackMenuItemVisibility(TheApplicationBar, FeedbackAppBarMenuItem);

            // Null whenever the page's message is not a DefaultMapNavigationMessage, which skips
            // all marker handling below.
            var msg = NavigationMessage as DefaultMapNavigationMessage;

            PlaceInfoBubbleData mapControlBubbleData = MapService.Current.MapControl != null ?
                MapService.Current.MapControl.InfoBubbleData as PlaceInfoBubbleData : null;
            PlaceInfoBubbleData msgBubble = msg != null ? msg.InfoBubbleData as PlaceInfoBubbleData : null;
            var curPlace = mapControlBubbleData != null ? mapControlBubbleData.SearchResult : null;
            var msgPlace = msgBubble != null ? msgBubble.SearchResult : null;

            // For example, the map bubble shows place P and the message's bubble carries P gives
            // true; a message without bubble data gives false.
            bool theSamePlaceInInfoBubble = curPlace != null && curPlace.Equals(msgPlace);

            if (e != null && e.NavigationMode == NavigationMode.New)
            {
                if (msg != null)
                {
                    GeoCoordinate location = msg.Center;
                    // A pin is built only for a known center that has no valid bounding box and
                    // when the message asks for a pin.
                    if (location != null && !location.IsUnknown && !Helper.IsLocationRectangleValid(msg.BoundingBox) && msg.ShowPin)
                    {
                        // Reverse geocoding runs only for protocol launches and only when a map
                        // control exists.
                        if (NokiaUriMapper.EntryPoint == AppEntrypoint.Protocol && MapService.Current.MapControl != null)
                        {
                            RevGeoEntity result = await MapService.Current.RevGeoCoderService.GetReverseLookupAsync(location);
                            var place = Helper.LocationToPlace(result);
                            if (place != null)
                            {
                                // A title supplied by the message replaces the geocoded one and is
                                // flagged as overridden.
                                if (!String.IsNullOrEmpty(msg.PlaceTitle))
                                {
                                    place.Title = msg.PlaceTitle;
                                    place.HasOverridenTitle = true;
                                }
                                if (String.IsNullOrEmpty(place.Title) && place.Address != null)
                                {
                                    // Fallback title: the first string of the address formatted
                                    // with "PlacesHeaderAddress", cleaned up, with line breaks
                                    // turned into spaces.
                                    place.Title = AddressHelper.CleanupFormattedAddress(Address.GetFormattedAddress(place.Address, "PlacesHeaderAddress")[0]).Replace('\n', ' ');
                                }
                                // Markers already in the message win; the geocoded place is used
                                // only when there are none.
                                if (msg.Markers == null)
                                {
                                    msg.Markers = new SearchResult[] { place };
                                }
                            }
                        }
                    }

                    var positionMarker = msg.Markers;

                    // Favorite data is merged into the markers before they are shown; the message
                    // decides whether a bubble opens.
                    PlacesHelper.UpdateFavoriteInfoToResults(positionMarker, delegate(SearchResult[] results)
                    {
                        PlacesHelper.ShowSearchResultsOnMap(results, false, msg.OpenInfoBubble);
                    });
                }

                // With normal back stack handling and a non-empty back stack the app makes Main
                // the root. Otherwise the my-position bubble is set up instead.
                if (AppBasePage.ApplyNormalBackStackHandling && NavigationService.BackStack.Any())
                {
                    var app = App.Current as App;
                    if (app != null)
                    {
                        app.SetMainAsRoot();
                    }
                }
                else
                {
                    // True when the startup setting is on, when there is no message, or when the
                    // message is tracking. For example, a message with Tracking false and the
                    // setting off gives false.
                    await MapService.Current.HandleMyPositionInfobubbleInitialState(SettingsService.Current.ApplicationSettings.ShowArInfobubbleAtStartup || msg == null || msg.Tracking);
                }
            }
            else if (theSamePlaceInInfoBubble)
            {
                // On a back navigation to the same place, the bubble takes the message's instance,
                // which is equal to the current one but can be a different object.
                mapControlBubbleData.SearchResult = msgPlace;
            }

            // OnNavigatedFrom hides the bar, so it is shown again on every arrival.
            TheApplicationBar.IsVisible = true;
            HandleSsoLoginMenuItem();

            var startupTime = App.StopStartupTimeCounter();
            // Startup duration is reported only on new navigations and only when the counter
            // returns a nonzero value.
            if (e.NavigationMode == NavigationMode.New && startupTime != 0)
            {
                if (AnalyticsService.Current != null)
                {
                    var analyticsAppStartup = new Dictionary<object, object> { 
                          {AnalyticsService.NACObjectKeys.Activity, AnalyticsService.NACActivity.StartupTime},
                          {AnalyticsService.NACLogParameters.AppStartupDuration, startupTime}
                     };

                    AnalyticsService.Current.FireAnalyticsEvent(this, new AnalyticsEventArgs(analyticsAppStartup));

                }
            }

        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // Only navigations this page starts within the app affect the bubble and bar.
            if (e.IsNavigationInitiator)
            {
                if (e.Uri.OriginalString.Contains("/Nokia.Maps;component/UIProcess/PlaceDetailsPage.xaml") || e.Uri.OriginalString.Contains("/Nokia.Maps;component/UIProcess/VenuePage.xaml"))
                {
                    // It's being used in PlaceDetailsPage. Don't close it
                }
                else // If navigating to any other page
                {
                    // The bubble stays open for place details and venue pages and is closed for
                    // any other destination.
                    MapService.Current.CloseInfoBubble();
                }
            }
            if (e.IsNavigationInitiator)
            {
                TheApplicationBar.IsVisible = false; // Hide the application bar
            }
        }

        /// <summary>
        /// Results without an Id but with a known location are reverse-geocoded into places.
        /// Results with an Id are fetched by Id. Results with neither are dropped. For example, A
        /// with Id "x", B with no Id but a location, and C with no Id and no location give one
        /// lookup for B and details for "x", then two places.
        /// </summary>
        protected async Task PutMarkersFromMessage(SearchResult[] searchResults)
        {
            if (searchResults != null && searchResults.Any()) // Checking for search results
            {
                GeoCoordinate[] missingLocationPlaces =
                    searchResults.Where(x => string.IsNullOrEmpty(x.Id) && x.Location != null && !x.Location.IsUnknown)
                        .Select(x => x.Location)
                        .ToArray();
                IEnumerable<RevGeoEntity> revGeoEntities = await MapService.Current.RevGeoCoderService.GetReverseLookupAsync(missingLocationPlaces);
                // Null lookup results are skipped, so fewer places than locations can come back.
                var markersResults = revGeoEntities.Where(args => args != null).Select(args => Helper.LocationToPlace(args)).ToList();
                string[] favIds = searchResults.Where(x => !string.IsNullOrEmpty(x.Id)).Select(x => x.Id).ToArray();

                // The same list instance as markersResults, so AddRange appends the fetched
                // details after the geocoded places.
                List<SearchResult> places = markersResults;

                places.AddRange(await PlaceService.Current.GetPlacesDetailsAsync(favIds));
                // Next push it in the marker collection
                if (MapService.Current.MapControl != null)
                {
                    // Favorite merging and layer insertion run on a thread-pool task that is
                    // awaited before the method completes.
                    await Task.Run(delegate()
                    {
                        PlacesHelper.UpdateFavoriteInfoToResults(places);
                        Layer markerLayer = AppLayers.PinLayer;
                        foreach (var result in places)
                        {
                            // Each add is wrapped separately, so one failing result does not stop
                            // the rest from reaching the pin layer.
                            try
                            {
                                markerLayer.MapObjects.Add(result.GetPlaceInfoBubbleData());
                            }
                            catch (Exception)
                            {

                            }
                        }
                    });
                }



            }
        }

        /// <summary>
        /// Every subscription here is removed in UnbindEvents; keep the two methods matched so
        /// handlers are not doubled or left attached.
        /// </summary>
        protected override void BindEvents()
        {
            base.BindEvents();
            // OnMapResolved removes itself on its first call, so this acts once per binding.
            MapService.Current.MapControl.ResolveCompleted += OnMapResolved;
            MapService.Current.MapControl.LiveSight.IsVisibleChanging += OnIsLiveSightIsVisibleChanging;
            if (AccountService.Current != null)
            {
                AccountService.Current.SignInFailed += OnAccountSignInFailed;
                AccountService.Current.SignInSuccess += OnAccountSignInSucceeded;
            }
            if (ManageMapsAppBarMenuItem != null)
            {
                ManageMapsAppBarMenuItem.Click += OnManageMapsAppBarButtonClick;
            }

            if (SettingsAppBarMenuItem != null)
            {
                SettingsAppBarMenuItem.Click += OnSettingsAppBarButtonClick;
            }

            if (AboutAppBarMenuItem != null)
            {
                AboutAppBarMenuItem.Click += OnAboutAppBarButtonClick;
            }

            if (FeedbackAppBarMenuItem != null)
            {
                FeedbackAppBarMenuItem.Click += OnFeedbackAppBarButtonClick;
            }

            if (SSOLoginAppBarMenuItem != null)
            {
                SSOLoginAppBarMenuItem.Click += OnSsoLoginAppBarButtonClicked;
            }
        }
        private void OnAboutAppBarButtonClick(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/Nokia.Maps;component/UIProcess/AboutPage.xaml", UriKind.RelativeOrAbsolute));
        }

        private void OnSettingsAppBarButtonClick(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/Nokia.Maps;component/UIProcess/SettingsPage.xaml?i=1", UriKind.RelativeOrAbsolute));
        }

        private void OnManageMapsAppBarButtonClick(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/Nokia.Maps;component/UIProcess/ManageMapsPage.xaml", UriKind.RelativeOrAbsolute));
        }

        private void OnFeedbackAppBarButtonClick(object sender, EventArgs e)
        {
            this.feedback.ShowNPSComponent(this.NavigationService);
        }

        /// <summary>
        /// Without an account service it only refreshes the menu, which removes the item. Otherwise
        /// it signs in when not already signed in, and the outcome arrives through the
        /// SignInSuccess and SignInFailed handlers.
        /// </summary>
        private async void OnSsoLoginAppBarButtonClicked(object sender, EventArgs e)
        {
            if (AccountService.Current == null)
            {
                HandleSsoLoginMenuItem();
                return;
            }

            // If not already signed-in
            var isSignedIn = await AccountService.Current.GetSignInStatusAsync();
            if (!isSignedIn)
            {
                var signedIn = await AccountService.Current.SignInAsync();
            }
        }

        private void OnAccountSignInSucceeded(object sender, AccountSignInSuccessEventArgs e)
        {
            // Both outcomes marshal to the UI dispatcher, refresh the sign-in item and return the
            // page to the Normal visual state.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                HandleSsoLoginMenuItem();
                VisualStateManager.GoToState(this, Normal.Name, true);
            });
        }

        private void OnAccountSignInFailed(object sender, AccountSignInFailureEventArgs e)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                HandleSsoLoginMenuItem();
                VisualStateManager.GoToState(this, Normal.Name, true);
            });
        }

        /// <summary>
        /// Loads the page's XAML and binds each named element with FindName; a field stays null if
        /// no element in the XAML has that name.
        /// </summary>
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;

            System.Windows.Application.LoadComponent(this, new System.Uri(PageUrl, System.UriKind.Relative));

            this.MainPage = ((Nokia.Maps.UIProcess.AppBasePage)(this.FindName("MainPage")));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.CommonStates = ((System.Windows.VisualStateGroup)(this.FindName("CommonStates")));
            this.Normal = ((System.Windows.VisualState)(this.FindName("Normal")));
            this.Loading = ((System.Windows.VisualState)(this.FindName("Loading")));
            this.TheApplicationBar = ((Nokia.Maps.UIComponents.BindableApplicationBar)(this.FindName("TheApplicationBar")));
            this.SearchAppBarIconButton = ((Nokia.Maps.UIComponents.BindableApplicationBarIconButton)(this.FindName("SearchAppBarIconButton")));
            this.PlacesAppBarIconButton = ((Nokia.Maps.UIComponents.BindableApplicationBarIconButton)(this.FindName("PlacesAppBarIconButton")));
            this.CollectionsAppBarIconButton = ((Nokia.Maps.UIComponents.BindableApplicationBarIconButton)(this.FindName("CollectionsAppBarIconButton")));
            this.DirectionsAppBarMenuItem = ((Nokia.Maps.UIComponents.BindableApplicationBarMenuItem)(this.FindName("DirectionsAppBarMenuItem")));
            this.ManageMapsAppBarMenuItem = ((Nokia.Maps.UIComponents.BindableApplicationBarMenuItem)(this.FindName("ManageMapsAppBarMenuItem")));
            this.SettingsAppBarMenuItem = ((Nokia.Maps.UIComponents.BindableApplicationBarMenuItem)(this.FindName("SettingsAppBarMenuItem")));
            this.FeedbackAppBarMenuItem = ((Nokia.Maps.UIComponents.BindableApplicationBarMenuItem)(this.FindName("FeedbackAppBarMenuItem")));
            this.AboutAppBarMenuItem = ((Nokia.Maps.UIComponents.BindableApplicationBarMenuItem)(this.FindName("AboutAppBarMenuItem")));
            this.SSOLoginAppBarMenuItem = ((Nokia.Maps.UIComponents.BindableApplicationBarMenuItem)(this.FindName("SSOLoginAppBarMenuItem")));
            this.LoadingGrid = ((System.Windows.Controls.Grid)(this.FindName("LoadingGrid")));
        }

        /// <summary>
        /// Intercepts LiveSight becoming visible, or null arguments. The change is cancelled, and
        /// NearbyPage is opened instead with a places message that starts in AR map mode using an
        /// around-me request. Hiding passes through untouched.
        /// </summary>
        private void OnIsLiveSightIsVisibleChanging(object sender, LiveSightIsVisibleEventArgs e)
        {
            if (e == null || e.IsVisible)
            {
                if (e != null)
                {
                    e.Cancel = true;
                }

                NavigationMessage.Current = new PlacesNavigationMessage((ExploreResult)null, (Place)null)
                {
                    ArData = new Nokia.Maps.UIComponents.LiveSight.ArData()
                    {
                        StartInArMapMode = true,
                        UseAroundMeRequest = true
                    }
                };

                NavigationService.Navigate(new Uri("/Nokia.Maps;component/UIProcess/NearbyPage.xaml", UriKind.Relative));
            }
        }

        /// <summary>
        /// The sign-in item is removed when there is no account service or the user is signed in,
        /// added when signed out, and enabled only while the account status is Idle. For example,
        /// signed out while a sign-in is in progress leaves it present but disabled. All changes
        /// run through the UI dispatcher.
        /// </summary>
        private void HandleSsoLoginMenuItem()
        {
            if (TheApplicationBar != null && SSOLoginAppBarMenuItem != null)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (AccountService.Current == null || (AccountService.Current != null && AccountService.Current.IsSignedIn))
                    {
                        if (TheApplicationBar.MenuItems.Contains(SSOLoginAppBarMenuItem))
                        {
                            TheApplicationBar.MenuItems.Remove(SSOLoginAppBarMenuItem);
                        }

                        return;
                    }
                    
                    if (AccountService.Current != null)
                    {
                        if (!AccountService.Current.IsSignedIn)
                        {
                            if (!TheApplicationBar.MenuItems.Contains(SSOLoginAppBarMenuItem))
                            {
                                TheApplicationBar.MenuItems.Add(SSOLoginAppBarMenuItem);
                            }
                        }
                    
                        if (TheApplicationBar.MenuItems.Contains(SSOLoginAppBarMenuItem))
                        {
                            SSOLoginAppBarMenuItem.IsEnabled = AccountService.Current.CurrentStatus == AccountProvider.Status.Idle;
                        }
                    }        
                });
            }
        }

        protected override bool IsStateStorable(NavigationEventArgs e)
        {
            // Replaces the page's message with a fresh default-map message built from
            // IsDefaultPosition, and always allows storing. IsStateRestorable and OnNavigatedTo
            // accept only a stored DefaultMapNavigationMessage, the type built here.
            NavigationMessage = new DefaultMapNavigationMessage(MapService.Current.IsDefaultPosition);
            return true;
        }

        protected override bool IsStateRestorable()
        {
            return Storage.GetState() is DefaultMapNavigationMessage;
        }

        /// <summary>
        /// When the map bubble shows the same place as the message, outside an app-to-app context,
        /// a one-shot handler is attached for the bubble closing.
        /// </summary>
        protected override void HandleFavoriteInfoBubble()
        {
            var placeMapNavigationMessage = NavigationMessage as MapNavigationMessage;
            PlaceInfoBubbleData mapControlBubbleData = MapService.Current.MapControl != null ?
                MapService.Current.MapControl.InfoBubbleData as PlaceInfoBubbleData : null;
            PlaceInfoBubbleData msgBubble = placeMapNavigationMessage != null ? placeMapNavigationMessage.InfoBubbleData as PlaceInfoBubbleData : null;
            var curPlace = mapControlBubbleData != null ? mapControlBubbleData.SearchResult : null;
            var msgPlace = msgBubble != null ? msgBubble.SearchResult : null;

            if (curPlace != null && curPlace.Equals(msgPlace) && !isAppToAppContext)
            {
                // The earlier handler is removed first so repeated calls do not stack handlers.
                if (ClosedBubbleHandler != null)
                {
                    MapService.Current.MapControl.InfoBubbleOpenStateChanged -= ClosedBubbleHandler;
                }
                ClosedBubbleHandler = delegate(object sender, InfoBubbleStatusEventArgs args)
                {
                    // Other status changes leave the handler attached. Any close detaches it, but
                    // only the message's own bubble changes the layers.
                    if (args.Action == InfoBubbleStatusEventArgs.Status.Closed)
                    {
                        MapService.Current.MapControl.InfoBubbleOpenStateChanged -= ClosedBubbleHandler;
                        ClosedBubbleHandler = null;
                        if (Equals(args.MapObject, msgBubble))
                        {
                            // The closed object is removed from the pin layer if it is there;
                            // otherwise the favorites layer is synced into the pin layer.
                            if (AppLayers.PinLayer.MapObjects.Contains(args.MapObject))
                            {
                                AppLayers.PinLayer.MapObjects.Remove(args.MapObject);
                            }
                            else
                            {
                                AppLayers.SyncLayers(AppLayers.FavoritesLayer, AppLayers.PinLayer);
                            }
                        }
                    }
                };
                MapService.Current.MapControl.InfoBubbleOpenStateChanged += ClosedBubbleHandler;
            }
        }

        protected override void HandlePageNavigationChanged(bool backStackWillBeCleared)
        {
            // Resets the app-to-app flag and clears search results before the base class handles
            // the change.
            isAppToAppContext = false;
            PlacesHelper.ClearSearchResults();
            base.HandlePageNavigationChanged(backStackWillBeCleared);
        }

        protected void OnMapResolved(object sender, EventArgs e)
        {
            // One-shot: it unsubscribes, starts the map update check and handles an unsupported
            // protocol version at most once.
            MapService.Current.MapControl.ResolveCompleted -= OnMapResolved;
            MapUpdateManager.Current.CheckForUpdates();

            if (NokiaUriMapper.EntryPoint == AppEntrypoint.Protocol && NokiaUriMapper.UnsupportedProtocolVersion
                && !NokiaUriMapper.UnsupportedProtocolVersionHandled)
            {
                // The flag is set before queueing, so a later resolve cannot queue the message a
                // second time.
                NokiaUriMapper.UnsupportedProtocolVersionHandled = true;

                Deployment.Current.Dispatcher.BeginInvoke(new Action(ProtocolResolver.ShowUnsupportedVersionMessage));
            }
        }

        /// <summary>
        /// Mirrors BindEvents, using the same null guards for the account service and menu items.
        /// </summary>
        protected override void UnbindEvents()
        {
            base.UnbindEvents();
            MapService.Current.MapControl.ResolveCompleted -= OnMapResolved;
            MapService.Current.MapControl.LiveSight.IsVisibleChanging -= OnIsLiveSightIsVisibleChanging;

            if (AccountService.Current != null)
            {
                AccountService.Current.SignInFailed -= OnAccountSignInFailed;
                AccountService.Current.SignInSuccess -= OnAccountSignInSucceeded;
            }

            if (ManageMapsAppBarMenuItem != null)
            {
                ManageMapsAppBarMenuItem.Click -= OnManageMapsAppBarButtonClick;
            }

            if (SettingsAppBarMenuItem != null)
            {
                SettingsAppBarMenuItem.Click -= OnSettingsAppBarButtonClick;
            }

            if (AboutAppBarMenuItem != null)
            {
                AboutAppBarMenuItem.Click -= OnAboutAppBarButtonClick;
            }

            if (FeedbackAppBarMenuItem != null)
            {
                FeedbackAppBarMenuItem.Click -= OnFeedbackAppBarButtonClick;
            }

            if (SSOLoginAppBarMenuItem != null)
            {
                SSOLoginAppBarMenuItem.Click -= OnSsoLoginAppBarButtonClicked;
            }
        }
    }
}
