/*
 * Drives on-screen walking guidance and exposes its progress as bindable properties. StartGuidance
 * or Restore requests a walking route from the map's current location, shows the rerouting state
 * while waiting, then hands the route to a single ManagedGuidance instance that all models share
 * through a static field. Handlers bound to that instance translate its callbacks into
 * CurrentState changes, maneuver bookkeeping and this model's events. A received maneuver is held
 * in tempManeuver and becomes CurrentManeuver only when the next one arrives, so the current
 * maneuver trails the announcements by one. StopGuidance halts guidance, unbinds those handlers
 * and re-enables idle detection.
 */
using System;
using System.Device.Location;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;

using Microsoft.Phone.Shell;

using Nokia.Maps.Extensions;
using Nokia.Maps.i18n;
using Nokia.Maps.OneWorld;
using Nokia.Maps.Services;
using Nokia.Maps.Services.Entities.Place;

using Nokia.Maps.UIComponents;
using Nokia.Maps.UIComponents.MapEngines.Layers;
using Nokia.Maps.UIComponents.MapEngines.NMAA;

using Nokia.Maps.UIComponents.Routes.RouteEngines;
using Nokia.Maps.UIComponents.Routes.RouteEngines.NMAA;

namespace Nokia.Maps.UIProcess.ViewModels
{
    /// <summary>
    /// ViewModel for walking guidance along a route to a destination
    /// </summary>
    public class GuidanceModel : ViewModelBase
    {
        /// <summary>
        /// Visual states published through VisualStateUpdated; see CurrentState for the order in
        /// which they are chosen.
        /// </summary>
        public enum GuidanceState
        {
            None,
            NoGps,
            Rerouting,
            DestinationReached,
            OffRoute
        }

        /// <summary>
        /// Arguments come in the order (next, current), the reverse of the usual current-then-next
        /// order.
        /// </summary>
        public delegate void NextManeuverEventHandler(ManagedManeuver nextManeuver, ManagedManeuver currentManeuver);

        /// <summary>
        /// Static, so every GuidanceModel instance talks to the same guidance engine, and handlers
        /// bound by one instance act on the engine that all of them share.
        /// </summary>
        private static ManagedGuidance instance;
        private readonly DistanceValueUnitObjectConverter unitConverter;
        private readonly string routeOverviewIcon;

        /// <summary>
        /// Holds the most recently announced maneuver until the following announcement promotes it
        /// to CurrentManeuver.
        /// </summary>
        private ManagedManeuver tempManeuver;
        private ManagedManeuver nextManeuver;
        private MapControl mapControl;

        /// <summary>
        /// These caches keep the last formatted text, so the UI keeps showing it while the engine
        /// briefly has no distance or maneuver.
        /// </summary>
        private string currentManeuverAction = string.Empty;
        private string nextManeuverDistance = string.Empty;

        /// <summary>
        /// The arrival time for which ttaUnits was last built. It starts at 0, so a first read
        /// while TimeToArrival is 0 returns null.
        /// </summary>
        private int prevTime;
        private ValueUnit[] ttaUnits;

        /// <summary>
        /// Once set by the destination-reached handler it is never cleared here, and CurrentState
        /// stays DestinationReached.
        /// </summary>
        private bool destinationReached;

        public GuidanceModel()
        {
            IMapSettings settings = MapService.Current.MapControl.Settings;
            this.unitConverter = new DistanceValueUnitObjectConverter(settings);
            this.routeOverviewIcon = NMAAHelper.GetManeuverIcon(ManagedIconId.End);
        }

        // data events
        public event EventHandler<GeneralEventArgs> VisualStateUpdated;
        public event EventHandler DestinationReachedEvent;
        public event NextManeuverEventHandler ManeuverAvailableEvent;
        public event EventHandler ModelRestored;

        /// <summary>
        /// Creates the shared engine on first access and returns that same object afterwards.
        /// </summary>
        public ManagedGuidance Guidance
        {
            get
            {
                return GuidanceModel.instance ?? (GuidanceModel.instance = ManagedGuidance.Instance());
            }
        }

