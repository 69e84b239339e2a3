using Drive.Controls.Toolkit;
using Drive.Entities;
using Drive.FrameworkExtensions;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Drive.Pages.Interfaces
{
    /// <summary>
    /// The page CommuteEditMatchLocationToFavoritePage as its callers see it.
    /// </summary>
    public interface ICommuteEditMatchLocationToFavoritePage : Drive.FrameworkExtensions.IPage
    {
        event EventHandler NoThanksButtonClick;
        event EventHandler<GestureEventArgs> FavoriteIconTap;
        event EventHandler<GestureEventArgs> FavoriteDescriptionTap;
        IEnumerable<Destination> ItemsSource { set; }
        void UpdateItems(Destination location, bool isStartPoint, bool isCurrentPosition = false);
    }
}
