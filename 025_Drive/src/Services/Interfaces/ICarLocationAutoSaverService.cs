/*
 * Contract for saving the car's position over a session. LastSaved is nullable so it can report
 * that no save time exists.
 */
using System;
using System.Device.Location;

namespace Drive.Services.Interfaces
{
    public interface ICarLocationAutoSaverService
    {
        GeoCoordinate CarLocation { get; }
        DateTime? LastSaved { get; }

        void StartSession();
        void StopSession();
    }
}