        public string CurrentManeuverStreet
        {
            get
            {
                // Falls back to the unknown-street text when the engine reports no road name.
                return !string.IsNullOrEmpty(this.Guidance.RoadName) ? this.Guidance.RoadName : LocalizedResourceStrings.WALKNAV_HEADER_UNKNOWNSTREET;
            }
        }

        public string CurrentManeuverAction
        {
            get
            {
                var dist = (ValueUnit)this.unitConverter.Convert(this.Guidance.NextManeuverDistance, null, DistanceValueUnitObjectConverter.ConvertType.Distance, null);
                // The maneuver text is looked up as a resource key produced by NMAAHelper and
                // combined with the converted distance. If either the distance or the maneuver is
                // missing, the previous string is kept. The (object) cast compares references and
                // bypasses any == overload on the maneuver type.
                this.currentManeuverAction = (dist != null && (object)this.Guidance.NextManeuver != null) ? string.Format(
                    CultureInfo.InvariantCulture, 
                    LocalizedResourceStrings.GUIDANCE_MANEUVER_ACTION_DISTANCE, 
                    AppResources.ResourceManager.GetString(NMAAHelper.GetManeuverText(this.Guidance.NextManeuver), AppResources.Culture), 
                    dist.Translation)
                    : this.currentManeuverAction;

                return this.currentManeuverAction;
            }
        }

        public string RouteOverviewIcon
        {
            get
            {
                return this.routeOverviewIcon;
            }
        }

        /// <summary>
        /// Returns whatever the unit converter yields for the remaining distance; the converter
        /// uses the map's unit settings.
        /// </summary>
        public ValueUnit DestinationDistance
        {
            get
            {
                return (ValueUnit)this.unitConverter.Convert(this.Guidance.DestinationDistance, null, DistanceValueUnitObjectConverter.ConvertType.Distance, null);
            }
        }

        public ValueUnit[] TtaUnits
        {
            get
            {
                // Rebuilds the array only when the arrival time changes, so repeated bindings
                // reuse the same array.
                if (this.prevTime != this.Guidance.TimeToArrival)
                {
                    this.prevTime = this.Guidance.TimeToArrival;

                    var valueUnitTime = (ValueUnit)this.unitConverter.Convert(
                        this.Guidance.TimeToArrival, 
                        null, 
                        DistanceValueUnitObjectConverter.ConvertType.Time, 
                        null);

                    // The array length is the shorter of the two parallel arrays, so a surplus
                    // value or unit is ignored. For example, 3 values and 2 units give 2 entries.
                    this.ttaUnits = new ValueUnit[Math.Min(valueUnitTime.Values.Length, valueUnitTime.Units.Length)];
                    for (int i = 0; i < this.ttaUnits.Length; i++)
                    {
                        this.ttaUnits[i] = new ValueUnit(valueUnitTime.Values[i], string.Empty, valueUnitTime.Units[i]);
                    }
                }

                return this.ttaUnits;
            }
        }

        public string NextManeuverDistance
        {
            get
            {
                var distance = (ValueUnit)this.unitConverter.Convert(
                    this.Guidance.NextManeuverDistance, 
                    null, 
                    DistanceValueUnitObjectConverter.ConvertType.Distance, 
                    null);

                // A distance of zero or less keeps the previous text, so the UI does not flash an
                // empty or zero distance.
                this.nextManeuverDistance = (distance != null && this.Guidance.NextManeuverDistance > 0)
                    ? string.Format(CultureInfo.InvariantCulture, LocalizedResourceStrings.GUIDANCE_NEXTMANEUVER_DISTANCE, distance.Translation)
                    : this.nextManeuverDistance;

                return this.nextManeuverDistance;
            }
        }

