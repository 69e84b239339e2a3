/*
 * Lets the user pick a destination by tapping the map and then shows it in the route planner
 * panel. A tap reported by the visual presenter becomes an "Unknown" destination, which is reverse
 * geocoded and loaded into a route planner panel presenter created on demand;
 * LoadNonPickedDestination takes the same path for a destination chosen elsewhere. The route
 * planner presenter, its event subscriptions and IsActive are created together by
 * ResetRoutePanelPresenter and torn down together by Reset or Terminate. NavigatedFromPage writes
 * the destination, planning state and a "routePlannerPresenterExisted" flag into page state, so
 * that NavigatedToPage can rebuild the panel after tombstoning.
 */
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Windows.Navigation;
using System.Threading.Tasks;
using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.Controls.Interfaces;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Drive.Model;
using Drive.Presenters.Controls;
using Drive.Presenters.Controls.Interfaces;
using Drive.Services.Interfaces;
using Drive.Utils;
using Nokia.NMAA;
using Nokia.NMAA.Controls;
using Microsoft.Phone.Maps.Controls;
using System.Windows;
using DispatcherTimer = System.Windows.Threading.DispatcherTimer;

namespace Drive.Presenters
{
    public class PickFromMapPresenter : IPickFromMapPresenter
    {
        /// <summary>
        /// Page-state keys under which the destination and the panel's planning state survive
        /// navigation away from the page.
        /// </summary>
        private const string PICK_FROM_MAP_DESTINATION_KEY = "pickFromMapDestination";
        private const string PICK_FROM_MAP_PLANNING_STATE_KEY = "pickFromMapPlanningState";

        #region Events

        public event EventHandler Reseted;

