using System.Device.Location;
using Drive.FrameworkExtensions;

namespace Drive.Presenters.Controls.Interfaces
{
    /// <summary>
    /// Saves a place on the map as a favourite.
    /// </summary>
    public interface ISaveLocationPresenter
    {
        void SaveCurrentLocationToFavorites(ApplicationPage page, GeoCoordinate position);
    }
}
