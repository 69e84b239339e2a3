using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Linq;
using System.Windows;
using System.Windows.Navigation;
using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.Controls.Interfaces;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Drive.Model;
using Drive.Presenters.Controls.Interfaces;
using Drive.Services;
using Drive.Utils;
using Nokia.NMAA.Controls;

namespace Drive.Presenters.Controls
{
    /// <summary>
    /// Runs the route planner's panel: shows the chosen destination, plans the route to it from the
    /// phone's position (else the map's last centre), shows its length and time and draws it on the
    /// map; Start drives it, Directions opens its turn list.
    /// </summary>
    public class RoutePlannerPanelPresenter : IRoutePlannerPanelPresenter
    {
        private const string DestinationsKey = "RoutePlanner.Destinations";
        private const string SelectedKey = "RoutePlanner.Selected";
        private readonly IRoutePlannerPanel panel;
        private readonly IRichMapPresenter mapPresenter;
        private readonly Stack<RoutePlannerPlanningState> history = new Stack<RoutePlannerPlanningState>();
        private Destination[] destinations = new Destination[0];
        private int selected;
        private static RoutingArgs routing;

        public event EventHandler RoutePanelMaximized;
        public event EventHandler RoutePanelMinimized;
        public event EventHandler<RoutePlannerPlanningEventArgs> PlanningStateChanged;

        public RoutePlannerPanelPresenter(IRoutePlannerPanel panel, IRichMapPresenter mapPresenter)
        {
            this.panel = panel;
            this.mapPresenter = mapPresenter;
            panel.StartButton.Content = StringResources.wp7_drive_drive_btn;
            panel.DirectionsButton.Content = StringResources.wp7_drive_directions_btn;
            panel.StartButton.Click += OnStartClick;
            panel.DirectionsButton.Click += OnDirectionsClick;
            CurrentPlanningState = RoutePlannerPlanningState.DestinationBrowser;
        }

        public RoutePlannerPlanningState CurrentPlanningState { get; private set; }
        public bool IsPickFromMapOnly { get; set; }
        public Action<IMapRoute> CustomNavigationPageLaunch { get; set; }
        public Action PreRouteCalculation { get; set; }

        /// <summary>The route last planned, or null.</summary>
        public static RoutingArgs Routing { get { return routing; } }

        public async void LoadDestination(Destination[] destinations, int selectedIndex, bool showLoadingAnimation)
        {
            this.destinations = destinations ?? new Destination[0];
            selected = selectedIndex;
            Destination destination = this.destinations.ElementAtOrDefault(selectedIndex);
            if (destination == null || destination.Position == null)
                return;
            ApplicationModel.Instance.SelectedDestination = destination;
            panel.DestinationTitle.Text = destination.AddressTitle;
            panel.DestinationSubTitle.Text = destination.AddressSubTitle;
            panel.RouteSummary.Text = showLoadingAnimation ? StringResources.wp7_drive_calculating_route : "";
            panel.StartButton.IsEnabled = panel.DirectionsButton.IsEnabled = false;
            if (PreRouteCalculation != null)
                PreRouteCalculation();

            GeoCoordinate start = LocationHelper.GetCurrentPosition();
            if (start == null)
            {
                panel.RouteSummary.Text = StringResources.wp7_drive_no_position;
                return;
            }
            routing = await ApplicationContext.Services.CreateRouting().CalculateRoute(start, destination.Position);
            if (routing.Route == null)
            {
                panel.RouteSummary.Text = StringResources.wp_drive_RoutePreview_error_9;
                return;
            }
            panel.RouteSummary.Text = DistanceHelper.GetReadableDistance(routing.Route.Length, ApplicationContext.Services.AppSettings.Unit)
                + ", " + TimeHelper.GetReadableTimeString(routing.Route.Duration);
            panel.StartButton.IsEnabled = panel.DirectionsButton.IsEnabled = true;
            if (panel.Map != null)
            {
                panel.Map.Routes.Clear();
                panel.Map.Routes.Add(routing.Route);
                panel.Map.Center = GeoHelper.ToNMAACoordinates(destination.Position);
            }
        }

