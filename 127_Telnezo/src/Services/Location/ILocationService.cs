/*
 * Declares location access: a position status, start and stop of tracking with a PositionChanged
 * event, one-off position reads with optional precision, age and timeout, reverse geocoding to a
 * city or map address, search by term, and flags for app and device location.
 */
using System;
using System.Collections.Generic;
using Windows.Devices.Geolocation;
using System.Device.Location;
using Microsoft.Phone.Maps.Services;
using System.Threading.Tasks;

namespace Telnezo.Services.Location
{
    public interface ILocationService
    {
        PositionStatus Status { get; }

        void StartPositionTracking();

        Task<Geoposition> GetCurrentPosition();
            
        Task<Geoposition> GetCurrentPosition(bool isPrecise, TimeSpan maxAge, TimeSpan timeout);   

        void StopPositionTracking();

        event PostionChangedHandler PositionChanged;

        Task<string> GetCityByGeocoordinates(GeoCoordinate currentPosition);

        Task<MapAddress> GetMapAddressByGeocoordinates(GeoCoordinate currentPosition);

        Task<bool> ShowDeviceDisabled();

        Task<IEnumerable<MapLocation>> GetLocationBySearchTerm(string searchTerm);

        bool LocationEnabled { get; set; }

        bool DeviceLocationEnabled { get; }

    }

    /// <summary>
    /// Handler type for PositionChanged; it takes the new Geoposition and returns nothing.
    /// </summary>
    public delegate void PostionChangedHandler(Geoposition position);
}
