/*
 * Contract for awaitable route calculation between two points or through one stopover, with
 * optional country codes and a cancel call.
 */
using System.Device.Location;
using System.Threading.Tasks;

namespace Drive.Services.Interfaces
{
    public interface IRoutingService
    {
        Task<RoutingArgs> CalculateRoute(GeoCoordinate startPoint, GeoCoordinate endPoint, string startPointCountryCode = null, string endPointCountryCode = null);
        /// <summary>
        /// The country codes default to null in both overloads, so callers may leave them out.
        /// </summary>
        Task<RoutingArgs> CalculateRoute(GeoCoordinate startPoint, GeoCoordinate stopover, GeoCoordinate endPoint ,string startPointCountryCode = null, string endPointCountryCode = null);

        void CancelCalculation();
    }
}