        public void GoToState(RoutePlannerPlanningState state)
        {
            if (state == CurrentPlanningState)
                return;
            history.Push(CurrentPlanningState);
            CurrentPlanningState = state;
            if (PlanningStateChanged != null)
                PlanningStateChanged(this, new RoutePlannerPlanningEventArgs(state));
        }

        public bool CanGoBack()
        {
            return history.Count > 0;
        }

        public void GoBack()
        {
            if (history.Count == 0)
                return;
            CurrentPlanningState = history.Pop();
            if (PlanningStateChanged != null)
                PlanningStateChanged(this, new RoutePlannerPlanningEventArgs(CurrentPlanningState));
        }

        public void CleanMap(bool removeRoute)
        {
            if (removeRoute && panel.Map != null)
                panel.Map.Routes.Clear();
        }

        public void OnNavigatedToPage(NavigationEventArgs args, bool comingFromTombstoning, bool isBackNavigation, bool isNewPageInstance)
        {
            if (isNewPageInstance && !comingFromTombstoning && ApplicationModel.Instance.CurrentDestinations != null && destinations.Length == 0)
                LoadDestination(ApplicationModel.Instance.CurrentDestinations, ApplicationModel.Instance.SelectedDestinationIndex, true);
        }

        public void OnNavigatedFromPage()
        {
            ApplicationContext.Services.CreateRouting().CancelCalculation();
        }

        public void SaveStateTo(IDictionary<string, object> state)
        {
            state.SaveValueTo(DestinationsKey, destinations);
            state.SaveValueTo(SelectedKey, selected);
            panel.SaveStateTo(state);
        }

        public void LoadStateFrom(IDictionary<string, object> state, Animation animation)
        {
            panel.LoadStateFrom(state);
            var saved = state.LoadValueFrom<Destination[]>(DestinationsKey);
            if (saved != null && saved.Length > 0)
                LoadDestination(saved, state.LoadValueFrom<int>(SelectedKey), false);
            if (panel.IsMaximized ? RoutePanelMaximized != null : RoutePanelMinimized != null)
                (panel.IsMaximized ? RoutePanelMaximized : RoutePanelMinimized)(this, EventArgs.Empty);
        }

        public void Terminate()
        {
            panel.StartButton.Click -= OnStartClick;
            panel.DirectionsButton.Click -= OnDirectionsClick;
            RoutePanelMaximized = RoutePanelMinimized = null;
            PlanningStateChanged = null;
        }

        private void OnStartClick(object sender, RoutedEventArgs e)
        {
            if (routing == null || routing.Route == null)
                return;
            // An unlicensed route is not driven: its dialog closes back to the route shown.
            if (!routing.IsRouteLicensed)
            {
                RoutingErrorDialogPresenter.ShowLicenseErrorDialog(() => { }, CommonDialogHelper.CurrentPage());
                return;
            }
            new RecentDestinationsDB().Add(destinations[selected]);
            if (CustomNavigationPageLaunch != null)
            {
                CustomNavigationPageLaunch(new MapRoute(routing.Route));
                return;
            }
            // A simulated drive moves the position along the route itself.
            if (ApplicationModel.Instance.SimulateGuidance)
                ApplicationContext.Services.Guidance.StartGuidanceSimulation(routing.Route);
            else
                ApplicationContext.Services.Guidance.StartGuidance(routing.Route);
            NavigationHelper.Navigate("/Pages/NavigationPage.xaml");
        }

        private void OnDirectionsClick(object sender, RoutedEventArgs e)
        {
            if (routing != null && routing.Route != null)
                NavigationHelper.Navigate("/Pages/DirectionsPage.xaml");
        }
    }
}
