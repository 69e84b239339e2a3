using System.Device.Location;
using System.Threading.Tasks;
using Drive.Common.Assets.i18n;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Drive.Presenters.Controls.Interfaces;
using Drive.Services.Interfaces;
using Drive.Utils;

namespace Drive.Presenters.Controls
{
    /// <summary>
    /// Saves the map's position as a favourite: named by its address when one is found there, else
    /// as an undefined location; a dialog tells the user.
    /// </summary>
    public class SaveLocationPresenter : ISaveLocationPresenter
    {
        public async void SaveCurrentLocationToFavorites(ApplicationPage page, GeoCoordinate position)
        {
            if (position == null)
                return;
            IFavoritesService favorites = ApplicationContext.Services.FavoritesService;
            Destination destination = await favorites.GetLocationAtAsync(position);
            favorites.Add(destination);
            new Dialog
            {
                Message = destination.AddressTitle,
                FirstButtonText = StringResources.wp7_drive_ok_btn_short
            }.Show(page);
        }
    }
}
