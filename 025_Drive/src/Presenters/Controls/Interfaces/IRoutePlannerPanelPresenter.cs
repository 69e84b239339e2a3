using System;
using System.Collections.Generic;
using System.Windows.Navigation;
using Drive.Controls;
using Drive.Controls.Interfaces;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Nokia.NMAA.Controls;

namespace Drive.Presenters.Controls.Interfaces
{
    /// <summary>
    /// Runs the route planner's panel: shows a destination, plans the route to it, and starts the
    /// drive or opens its directions.
    /// </summary>
    public interface IRoutePlannerPanelPresenter
    {
        event EventHandler RoutePanelMaximized;
        event EventHandler RoutePanelMinimized;
        event EventHandler<RoutePlannerPlanningEventArgs> PlanningStateChanged;

        RoutePlannerPlanningState CurrentPlanningState { get; }
        bool IsPickFromMapOnly { get; set; }
        /// <summary>Starts the drive on another page than the navigation page.</summary>
        Action<IMapRoute> CustomNavigationPageLaunch { get; set; }
        /// <summary>Runs before each route calculation.</summary>
        Action PreRouteCalculation { get; set; }

        void LoadDestination(Destination[] destinations, int selectedIndex, bool showLoadingAnimation);
        void GoToState(RoutePlannerPlanningState state);
        bool CanGoBack();
        void GoBack();
        void CleanMap(bool removeRoute);
        void OnNavigatedToPage(NavigationEventArgs args, bool comingFromTombstoning, bool isBackNavigation, bool isNewPageInstance);
        void OnNavigatedFromPage();
        void SaveStateTo(IDictionary<string, object> state);
        void LoadStateFrom(IDictionary<string, object> state, Animation animation);
        void Terminate();
    }
}
