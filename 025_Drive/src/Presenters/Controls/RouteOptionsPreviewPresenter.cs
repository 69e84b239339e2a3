/*
 * Presenter that shows the route settings service's road options on a preview control and copies
 * those settings to and from a page state dictionary. SaveStateTo writes the route type and six
 * allow flags under fixed keys. LoadStateFrom reads them back into the service and then refreshes
 * the control through UpdateSettings. Values are read from the service on each call rather than
 * cached, so the control shows whatever the service holds at that moment.
 */
using Drive.Services;
using System.Collections.Generic;
using System.Collections.Concurrent;
using Nokia.NMAA;
using System.Runtime.CompilerServices;
using Drive.Utils;
using Drive.Services.Interfaces;
using Drive.Controls.Interfaces;
using Drive.Presenters.Controls.Interfaces;

namespace Drive.Presenters.Controls
{
    public class RouteOptionsPreviewPresenter: IRouteOptionsPreviewPresenter
    {
        /// <summary>
        /// SaveStateTo and LoadStateFrom share these key strings; changing one loses any value
        /// saved under the old key.
        /// </summary>
        private const string ROUTE_TYPE_KEY = "RouteOptions.RouteType";
        private const string FERRY_KEY = "RouteOptions.Ferry";
        private const string MOTORWAY_KEY = "RouteOptions.Motorway";
        private const string RAIL_FERRY_KEY = "RouteOptions.RailFerry";
        private const string TOLL_ROAD_KEY = "RouteOptions.TollRoad";
        private const string TUNNELL_KEY = "RouteOptions.Tunnell";
        private const string UNPAVED_ROAD_KEY = "RouteOptions.UnpavedRoad";

        IRouteOptionsPreview control;
        private IRouteSettingsService routeSettings;

        public RouteOptionsPreviewPresenter(IRouteOptionsPreview control)
        {
            this.control = control;
            routeSettings = ApplicationContext.Services.RouteSettings;
        }

        public void UpdateSettings()
        {
            // Pushes only the six allow flags; the route type is not sent to the control.
            control.SetFerriesState(routeSettings.AllowFerries);
            control.SetHighwaysState(routeSettings.AllowMotorways);
            control.SetRailFerriesState(routeSettings.AllowRailFerries);
            control.SetTollroadsState(routeSettings.AllowTollRoads);
            control.SetTunnelsState(routeSettings.AllowTunnels);
            control.SetUnpavedRoadsState(routeSettings.AllowUnpavedRoads);
        }

        public void SaveStateTo(IDictionary<string, object> state)
        {
            // Stored as an int, and LoadStateFrom casts it back to TRouteType.
            state[ROUTE_TYPE_KEY] = (int)routeSettings.RouteType;
            state[FERRY_KEY] = routeSettings.AllowFerries;
            state[MOTORWAY_KEY] = routeSettings.AllowMotorways;
            state[RAIL_FERRY_KEY] = routeSettings.AllowRailFerries;
            state[TOLL_ROAD_KEY] = routeSettings.AllowTollRoads;
            state[TUNNELL_KEY] = routeSettings.AllowTunnels;
            state[UNPAVED_ROAD_KEY] = routeSettings.AllowUnpavedRoads;
        }

        public void LoadStateFrom(IDictionary<string, object> state)
        {
            // Each lookup falls back to the current service value, so a missing key leaves that
            // setting unchanged; for example, a state without the ferry key keeps AllowFerries as
            // it is. UpdateSettings runs last so that the control shows the restored values.
            var routeType = (int)routeSettings.RouteType;
            routeSettings.RouteType = (TRouteType)PageStateHelper.GetValueOrDefault(state, ROUTE_TYPE_KEY, routeType);
            routeSettings.AllowFerries = PageStateHelper.GetValueOrDefault<bool>(state, FERRY_KEY, routeSettings.AllowFerries);
            routeSettings.AllowMotorways = PageStateHelper.GetValueOrDefault<bool>(state, MOTORWAY_KEY, routeSettings.AllowMotorways);
            routeSettings.AllowRailFerries = PageStateHelper.GetValueOrDefault<bool>(state, RAIL_FERRY_KEY, routeSettings.AllowRailFerries);
            routeSettings.AllowTollRoads = PageStateHelper.GetValueOrDefault<bool>(state, TOLL_ROAD_KEY, routeSettings.AllowTollRoads);
            routeSettings.AllowTunnels = PageStateHelper.GetValueOrDefault<bool>(state, TUNNELL_KEY, routeSettings.AllowTunnels);
            routeSettings.AllowUnpavedRoads = PageStateHelper.GetValueOrDefault<bool>(state, UNPAVED_ROAD_KEY, routeSettings.AllowUnpavedRoads);
            UpdateSettings();
        }
    }
}
