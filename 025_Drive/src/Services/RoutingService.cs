/*
 * Calculates a car route between two or three points and, in parallel, looks up the country of
 * each end point by reverse geocoding when the caller gave no country code. It then combines the
 * router result with licence checks into a RoutingArgs. CalculateRoute builds the route plan,
 * which stores the route options in a field that DoCalculate then hands to the router; it starts
 * the router and any geocoders and waits for all of them. A dispatcher timer, started with each
 * calculation, cancels the router and every listed geocoder after ROUTING_TIMEOUT seconds, and
 * whether it fired is read back as the timeout flag. The finished route is published to the
 * application model, which is cleared when a new calculation begins.
 */
using Nokia.NMAA;
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Threading.Tasks;
using System.Windows.Threading;
using Windows.Foundation;
using Drive.Services.Interfaces;

using LicenseHelper = Drive.Utils.LicenseHelper;
using GeoHelper = Drive.Utils.GeoHelper;
using FeatureSwitcher = Drive.Utils.FeatureSwitcher;
using ApplicationModel = Drive.Model.ApplicationModel;
using Drive;
using Drive.Entities;

namespace Drive.Services
{
    public class RoutingService : IRoutingService
    {
        #region Constants

        /// <summary>
        /// Once this many seconds pass after DoCalculate starts the timer, the tick handler stops
        /// the timer and cancels routing and geocoding.
        /// </summary>
        private const int ROUTING_TIMEOUT = 45; // seconds

        #endregion

        #region Member variables

        private readonly IServiceFactory serviceFactory;
        private readonly IRouteSettingsService routeSettings;
        private readonly ILicenseService licenseService;

        private readonly IRouter router;

        /// <summary>
        /// Geocoders started by ReverseGeoCode, kept so CancelCalculation can reach them; emptied
        /// once a calculation has finished waiting.
        /// </summary>
        private readonly IList<IReverseGeoCoder> runningGeoCodders;
        private DispatcherTimer timer;
        /// <summary>
        /// Options of the most recent plan, written by CreateRoutePlan and read by DoCalculate, so
        /// a plan must be created before the route is calculated.
        /// </summary>
        private RouteOptions planRouteOptions;

        #endregion

        /// <summary>
        /// Default wiring: a new router and the application-wide service factory.
        /// </summary>
        public RoutingService() : this(new Router(), ApplicationContext.Services)
        {
        }

        public RoutingService(IRouter router, IServiceFactory serviceFactory)
        {
            this.serviceFactory = serviceFactory;
            routeSettings = serviceFactory.RouteSettings;
            licenseService = serviceFactory.LicenseService;

            this.router = router;
            runningGeoCodders = new List<IReverseGeoCoder>();
            timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(ROUTING_TIMEOUT) };
            // On expiry the timer stops itself first, and CompleteRouteCalculation later reads
            // that stopped state as a timeout.
            timer.Tick += (sender, e) =>
                {
                    timer.Stop();
                    CancelCalculation();
                };
        }

        public async Task<RoutingArgs> CalculateRoute(GeoCoordinate startPoint, GeoCoordinate endPoint, string startPointCountryCode=null, string endPointCountryCode=null)
        {
            return await CalculateRoute(startPoint,null, endPoint, startPointCountryCode, endPointCountryCode);
        }

        public async Task<RoutingArgs> CalculateRoute(GeoCoordinate startPoint, GeoCoordinate stopover, GeoCoordinate endPoint, string startPointCountryCode=null, string endPointCountryCode=null)
        {
            // Cleared up front so the model holds no stale route while this calculation runs;
            // CompleteRouteCalculation sets the new one when the router returns a result.
            ApplicationModel.Instance.CurrentRoute = null;
            
            Task<ReverseGeoCodeResult> startPointReverseGeoCode = null;
            Task<ReverseGeoCodeResult> endPointReverseGeoCode = null;

            List<Task> backgroundCalcs = new List<Task>();

            // A blank or whitespace code is turned into null so that the ?? in the final call
            // falls back to the geocoded country. For example, " " starts a lookup, while "DE"
            // skips it and is used as given.
            if (string.IsNullOrWhiteSpace(startPointCountryCode))
            {
                startPointCountryCode = null;
                startPointReverseGeoCode = ReverseGeoCode(startPoint);
                backgroundCalcs.Add(startPointReverseGeoCode);
            }

            if (string.IsNullOrWhiteSpace(endPointCountryCode))
            {
                endPointCountryCode = null;
                endPointReverseGeoCode = ReverseGeoCode(endPoint);
                backgroundCalcs.Add(endPointReverseGeoCode);
            }

            IRoutePlan routePlan = CreateRoutePlan(startPoint, stopover, endPoint);
            var routingTask = DoCalculate(routePlan);
            backgroundCalcs.Add(routingTask);

            // The router and the geocoders run concurrently, and the result is built only after
            // every one of them has completed.
            await Task.WhenAll(backgroundCalcs);

            runningGeoCodders.Clear();

            // GetCountryCode is evaluated only when the code is null, which is exactly when the
            // matching geocode task was started, so it never receives a null task.
            var routingArgs = CompleteRouteCalculation(routingTask.Result, startPointCountryCode ?? GetCountryCode(startPointReverseGeoCode), endPointCountryCode ?? GetCountryCode(endPointReverseGeoCode));

            return routingArgs;
        }

        /// <summary>
        /// Called by the timer on expiry and open to callers; it cancels every geocoder still
        /// listed, then the router.
        /// </summary>
        public void CancelCalculation()
        {
            foreach (IReverseGeoCoder geoCoder in runningGeoCodders)
            {
                geoCoder.CancelAll();
            }
            router.Cancel();
        }

