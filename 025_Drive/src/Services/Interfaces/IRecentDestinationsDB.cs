/*
 * Contract for a list of recent destinations, with add, read, an emptiness check, single removal
 * and full clearing.
 */
using System.Collections.Generic;
using Drive.Entities;

namespace Drive.Services.Interfaces
{
    public interface IRecentDestinationsDB
    {
        void Add(Destination destination);
        IEnumerable<Destination> GetRecents();
        bool IsEmpty();
        void Remove( Destination destination );
        void RemoveAll();
    }
}
