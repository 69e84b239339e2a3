/*
 * Contract for stored commutes. It covers async creation from two destinations with optional
 * times, lookup by id, place or nearby location, deletion and favourite links. Sync and user-data
 * deletion run asynchronously and report a MyRouteError.
 */
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Threading.Tasks;
using Nokia.NMAA;
using Drive.Entities;

namespace Drive.Services.Interfaces
{
    public interface IMyRouteStorageService
    {
        /// <summary>
        /// IsSyncAllowed is settable while IsSynchronizing is read-only, which keeps permission
        /// separate from progress.
        /// </summary>
        bool IsSyncAllowed { get; set; }
        bool IsSynchronizing { get; }

        /// <summary>
        /// toTime and backTime are nullable, so either trip time can be left out.
        /// </summary>
        Task<ICommuteCreatedArgs> CreateCommuteAsync(Destination startPlace, Destination endPlace, DateTime? toTime, DateTime? backTime);
        void CancelCommuteCreation();

        bool DeleteCommute(ICommute commute);
        void AssociateFavourites( ICommute commute, Destination startPoint, Destination endPoint );

        IList<ICommute> GetAllCommutes();
        IList<ICommute> GetCommutesAround(GeoCoordinate geoCoordinate);
        ICommute GetCommuteById(uint commuteId);
        Destination GetDestinationForPlace(IMyPlace place);

        Task<MyRouteError> DeleteUserDataAsync();
        Task<MyRouteError> SynchronizeAsync();
        Task<MyRouteError> CancelSynchronizeAsync();
    }
}
