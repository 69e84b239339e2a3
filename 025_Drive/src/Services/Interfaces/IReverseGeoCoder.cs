using System.Device.Location;
using System.Threading.Tasks;

namespace Drive.Services.Interfaces
{
    /// <summary>
    /// The ReverseGeocodingMode defines the preference for
    /// which geocoder should be used first.
    /// </summary>
    public enum ReverseGeocodingMode
    {
        /// <summary>
        /// Offline uses only the offline geocoder; the other two set which of online and offline is
        /// tried first.
        /// </summary>
        Offline,
        OnlineOffline,
        OfflineOnline
    }

    /// <summary>
    /// Describes the interface for the Reverse geocoder feature.
    /// This is a nice little helper interface to make it easier
    /// to find addresses from coordinates.
    /// </summary>
    public interface IReverseGeoCoder
    {
        /// <summary>
        /// The online attempt gives up after onlineTimeoutMs, 10000 ms by default, which is 10
        /// seconds.
        /// </summary>
        Task<ReverseGeoCodeResult> ReverseGeoCode(GeoCoordinate geoCoordinates, ReverseGeocodingMode mode, int onlineTimeoutMs = 10000);

        /// <summary>
        /// Cancels every reverse geocode still running on this instance.
        /// </summary>
        void CancelAll();
    }
}
