using System;
using System.Device.Location;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using Drive.Presenters.Controls;
using Drive.Services.Interfaces;
using Drive.Utils;

namespace Drive.Presenters.Pages
{
    /// <summary>
    /// Runs the navigation page: its map (centred on the position) and drawer menu, and while a route is driven the guidance's next
    /// maneuver, the distance to it and the time to arrival, again at each position.
    /// </summary>
    public class NavigationPagePresenter : ApplicationPagePresenter
    {
        private INavigationPage navigationPage;
        private IGuidanceService guidance;
        private RichMapPresenter mapPresenter;

        public override void Setup(IPage page)
        {
            navigationPage = (INavigationPage)page;
            guidance = ApplicationContext.Services.Guidance;
            mapPresenter = new RichMapPresenter(navigationPage.MapControl);
            new NavigationDrawerMenuPresenter(ApplicationContext.Services, navigationPage, mapPresenter);
            navigationPage.IsSignedIn = ApplicationContext.Services.NoAService.IsSignedIn;
            navigationPage.DrawerMenu.UpdateMenuGridLayout();
            navigationPage.NavigatedTo += (s, e) =>
            {
                ApplicationContext.Services.Positioning.PositionChanged += OnPositionChanged;
                ShowPosition(ApplicationContext.Services.Positioning.Position);
                ShowGuidance();
            };
            navigationPage.NavigatedFrom += (s, e) => ApplicationContext.Services.Positioning.PositionChanged -= OnPositionChanged;
        }

        private void OnPositionChanged(object sender, EventArgs<GeoCoordinate> e)
        {
            ShowPosition(e.Value);
            ShowGuidance();
        }

        /// <summary>The map follows the car: it is centred on the position.</summary>
        private void ShowPosition(GeoCoordinate position)
        {
            if (position != null && !position.IsUnknown)
                mapPresenter.Center = position;
        }

        private void ShowGuidance()
        {
            if (!guidance.IsNavigating || guidance.NextManeuver == null)
            {
                navigationPage.ShowGuidance("", "", "");
                return;
            }
            var unit = ApplicationContext.Services.AppSettings.Unit;
            navigationPage.ShowGuidance(guidance.NextManeuver.Action.ToString(),
                DistanceHelper.GetReadableDistance(guidance.NextManeuverDistance, unit),
                DistanceHelper.GetReadableDistance(guidance.DestinationDistance, unit) + ", " + TimeHelper.GetReadableTimeString(guidance.TimeToArrival));
        }
    }
}
