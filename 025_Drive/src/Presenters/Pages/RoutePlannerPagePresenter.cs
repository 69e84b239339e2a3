using System.Windows.Navigation;
using Drive.FrameworkExtensions;
using Drive.Model;
using Drive.Pages.Interfaces;
using Drive.Presenters.Controls;
using Drive.Presenters.Controls.Interfaces;
using Drive.Utils;

namespace Drive.Presenters.Pages
{
    /// <summary>
    /// Runs the route planner page through its panel's presenter: the destination a launch names in
    /// the query (else the one the app's pages chose) is planned from the phone's position.
    /// </summary>
    public class RoutePlannerPagePresenter : ApplicationPagePresenter
    {
        private IRoutePlannerPage plannerPage;
        private IRoutePlannerPanelPresenter panelPresenter;
        private bool newInstance = true;

        public override void Setup(IPage page)
        {
            plannerPage = (IRoutePlannerPage)page;
            panelPresenter = new RoutePlannerPanelPresenter(plannerPage.RoutePlanner, null);
            plannerPage.NavigatedTo += OnNavigatedTo;
            plannerPage.NavigatedFrom += (s, e) => panelPresenter.OnNavigatedFromPage();
        }

        private void OnNavigatedTo(object sender, NavigationEventArgs e)
        {
            if (newInstance && plannerPage.QueryString.HasValidTargetDestination())
                ApplicationModel.Instance.SelectedDestination = plannerPage.QueryString.GetDestination();
            panelPresenter.OnNavigatedToPage(e, plannerPage.ComingBackFromTombstoning, e.NavigationMode == NavigationMode.Back, newInstance);
            newInstance = false;
        }
    }
}