        /// <summary>
        /// Handlers are attached straight to the visual presenter, so they receive the same tap
        /// events that OnPickedFromMap handles.
        /// </summary>
        public event EventHandler<PickFromMapEventArgs> PickedFromMap
        {
            add
            {
                this.pickFromMapVisualPresenter.PickedFromMap += value;
            }
            remove
            {
                this.pickFromMapVisualPresenter.PickedFromMap -= value;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Copied into the route planner presenter each time ShowRoutePlannerPanel runs, and only
        /// when non-null, so it must be set before a pick for it to take effect.
        /// </summary>
        public Action<IMapRoute> RoutePlannerCustomNavigationPageLaunch
        {
            get;
            set;
        }

        public Action RoutePlannerPreRouteCalculation
        {
            get;
            set;
        }

        /// <summary>
        /// Becomes true when a route planner presenter is created and false again in Reset or
        /// Terminate; Reset does nothing while it is false.
        /// </summary>
        public bool IsActive
        {
            get;
            private set;
        }

        #endregion

        #region Fields
        
        #region Panel

        private IPickFromMapVisualPresenter pickFromMapVisualPresenter;

        private IRoutePlannerPanelPresenter routePanelPresenter;

        private IRichMapPresenter mapPresenter;

        private IFavoriteIconsPresenter favoriteIconsPresenter;

        private IRoutePlannerPanel panel;

        private IRichMap map;

        /// <summary>
        /// Set by NavigatedToPage; NavigatedFromPage writes into it, so it needs NavigatedToPage to
        /// have run first, while Reset checks it for null.
        /// </summary>
        private IDictionary<string, object> pageState;

        private Drive.Entities.Destination destination;

        #endregion
        #endregion

        #region Construction

        /// <summary>
        /// The visual presenter is not started here; taps are only reported after
        /// StartListeningPickFromMap or a panel maximize. With HidePoiManually set, the POI is
        /// cleared by the deferred ResetPoi call in LoadDestination.
        /// </summary>
        public PickFromMapPresenter(RoutePlannerPanel panel, IRichMapPresenter mapPresenter)
        {
            this.panel = panel;
            this.mapPresenter = mapPresenter;
            this.map = mapPresenter.Map;
            
            this.pickFromMapVisualPresenter = new PickFromMapVisualPresenter(map) { HidePoiManually = true };
            this.pickFromMapVisualPresenter.PickedFromMap += OnPickedFromMap;
        }

        #endregion

        #region IPickFromMapPresenter implementation

        public void AttachFavoriteIconsPresenter(IFavoriteIconsPresenter presenter)
        {
            this.favoriteIconsPresenter = presenter;
        }

        /// <summary>
        /// Listening stops first so a tap during loading cannot replace the destination.
        /// LoadDestination is not awaited, so this returns before any reverse geocoding finishes.
        /// </summary>
        public void LoadNonPickedDestination(Destination newDestination)
        {
            destination = newDestination;

            pickFromMapVisualPresenter.Stop();
            SetupRoutePanelPresenter();
            routePanelPresenter.GoToState(RoutePlannerPlanningState.DestinationBrowser);
            ShowRoutePlannerPanel(false);
            LoadDestination(RoutePlannerPlanningState.DestinationBrowser);
        }

        public void StartListeningPickFromMap()
        {
            this.pickFromMapVisualPresenter.Start();
        }
        
        public void StopListeningPickFromMap()
        {
            this.pickFromMapVisualPresenter.Stop();
        }
        
        /// <summary>
        /// Events are unsubscribed while the route planner presenter still exists; once the visual
        /// presenter is nulled, this instance cannot pick again.
        /// </summary>
        public void Terminate()
        {
            UnsubscribeFromEvents();

            if (routePanelPresenter != null)
            {
                routePanelPresenter.CleanMap(true);
                routePanelPresenter.Terminate();
                routePanelPresenter = null;
            }

            this.pickFromMapVisualPresenter.PickedFromMap -= OnPickedFromMap;
            this.pickFromMapVisualPresenter.Terminate();
            this.pickFromMapVisualPresenter = null;

            IsActive = false;
            RoutePlannerCustomNavigationPageLaunch = null;
            RoutePlannerPreRouteCalculation = null;
            destination = null;
        }

        public async void NavigatedToPage(IDictionary<string, object> state, NavigationEventArgs args, bool comingFromTombstoning, bool isNewPageInstance)
        {
            this.pageState = state;

            // The flag is written only by NavigatedFromPage while a presenter existed and is
            // removed by Reset, so a page left after Reset is not rebuilt.
            if (this.routePanelPresenter == null && pageState.ContainsKey("routePlannerPresenterExisted") && (bool)pageState["routePlannerPresenterExisted"])
            {
                SetupRoutePanelPresenter();

                if (comingFromTombstoning)
                {
                    // Only after tombstoning are the panel, the saved destination and the panel
                    // state restored; otherwise the rebuilt presenter just receives the navigation
                    // below.
                    this.mapPresenter.Force2DMode = true;
                    ShowRoutePlannerPanel(false);

                    destination = state.LoadValueFrom(PICK_FROM_MAP_DESTINATION_KEY, (Destination)null);
                    RoutePlannerPlanningState panelState = state.LoadValueFrom(PICK_FROM_MAP_PLANNING_STATE_KEY, RoutePlannerPlanningState.DestinationBrowser);

                    if (destination != null)
                    {
                        LoadDestination(RoutePlannerPlanningState.DestinationBrowser);
                    }

                    this.routePanelPresenter.LoadStateFrom(pageState, Animation.None);
                }
            }

            // Runs both for a presenter that stayed alive and for one rebuilt above.
            if (this.routePanelPresenter != null)
            {
                this.routePanelPresenter.OnNavigatedToPage(args, comingFromTombstoning, false, isNewPageInstance);

                // A minimized panel hides the map controls, and the panel state is restored
                // through Deferred with zero delay instead of inline.
                if (!this.panel.IsMaximized)
                {
                    this.map.SetMapControlsVisibility(false);

                    Action loadStateFromRoutine = () => this.panel.LoadStateFrom(pageState);
                    Deferred.Execute(loadStateFromRoutine, 0);
                }

                //Slide back map to my position
                this.mapPresenter.SlideOutBackToMyPosition(0d);
            }
        }

        /// <summary>
        /// The destination is saved even without a presenter; the planning state is saved after the
        /// presenter's own state.
        /// </summary>
        public void NavigatedFromPage()
        {
            if (destination != null)
            {
                pageState.SaveValueTo(PICK_FROM_MAP_DESTINATION_KEY, destination);
            }

            if (this.routePanelPresenter != null)
            {
                pageState["routePlannerPresenterExisted"] = true;
                this.routePanelPresenter.OnNavigatedFromPage();
                this.routePanelPresenter.SaveStateTo(pageState);
                pageState.SaveValueTo(PICK_FROM_MAP_PLANNING_STATE_KEY, this.routePanelPresenter.CurrentPlanningState);
            }
        }

        /// <summary>
        /// Needs a route planner presenter; back navigation goes to the panel first and to the
        /// caller's action only when the panel cannot go back.
        /// </summary>
        public void HandleGoBackRoutine(Action CannotGoBackAction)
        {
            if (this.routePanelPresenter.CanGoBack())
            {
                this.routePanelPresenter.GoBack();
            }
            else
            {
                CannotGoBackAction();
            }
        }

        /// <summary>
        /// With preserveMapRoute false, CleanMap(true) clears the route from the map; true keeps
        /// it. UnsubscribeFromEvents must run before the field is nulled, because it skips a null
        /// presenter. Afterwards 2D mode and the compass button are restored, favorite icons follow
        /// the DestinationBrowser rule, and Reseted is raised.
        /// </summary>
        public void Reset(bool preserveMapRoute = false)
        {
            if (IsActive)
            {
                this.panel.SetMaximizedState(true, true, 0);

                this.panel.Visibility = Visibility.Visible;

                if (pageState != null && pageState.ContainsKey("routePlannerPresenterExisted"))
                {
                    pageState.Remove("routePlannerPresenterExisted");
                }

                this.routePanelPresenter.CleanMap(!preserveMapRoute);
                this.routePanelPresenter.Terminate();
                UnsubscribeFromEvents();
                this.routePanelPresenter = null;
                this.IsActive = false;
                this.destination = null;

                this.mapPresenter.Force2DMode = false;
                this.mapPresenter.SetCompassButtonEnabled(true);

                ShowHideFavoriteIcons(RoutePlannerPlanningState.DestinationBrowser);

                if (Reseted != null)
                {
                    this.Reseted.Invoke(this, new EventArgs());
                }
            }            
        }

        #endregion
        
        #region Event handling

        /// <summary>
        /// Listening stops so later taps do not overwrite this destination. Type "Unknown" sends
        /// LoadDestination down the reverse geocoding branch, and the resource title stays as the
        /// title if no address is found.
        /// </summary>
        private void OnPickedFromMap(object sender, PickFromMapEventArgs e)
        {
            pickFromMapVisualPresenter.Stop();

            destination = new Drive.Entities.Destination()
            {
                Position = GeoHelper.ToSystemCoordinates(e.Position),
                CustomTitle = StringResources.wp_drive_setFromMap_unknownPlaceTitle_c01,
                Type = "Unknown",
                CategoryId = -1
            };

            this.Setup();
        }

        /// <summary>
        /// Maximizing the panel re-centres the map and restarts listening, with Stop before Start,
        /// while minimizing stops it, so taps are only picked up while the panel is maximized.
        /// </summary>
        private void OnPanelMaximized(object sender, EventArgs e)
        {
            this.mapPresenter.SlideOutBackToMyPosition(0d);
            pickFromMapVisualPresenter.Stop();
            pickFromMapVisualPresenter.Start();
        }

        private void OnPanelMinimized(object sender, EventArgs e)
        {
            pickFromMapVisualPresenter.Stop();
        }

        private void OnPlanningStateChanged(object sender, RoutePlannerPlanningEventArgs e)
        {
            this.ShowHideFavoriteIcons(e.PlanningState);
        }

        /// <summary>
        /// The presenter must exist before ShowRoutePlannerPanel and LoadDestination use it.
        /// LoadDestination is not awaited, so Force2DMode is set once its first await yields.
        /// </summary>
        private void Setup()
        {
            SetupRoutePanelPresenter();
            ShowRoutePlannerPanel(false);
            LoadDestination(RoutePlannerPlanningState.DestinationBrowser);
            this.mapPresenter.Force2DMode = true;
        }

        /// <summary>
        /// Icons are shown only in DestinationBrowser and ReverseGeoCodingPosition and hidden in
        /// every other state; checking IconsVisible avoids repeated show or hide calls. Nothing
        /// happens until a favorite icons presenter is attached.
        /// </summary>
        private void ShowHideFavoriteIcons(RoutePlannerPlanningState planningState)
        {
            if (favoriteIconsPresenter != null)
            {
                if (!favoriteIconsPresenter.IconsVisible && (planningState == RoutePlannerPlanningState.DestinationBrowser
                    || planningState == RoutePlannerPlanningState.ReverseGeoCodingPosition))
                {
                    favoriteIconsPresenter.ShowFavoriteIcons();
                }
                else if (favoriteIconsPresenter.IconsVisible && planningState != RoutePlannerPlanningState.DestinationBrowser 
                    && planningState != RoutePlannerPlanningState.ReverseGeoCodingPosition)
                {
                    favoriteIconsPresenter.HideFavoriteIcons();
                }
            }
        }

        #endregion
        
        #region Helper methods

        /// <summary>
        /// For an "Unknown" destination the panel shows ReverseGeoCodingPosition while the geocoder
        /// runs with OfflineOnline mode and the argument 5000. A result replaces the destination
        /// only if it has a non-blank AddressTitle, and it is given the tapped position rather than
        /// its own. Otherwise the tapped placeholder is kept.
        /// </summary>
        private async Task LoadDestination(RoutePlannerPlanningState startState = RoutePlannerPlanningState.DestinationBrowser)
        {
            if (this.destination.Type == "Unknown")
            {
                this.routePanelPresenter.GoToState(RoutePlannerPlanningState.ReverseGeoCodingPosition);

                var geoCoder = ApplicationContext.Services.CreateReverseGeoCoder();
                var result = await geoCoder.ReverseGeoCode(destination.Position, ReverseGeocodingMode.OfflineOnline, 5000);

                if (result.Destination != null && !string.IsNullOrWhiteSpace(result.Destination.AddressTitle))
                {
                    result.Destination.Position = destination.Position;
                    destination = result.Destination;
                }

                this.routePanelPresenter.LoadDestination(new[] {this.destination}, 0, false);
                this.routePanelPresenter.GoToState(RoutePlannerPlanningState.DestinationBrowser);
            }
            else
            {
                // Every call in this class passes DestinationBrowser, so the loading animation is
                // off for all of them; another start state such as a route state would turn it on.
                bool showLoadingAnimation = startState != RoutePlannerPlanningState.DestinationBrowser
                    && startState != RoutePlannerPlanningState.ReverseGeoCodingPosition;
                this.routePanelPresenter.LoadDestination(new[] { this.destination }, 0, showLoadingAnimation);
            }

            // The destination is also published as the application-wide selected destination, and
            // the POI is reset by a call deferred by 1000.
            ApplicationModel.Instance.SelectedDestination = destination;
            Deferred.Execute(pickFromMapVisualPresenter.ResetPoi, 1000);
        }

        /// <summary>
        /// All callers pass false. The map and destination browser are cleaned before anything is
        /// loaded into them, and the compass button stays disabled until Reset.
        /// </summary>
        private void ShowRoutePlannerPanel(bool comingFromTombstoning = false)
        {
            if (this.RoutePlannerCustomNavigationPageLaunch != null)
            {
                this.routePanelPresenter.CustomNavigationPageLaunch = this.RoutePlannerCustomNavigationPageLaunch;
            }

            if (this.RoutePlannerPreRouteCalculation != null)
            {
                this.routePanelPresenter.PreRouteCalculation = this.RoutePlannerPreRouteCalculation;
            }

            this.routePanelPresenter.IsPickFromMapOnly = true;

            this.panel.Visibility = Visibility.Visible;
            this.routePanelPresenter.CleanMap(true);
            this.panel.DestinationsBrowser.Clean();

            if (!comingFromTombstoning)
            {
                // A pitched map gets a 1000 animation time, after an instant maximize, for the
                // panel's minimize; for example, with Pitch 0 the panel minimizes with time 0, and
                // with any positive pitch, with 1000.
                int mapControlAnimationTime = 0;
                if (mapPresenter.Pitch > 0)
                {
                    mapControlAnimationTime = 1000;
                    this.panel.SetMaximizedState(true, false, 0);
                }

                this.panel.SetMaximizedState(false, true, mapControlAnimationTime);
            }

            this.mapPresenter.SetCompassButtonEnabled(false);
        }
        
        /// <summary>
        /// An existing presenter is reused after clearing its map. A new one receives a synthetic
        /// New navigation marked as a new page instance, so it initializes as if its page had just
        /// opened.
        /// </summary>
        private void SetupRoutePanelPresenter()
        {
            if (this.routePanelPresenter != null)
            {
                this.routePanelPresenter.CleanMap(true);
            }
            else
            {
                ResetRoutePanelPresenter();
                this.routePanelPresenter.OnNavigatedToPage(
                    new NavigationEventArgs(null, null, NavigationMode.New, true),
                    false,
                    false, 
                    true);
            }
        }

        /// <summary>
        /// The new presenter is assigned before the event calls, so both calls act on it and its
        /// handlers are attached exactly once.
        /// </summary>
        private void ResetRoutePanelPresenter()
        {
            this.routePanelPresenter = new RoutePlannerPanelPresenter(this.panel, mapPresenter);
            this.IsActive = true;

            UnsubscribeFromEvents();
            SubscribeToEvents();
        }

        /// <summary>
        /// Both subscription helpers do nothing without a presenter, so callers can use them in any
        /// state.
        /// </summary>
        private void SubscribeToEvents()
        {
            if (this.routePanelPresenter != null)
            {
                this.routePanelPresenter.RoutePanelMinimized += OnPanelMinimized;
                this.routePanelPresenter.RoutePanelMaximized += OnPanelMaximized;
                this.routePanelPresenter.PlanningStateChanged += OnPlanningStateChanged;
            }
        }

        private void UnsubscribeFromEvents()
        {
            if (this.routePanelPresenter != null)
            {
                this.routePanelPresenter.RoutePanelMinimized -= OnPanelMinimized;
                this.routePanelPresenter.RoutePanelMaximized -= OnPanelMaximized;
                this.routePanelPresenter.PlanningStateChanged -= OnPlanningStateChanged;
            }
        }

        #endregion
    }
}
