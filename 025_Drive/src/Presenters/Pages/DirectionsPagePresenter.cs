using System.Windows.Controls;
using Drive.Controls;
using Drive.FrameworkExtensions;
using Drive.Model;
using Drive.Pages;
using Drive.Presenters.Controls;
using Drive.Utils;

namespace Drive.Presenters.Pages
{
    /// <summary>
    /// Lists the planned route's maneuvers, each with its distance and driving time from the start;
    /// the start button drives the route on the navigation page.
    /// </summary>
    public class DirectionsPagePresenter : ApplicationPagePresenter
    {
        public override void Setup(IPage page)
        {
            var route = ApplicationModel.Instance.CurrentRoute;
            var directionsPage = (DirectionsPage)page;
            var list = (ListBox)directionsPage.FindName("DirectionsListBox");
            if (route == null)
                return;
            var unit = ApplicationContext.Services.AppSettings.Unit;
            double distance = 0;
            foreach (var maneuver in route.Maneuvers)
            {
                distance += maneuver.DistanceFromPrevious;
                var item = new DirectionsListItem
                {
                    Title = maneuver.Action.ToString(),
                    SubTitle = maneuver.NextRoadName,
                    DistanceFromStart = DistanceHelper.GetReadableDistance(distance, unit),
                    TimeFromStart = TimeHelper.GetReadableTimeString(route.Length > 0 ? distance * route.Duration / route.Length : 0),
                    IsFirst = list.Items.Count == 0
                };
                item.Content = item.Title + " " + item.DistanceFromStart + " " + item.TimeFromStart;
                list.Items.Add(item);
            }
            directionsPage.StartNavigationButtonClick += (s, e) =>
            {
                var routing = RoutePlannerPanelPresenter.Routing;
                if (routing == null || routing.Route != route || !routing.IsRouteLicensed)
                {
                    RoutingErrorDialogPresenter.ShowLicenseErrorDialog(() => { }, directionsPage);
                    return;
                }
                ApplicationContext.Services.Guidance.StartGuidance(route);
                NavigationHelper.Navigate("/Pages/NavigationPage.xaml");
            };
        }
    }
}
