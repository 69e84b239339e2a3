/*
 * Contract for destination search and term suggestions around a centre point; each is awaitable
 * and has its own stop call.
 */
using System.Device.Location;
using System.Threading.Tasks;
using Drive.Entities;

namespace Drive.Services.Interfaces
{
    public interface ISearchService
    {
        /// <summary>
        /// online must always be given, while refererRequestId defaults to null.
        /// </summary>
        Task<SearchResult<Destination>> Search(string searchTerm, GeoCoordinate searchCenter, bool online, string refererRequestId = null);
        void CancelSearch();

        Task<SearchResult<string>> GetSuggestions(string searchTerm, GeoCoordinate searchCenter);
        void StopSuggestions();
    }
}
