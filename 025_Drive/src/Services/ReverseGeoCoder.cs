using System.Device.Location;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Drive.Entities;
using Drive.Services.Interfaces;

namespace Drive.Services
{
    /// <summary>
    /// The place at a position: a favourite or recent destination within 50 m when there is one; the
    /// engine here has no map data, so any other position is a place without an address.
    /// </summary>
    public class ReverseGeoCoder : IReverseGeoCoder
    {
        private const double NearMetres = 50;
        private readonly IServiceFactory services;
        private CancellationTokenSource cancel = new CancellationTokenSource();

        public ReverseGeoCoder(IServiceFactory services)
        {
            this.services = services;
        }

        public Task<ReverseGeoCodeResult> ReverseGeoCode(GeoCoordinate geoCoordinates, ReverseGeocodingMode mode, int onlineTimeoutMs = 10000)
        {
            if (cancel.IsCancellationRequested)
                return Task.FromResult(new ReverseGeoCodeResult { Error = SearchDoneError.UserCancelled });
            if (geoCoordinates == null || geoCoordinates.IsUnknown)
                return Task.FromResult(new ReverseGeoCodeResult());
            var known = services.FavoritesService.Favorites.Concat(services.RecentsStorage.GetRecents())
                .Where(d => d.Position != null && d.Position.GetDistanceTo(geoCoordinates) <= NearMetres)
                .OrderBy(d => d.Position.GetDistanceTo(geoCoordinates)).FirstOrDefault();
            var destination = known != null
                ? new Destination { Title = known.AddressTitle, Address = known.Address, Position = geoCoordinates, CategoryId = known.CategoryId, Type = known.Type }
                : new Destination { Address = new Address(), Position = geoCoordinates };
            return Task.FromResult(new ReverseGeoCodeResult { Destination = destination });
        }

        public void CancelAll()
        {
            cancel.Cancel();
            cancel = new CancellationTokenSource();
        }
    }
}
