using System;

namespace Drive.Presenters.Controls.Interfaces
{
    /// <summary>
    /// Shows the favourites on the map.
    /// </summary>
    public interface IFavoriteIconsPresenter
    {
        bool IconsVisible { get; }
        void ShowFavoriteIcons();
        void HideFavoriteIcons();
    }
}
