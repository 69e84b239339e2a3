/*
 * Generic search contract that returns a task of SearchResult<T> for a term around a centre point,
 * with Cancel to stop it.
 */
using System.Device.Location;
using System.Threading.Tasks;

namespace Drive.Services.Interfaces
{
    public interface IInternalSearchService<T>
    {
        Task<SearchResult<T>> Search(string searchTerm, GeoCoordinate searchCenter, string refererRequestId);

        void Cancel();
    }
}