        /// <summary>
        /// Wraps the router's callback in a TaskCompletionSource. The handler logs the progress
        /// data when logging is available and completes the task with it, so awaiting the returned
        /// task waits for that callback.
        /// </summary>
        private async Task<IRoutingProgressArgs> DoCalculate(IRoutePlan routePlan)
        {
            var taskSource = new TaskCompletionSource<IRoutingProgressArgs>();
            TypedEventHandler<IRouter, IRoutingProgressArgs> handler = null;
            handler = (sender, e) =>
            {
                if (LogHelper.TestAvailability())
                {
                    LogHelper.Instance.CollectRoutingData(e.ToKeyValueList());
                }
                taskSource.SetResult(e);
            };

            // The timer starts just before routing, so the timeout window covers the router call.
            timer.Start();

            // The router itself is the lock object, so calls into it from different threads do not
            // overlap.
            lock (router)
            {
                router.CalculateRoute(routePlan, planRouteOptions, handler);
            }

            return await taskSource.Task;
        }

        private RouteOptions CreateRouteOptions(GeoCoordinate startPoint)
        {
            // StartDirection takes the start point's course with the fraction dropped by the cast,
            // e.g. 92.7 becomes 92.
            var options = new RouteOptions
                {
                    RouteMode = TRouteMode.Car,
                    RouteType = routeSettings.RouteType,
                    StartDirection = (int)startPoint.Course
                };

            // Without this feature only mode, type and start direction are set, and the road-type
            // allowances keep the values RouteOptions already holds.
            if (FeatureSwitcher.IsEnabled(FeatureSwitcher.Feature.FullRouteSettings))
            {
                options.AllowHighways = routeSettings.AllowMotorways;
                options.AllowFerries = routeSettings.AllowFerries;
                options.AllowRailFerries = routeSettings.AllowRailFerries;
                options.AllowTollRoads = routeSettings.AllowTollRoads;
                options.AllowTunnels = routeSettings.AllowTunnels;
                options.AllowDirtRoads = routeSettings.AllowUnpavedRoads;
            }

            return options;
        }

        private IRoutePlan CreateRoutePlan(GeoCoordinate startPoint, GeoCoordinate stopover, GeoCoordinate endPoint)
        {
            var routePlan = new RoutePlan();
            // Stopovers are added in travel order: the start, the optional intermediate point,
            // then the end.
            routePlan.AddStopover(GeoHelper.ToNMAACoordinates(startPoint));
            if (stopover != null)
            {
                routePlan.AddStopover(GeoHelper.ToNMAACoordinates(stopover));
            }
            routePlan.AddStopover(GeoHelper.ToNMAACoordinates(endPoint));
            var routeOptions = CreateRouteOptions(startPoint);
            // Kept in the field so DoCalculate passes these same options to the router.
            planRouteOptions = routeOptions;
            routePlan.SetAllRouteOptions(routeOptions);
            return routePlan;
        }

        private RoutingArgs CompleteRouteCalculation(IRoutingProgressArgs e, string startPointCountryCode, string endPointCountryCode)
        {
            // A null result yields an internal-error result and leaves the current route unset.
            if (e == null)
            {
                return new RoutingArgs(RouterError.InternalError);
            }

            // IsTimeout is read before the timer is stopped below. If the limit passed, the tick
            // handler has already stopped the timer; otherwise it is still running. The route
            // counts as licensed only when both country codes are licensed.
            var routingArgs = new RoutingArgs(e)
                {
                    IsTimeout = !timer.IsEnabled, // Dispatcher timer stops when routing is finished or on timeout 
                    IsRouteLicensed = licenseService.IsCountryCodeLicensed(startPointCountryCode) && licenseService.IsCountryCodeLicensed(endPointCountryCode)
                };
            timer.Stop();

            bool isStartPointNavigable = LicenseHelper.IsCountryNavigable(licenseService, startPointCountryCode);
            bool isEndPointNavigable = LicenseHelper.IsCountryNavigable(licenseService, endPointCountryCode);

            routingArgs.IsRouteNavigatable = isStartPointNavigable && isEndPointNavigable;

            // Partial navigability is worked out only when the route is not fully navigable, and
            // each end must be navigable or partially navigable. For example, a navigable start
            // with a partially navigable end gives true, while an end that is neither gives false.
            if (!routingArgs.IsRouteNavigatable)
            {
                routingArgs.IsRoutePartiallyNavigatable = (isStartPointNavigable || LicenseHelper.IsCountryPartiallyNavigable(licenseService, startPointCountryCode))
                                                       && (isEndPointNavigable || LicenseHelper.IsCountryPartiallyNavigable(licenseService, endPointCountryCode));
            }

            ApplicationModel.Instance.CurrentRoute = e.Route;
            return routingArgs;
        }

        /// <summary>
        /// Returns null when the reverse geocode found no destination.
        /// </summary>
        private static string GetCountryCode(Task<ReverseGeoCodeResult> task)
        {
            string countryCode = null;
            var destination = task.Result.Destination;
            if (destination != null)
            {
                countryCode = destination.Address.CountryCode;
            }

            return countryCode;
        }

        /// <summary>
        /// The geocoder is registered before it starts, so a timeout or a CancelCalculation call
        /// during the lookup can cancel it.
        /// </summary>
        private async Task<ReverseGeoCodeResult> ReverseGeoCode(GeoCoordinate point)
        {
            var geoCoder = serviceFactory.CreateReverseGeoCoder();
            runningGeoCodders.Add(geoCoder);
            var reverseGeoCodeResult = await geoCoder.ReverseGeoCode(point, ReverseGeocodingMode.OfflineOnline, 10000);
            return reverseGeoCodeResult;
        }
    }
}
