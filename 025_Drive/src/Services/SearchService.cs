using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Drive.Entities;
using Drive.Services.Interfaces;

namespace Drive.Services
{
    /// <summary>
    /// Finds destinations for a search: coordinates typed as "latitude, longitude", and the favourite
    /// and recent destinations whose name or address holds the text, nearest first. The engine here
    /// has no map data to search beyond those.
    /// </summary>
    public class SearchService : ISearchService
    {
        private readonly IServiceFactory services;

        public SearchService(IServiceFactory services)
        {
            this.services = services;
        }

        public Task<SearchResult<Destination>> Search(string searchTerm, GeoCoordinate searchCenter, bool online, string refererRequestId = null)
        {
            var result = new SearchResult<Destination> { RequestId = Guid.NewGuid().ToString("N") };
            if (string.IsNullOrWhiteSpace(searchTerm))
                return Task.FromResult(result);
            GeoCoordinate typed = ParseCoordinates(searchTerm);
            if (typed != null)
                result.Items.Add(new Destination { Position = typed, Address = new Address(), Type = "Street" });
            foreach (var d in Known().Where(d => Matches(d, searchTerm))
                                     .OrderBy(d => searchCenter == null || d.Position == null ? 0 : d.Position.GetDistanceTo(searchCenter)))
                result.Items.Add(d);
            return Task.FromResult(result);
        }

        public void CancelSearch()
        {
        }

        public Task<SearchResult<string>> GetSuggestions(string searchTerm, GeoCoordinate searchCenter)
        {
            var result = new SearchResult<string>();
            if (!string.IsNullOrWhiteSpace(searchTerm))
                foreach (var title in Known().Where(d => Matches(d, searchTerm)).Select(d => d.AddressTitle).Distinct())
                    result.Items.Add(title);
            return Task.FromResult(result);
        }

        public void StopSuggestions()
        {
        }

        private IEnumerable<Destination> Known()
        {
            return services.FavoritesService.Favorites.Concat(services.RecentsStorage.GetRecents()).Distinct();
        }

        private static bool Matches(Destination d, string text)
        {
            string all = string.Join(" ", d.AddressTitle, d.AddressSubTitle, d.Address != null ? d.Address.StreetName : null, d.Address != null ? d.Address.City : null);
            return all.IndexOf(text.Trim(), StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        private static GeoCoordinate ParseCoordinates(string text)
        {
            var parts = text.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            double lat, lon;
            if (parts.Length == 2 && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out lat)
                && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out lon)
                && Utils.GeoHelper.IsValidCoordinatePair(lat, lon))
                return new GeoCoordinate(lat, lon);
            return null;
        }
    }
}
