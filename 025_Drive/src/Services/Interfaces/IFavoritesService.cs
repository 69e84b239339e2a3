/*
 * Contract for the user's favourite destinations: local add, remove, update and retrieval through
 * Favorites, plus an awaitable Syncronize whose progress IsSynchronizing exposes.
 */
using System.Collections.Generic;
using Drive.Entities;
using System.Threading.Tasks;

namespace Drive.Services.Interfaces
{
    public interface IFavoritesService
    {
        IEnumerable<Destination> Favorites { get; }

        void Add( Destination destination );
        void Remove( Destination destination );
        void RemoveAll();
        /// <summary>
        /// RetrieveFavorites returns nothing, so callers read Favorites afterwards to get the
        /// loaded list.
        /// </summary>
        void RetrieveFavorites();
        void Update( Destination destination );

        Task<FavoriteSyncronizedResponse> Syncronize();
        bool IsSynchronizing { get; }
    }
}
