using Nokia.NMAA;

namespace Drive.Services
{
    /// <summary>
    /// The result of a route calculation: the route or the router's error, and whether the route may
    /// be driven with the device's licence.
    /// </summary>
    public class RoutingArgs
    {
        public RoutingArgs(RouterError error)
        {
            Error = error;
        }

        public RoutingArgs(IRoutingProgressArgs e)
        {
            Error = e.Error;
            Route = e.Route;
        }

        public RouterError Error { get; private set; }
        public IRoute Route { get; private set; }
        public bool IsTimeout { get; set; }
        public bool IsRouteLicensed { get; set; }
        public bool IsRouteNavigatable { get; set; }
        public bool IsRoutePartiallyNavigatable { get; set; }

        public bool Succeeded
        {
            get { return Error == RouterError.None && Route != null && !IsTimeout; }
        }
    }
}