        /// <summary>
        /// Keeps the last non-null maneuver from the engine. Every read also raises
        /// VisualStateUpdated, including the reads triggered by the property-changed storm in
        /// OnGuidanceUpdatedEvent.
        /// </summary>
        public ManagedManeuver NextManeuver
        {
            get
            {
                if ((object)this.Guidance.NextManeuver != null)
                {
                    this.nextManeuver = this.Guidance.NextManeuver;
                }

                this.SendVisualStateUpdateEvent();
                return this.nextManeuver;
            }
        }

        /// <summary>
        /// Reads NextManeuver twice, so each call raises VisualStateUpdated twice.
        /// </summary>
        public bool IsNextManeuverEnd
        {
            get
            {
                if ((object)this.NextManeuver == null)
                {
                    return false;
                }

                return this.NextManeuver.ActionId == ManagedActionId.End ? true : false;
            }
        }

        public string NextRoadName
        {
            get
            {
                // Uses the cached field rather than the property, so reading it does not raise a
                // visual-state event.
                return (object)this.nextManeuver == null ? string.Empty : this.nextManeuver.NextRoadName;
            }
        }

        public ManagedManeuver CurrentManeuver { get; private set; }

        public GeoCoordinate LastRerouteLocation { get; private set; }

        public string ErrorText
        {
            get
            {
                switch (this.CurrentState)
                {
                    case GuidanceState.NoGps:
                        return LocalizedResourceStrings.WALKNAV_HEADER_NOTIFICATION_NOGPS;

                    case GuidanceState.Rerouting:
                        return LocalizedResourceStrings.WALKNAV_HEADER_NOTIFICATION_UPDATEROUTE;

                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// States are checked in priority order: a reached destination wins, then a missing
        /// location fix, then rerouting. After that, the state is on route while the engine has a
        /// next maneuver and off route when it does not.
        /// </summary>
        public GuidanceState CurrentState
        {
            get
            {
                if (this.destinationReached)
                {
                    return GuidanceState.DestinationReached;
                }

                if (MapService.Current.MapControl.LocationSource.Status != LocationStatus.Available)
                {
                    return GuidanceState.NoGps;
                }

                if (this.Rerouting)
                {
                    return GuidanceState.Rerouting;
                }

                if ((object)this.Guidance.NextManeuver != null)
                {
                    return GuidanceState.None;
                }

                return GuidanceState.OffRoute;
            }
        }

        public SearchResult Destination { get; set; }

        private bool Rerouting { get; set; }

        /// <summary>
        /// True only while the engine reports a positive remaining distance.
        /// </summary>
        public bool HasRouteInformation()
        {
			if(this.Guidance.DestinationDistance>0)
				return true;
			else
				return false;
        }

        /// <summary>
        /// Starts guidance on an already computed route. It does nothing if the route is null or no
        /// map control is available, but PrepareForGuidance has already bound the engine handlers
        /// and disabled idle detection by then.
        /// </summary>
        public void StartGuidance(ManagedRoute mosRoute)
        {
            var simulate = this.PrepareForGuidance();

            if (mosRoute == null || this.mapControl == null)
            {
                return;
            }

            if (simulate)
            {
                // Simulation is run with a fixed value of 10.
                this.Guidance.Simulate(mosRoute, 10);
            }
            else
            {
                this.Guidance.Navigate(mosRoute);
            }
        }

        /// <summary>
        /// Requests a walking route from the current location to the destination. Guidance begins
        /// in the result handler, and the model reports Rerouting while the request is pending.
        /// </summary>
        public void StartGuidance(SearchResult destination)
        {
            var simulate = this.PrepareForGuidance();

            if (destination == null || this.mapControl == null)
            {
                return;
            }

            var request = new NMAARouteProvider()
            {
                Start = new SearchResult()
                {
                    Location = this.mapControl.LocationSource.Location,
                },
                End = destination,
                CurrentMode = RouteProvider.TransportMode.Walk
            };

            // The handler is declared before it is assigned, so that the lambda can refer to
            // itself and unsubscribe.
            RouteHandler localhandler = null;
            localhandler = (s, m, f) =>
            {
                // Unsubscribing first makes the handler run once per request, even if the provider
                // raises the event again.
                request.ResultReceivedEvent -= localhandler;

                // check if guidance could start
                if (f)
                {
                    // On failure, the user is told that no walking route exists. The map heading
                    // is reset, the compass is hidden and the main page becomes the root again,
                    // and guidance never starts.
                    MessageBox.Show(
                        AppResources.DIRECTIONS_ERROR_NO_PEDESTRIAN_ROUTE_MESSAGE,
                        AppResources.DIRECTIONS_ERROR_NO_PEDESTRIAN_ROUTE_CAPTION,
                        MessageBoxButton.OK);

                    // reset the compass heading
                    this.mapControl.Heading = 0;
                    var cb = this.mapControl.CompassButton.Content as OneWorld.CompassButton;
                    if (cb != null)
                    {
                        cb.IsCompassAlwaysHidden = true;
                    }

                    var app = Application.Current as App;
                    if (app != null)
                    {
                        app.SetMainAsRoot();
                    }

                    return;
                }

                // Clearing Rerouting before the state event moves the UI out of the updating-route
                // state.
                this.Rerouting = false;
                this.SendVisualStateUpdateEvent();

                var routeLayer = AppLayers.RouteLayer;
                if (routeLayer != null)
                {
                    routeLayer.Start = request.Start;
                    routeLayer.End = request.End;
                    routeLayer.Route = request.GetRoute(request.CurrentMode) as ManagedRoute;
                }

                // With no route object, the engine is asked to navigate straight to the
                // destination coordinates instead.
                var mosRoute = request.GetRoute(request.CurrentMode) as ManagedRoute;
                if (mosRoute != null)
                {
                     if (simulate)
                    {
                        this.Guidance.Simulate(mosRoute, 10);
                    }
                    else
                    {
                        this.Guidance.Navigate(mosRoute);
                    }
                }
                else
                {
                    this.Guidance.NavigateTo(destination.Location.Latitude, destination.Location.Longitude, false);
                }
            };
            request.ResultReceivedEvent += localhandler;
            request.RequestRoute(request.CurrentMode);
            // Set after the request is issued, and then announced through VisualStateUpdated.
            this.Rerouting = true;

            this.SendVisualStateUpdateEvent();
        }

        /// <summary>
        /// Stops the current guidance.
        /// </summary>
        public void StopGuidance()
        {
            // The handlers are unbound here because PrepareForGuidance binds them on every start.
            // Idle detection is turned back on because it was disabled for navigation.
            this.Guidance.Stop();
            this.UnBindGuidanceEvents();
            PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled;
        }

        /// <summary>
        /// Requests the route to the stored destination again
        /// and restarts guidance along it.
        /// </summary>
        public void Restore()
        {
            // Restore needs a stored Destination. Without one, or without a map control, nothing
            // happens and no event is raised.
            this.mapControl = MapService.Current.MapControl;
            if (this.mapControl == null || this.Destination == null)
            {
                return;
            }

            var request = new NMAARouteProvider()
            {
                Start = new SearchResult()
                {
                    Location = this.mapControl.LocationSource.Location,
                },
                End = this.Destination,
                CurrentMode = RouteProvider.TransportMode.Walk
            };

            RouteHandler localhandler = null;
            localhandler = (s, m, f) =>
            {
                request.ResultReceivedEvent -= localhandler;
                // If no route comes back, rerouting ends and the state is refreshed, but guidance
                // is not started and ModelRestored is not raised.
                var mosRoute = request.GetRoute(request.CurrentMode) as ManagedRoute;
                if (mosRoute == null)
                {
                    this.Rerouting = false;
                    this.SendVisualStateUpdateEvent();
                    return;
                }

                var routeLayer = AppLayers.RouteLayer;
                if (routeLayer != null)
                {
                    routeLayer.Route = request.GetRoute(request.CurrentMode) as ManagedRoute;
                }

                // Seeds CurrentManeuver with the route's first maneuver, so the restored UI has a
                // current step before any announcement arrives.
                if ((mosRoute.Maneuvers != null) && mosRoute.Maneuvers.Any())
                {
                    this.InitializeFirstManeuver(mosRoute.Maneuvers.First());
                }

                this.Rerouting = false;
                // Uses the route overload, which binds the engine handlers again and starts
                // navigation.
                this.StartGuidance(mosRoute);
                this.SendVisualStateUpdateEvent();

                // if this is the first indication for restoration
                if (this.ModelRestored != null)
                {
                    // Raised only after a successful restore, once guidance has been restarted.
                    this.ModelRestored(this, EventArgs.Empty);
                }
            };

            this.Rerouting = true;
            request.ResultReceivedEvent += localhandler;
            request.RequestRoute(request.CurrentMode);
            this.SendVisualStateUpdateEvent();
        }

        /// <summary>
        /// Lets callers push a new ErrorText to bindings, for example after the location status
        /// changes outside the engine's callbacks.
        /// </summary>
        public void RefreshErrorText()
        {
            this.OnPropertyChanged("ErrorText");
        }

        /// <summary>
        /// A null maneuver leaves both fields unchanged; only a real maneuver sets the pending and
        /// the current maneuver together.
        /// </summary>
        private void InitializeFirstManeuver(ManagedManeuver maneuver)
        {
            if ((object)maneuver != null)
            {
                this.tempManeuver = maneuver;
                this.CurrentManeuver = this.tempManeuver;
            }
        }

        /// <summary>
        /// Caches the map control, disables idle detection so the screen stays on while navigating,
        /// and binds the engine handlers. It returns early, without those side effects, when there
        /// is no map control.
        /// </summary>
        private bool PrepareForGuidance()
        {
            bool simulate = false;

            this.mapControl = MapService.Current.MapControl;
            if (this.mapControl == null)
            {
                return false;
            }

            // navigation mode
            PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;

            // re-initialize
            this.InitializeFirstManeuver(null);
            this.BindGuidanceEvents();

            return simulate;
        }

        /// <summary>
        /// Each call adds the handlers again, so calls must be balanced by UnBindGuidanceEvents to
        /// avoid duplicate callbacks.
        /// </summary>
        private void BindGuidanceEvents()
        {
            this.Guidance.GuidanceUpdatedEvent += this.OnGuidanceUpdatedEvent;
            this.Guidance.DestinationReachedEvent += this.OnGuidanceDestinationReachedEvent;
            this.Guidance.ManeuverAvailableEvent += this.OnManeuverAvailableEvent;
            this.Guidance.RerouteBeginEvent += this.OnGuidanceRerouteBeginEvent;
            this.Guidance.RerouteEndEvent += this.OnGuidanceRerouteEndEvent;
            this.Guidance.RerouteFailedEvent += this.OnGuidanceRerouteFailedEvent;
        }

        private void UnBindGuidanceEvents()
        {
            this.Guidance.GuidanceUpdatedEvent -= this.OnGuidanceUpdatedEvent;
            this.Guidance.DestinationReachedEvent -= this.OnGuidanceDestinationReachedEvent;
            this.Guidance.ManeuverAvailableEvent -= this.OnManeuverAvailableEvent;
            this.Guidance.RerouteBeginEvent -= this.OnGuidanceRerouteBeginEvent;
            this.Guidance.RerouteEndEvent -= this.OnGuidanceRerouteEndEvent;
            this.Guidance.RerouteFailedEvent -= this.OnGuidanceRerouteFailedEvent;

            // Clears the pending maneuver, so a later start does not promote a maneuver from the
            // previous session.
            this.tempManeuver = null;
        }

        /// <summary>
        /// Carries the value of CurrentState at the moment of the call, computed by its priority
        /// order.
        /// </summary>
        private void SendVisualStateUpdateEvent()
        {
            if (this.VisualStateUpdated != null)
            {
                this.VisualStateUpdated(this, new GeneralEventArgs(this.CurrentState));
            }
        }

        /// <summary>
        /// Raises PropertyChanged for every public property found by reflection, including events'
        /// host properties. Each getter re-evaluates, and the NextManeuver getter raises
        /// VisualStateUpdated as well.
        /// </summary>
        private void OnGuidanceUpdatedEvent(object sender, EventArgs e)
        {
            // update everything when azimuth, distances, etc. changes.
            var props = typeof(GuidanceModel).GetProperties();
            foreach (var p in props)
            {
                this.OnPropertyChanged(p.Name);
            }
        }

        private void OnGuidanceDestinationReachedEvent(object sender, EventArgs e)
        {
            // Set before the state event, so listeners see DestinationReached.
            this.destinationReached = true;

            // Need to update current maneuver to destination to synchronize with UI's Tumbstone.
            this.CurrentManeuver = tempManeuver;

            this.SendVisualStateUpdateEvent();

            // if this is the first indication for reaching the destination
            if (this.DestinationReachedEvent != null)
            {
                this.DestinationReachedEvent(this, null);
            }
        }

        /// <summary>
        /// Dropping the pending maneuver means the first maneuver after the reroute has no
        /// predecessor, and OnManeuverAvailableEvent then records LastRerouteLocation.
        /// </summary>
        private void OnGuidanceRerouteBeginEvent(object sender, EventArgs e)
        {
            this.tempManeuver = null;

            // show rerouting
            this.Rerouting = true;
            this.SendVisualStateUpdateEvent();
        }

        /// <summary>
        /// The order matters: the new route is drawn and the state event is sent before the
        /// maneuver fields are reset from the engine's next and after-next maneuvers.
        /// </summary>
        private void OnGuidanceRerouteEndEvent(object sender, EventArgs e)
        {
            this.Rerouting = false;

            // update the map
            RouteLayer routeLayer = AppLayers.RouteLayer;
            if (routeLayer != null)
            {
                routeLayer.Route = this.Guidance.Route;
            }

            // send the visual update event so that new route gets drawn
            this.SendVisualStateUpdateEvent();

            // initialize new maneuvers
            this.CurrentManeuver = this.Guidance.NextManeuver;
            // The engine's next maneuver becomes both current and pending, and the after-next
            // maneuver becomes the model's next.
            this.tempManeuver = this.Guidance.NextManeuver;
            this.nextManeuver = this.Guidance.AfterNextManeuver;

            if ((object)this.Guidance.NextManeuver != null && this.ManeuverAvailableEvent != null)
            {
                // Forwarded only when the engine has a next maneuver after the reroute.
                this.ManeuverAvailableEvent(this.nextManeuver, this.CurrentManeuver);
            }
        }

        /// <summary>
        /// Rerouting ends without a state event. InitializeFirstManeuver(null) leaves the maneuver
        /// fields as they were.
        /// </summary>
        private void OnGuidanceRerouteFailedEvent(object sender, EventArgs e)
        {
            this.Rerouting = false;
            this.InitializeFirstManeuver(null);
        }

        /// <summary>
        /// Promotes the pending maneuver to current and stores the new one as pending. For example,
        /// announcements A then B give current null then A, with B pending.
        /// </summary>
        private void OnManeuverAvailableEvent(object sender, ManagedManeuverAvailableEventArgs e)
        {
            this.CurrentManeuver = this.tempManeuver;

            if ((object)this.CurrentManeuver == null)
            {
                // A null current maneuver means this is the first announcement since a start or a
                // reroute began, so the present location is remembered.
                this.LastRerouteLocation = this.mapControl.LocationSource.Location;
            }

            // The new maneuver waits here until the next announcement or the arrival at the
            // destination promotes it.
            this.tempManeuver = e.Maneuver;
            if (this.ManeuverAvailableEvent != null)
            {
                this.ManeuverAvailableEvent(e.Maneuver, this.CurrentManeuver);
            }
        }
    }
}
