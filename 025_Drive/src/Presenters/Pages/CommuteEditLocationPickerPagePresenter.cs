using System;
using System.Linq;
using System.Windows.Input;
using System.Windows.Navigation;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using Microsoft.Phone.Controls;
using GestureEventArgs = System.Windows.Input.GestureEventArgs;

namespace Drive.Presenters.Pages
{
    /// <summary>
    /// Where the commute's start or end (the one the model's CommuteEditInfo is picking) comes from: the
    /// phone's place, a search, a favourite or a recent destination, each on its own page.
    /// </summary>
    public class CommuteEditLocationPickerPagePresenter : ApplicationPagePresenter
    {
        private ICommuteEditLocationPickerPage pickerPage;

        public override void Setup(IPage page)
        {
            pickerPage = (ICommuteEditLocationPickerPage)page;
            pickerPage.NavigatedTo += OnNavigatedTo;
            pickerPage.OrientationChanged += OnOrientationChanged;
            pickerPage.MyPositionItemTapped += OnMyPositionItemTapped;
            pickerPage.SearchItemTapped += OnSearchItemTapped;
            pickerPage.FavoritesItemTapped += OnFavoritesItemTapped;
            pickerPage.RecentsItemTapped += OnRecentsItemTapped;
        }

        private void OnNavigatedTo(object sender, NavigationEventArgs e)
        {
            if (ApplicationContext.Services.RecentsStorage.IsEmpty())
                pickerPage.DisableRecentsItem();
            var position = ApplicationContext.Services.Positioning.Position;
            if (position == null || position.IsUnknown)
                pickerPage.DisableMyPositionItem();
            else
                pickerPage.EnableMyPositionItem();
        }

        private void OnOrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            pickerPage.PageScrollableContainer.Orientation = e.Orientation;
        }

        /// <summary>
        /// The phone's place may be one of the favourites: with a favourite near it, that page offers
        /// them first; else the place is named at once.
        /// </summary>
        private void OnMyPositionItemTapped(object sender, GestureEventArgs e)
        {
            var position = ApplicationContext.Services.Positioning.Position;
            if (position == null || position.IsUnknown)
                return;
            bool nearFavorite = ApplicationContext.Services.FavoritesService.Favorites
                .Any(f => f.Position != null && f.Position.GetDistanceTo(position) <= CommuteEditMatchLocationToFavoritePagePresenter.MatchDistanceMetres);
            NavigationHelper.Navigate(nearFavorite ? "/Pages/CommuteEditMatchLocationToFavoritePage.xaml" : "/Pages/CommuteEditLocationPage.xaml");
        }

        private void OnSearchItemTapped(object sender, GestureEventArgs e)
        {
            NavigationHelper.Navigate("/Pages/SearchPage.xaml");
        }

        private void OnFavoritesItemTapped(object sender, GestureEventArgs e)
        {
            NavigationHelper.Navigate("/Pages/FavoritesPage.xaml");
        }

        private void OnRecentsItemTapped(object sender, GestureEventArgs e)
        {
            NavigationHelper.Navigate("/Pages/RecentsPage.xaml");
        }
    }
}
