using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Drive.Model;
using Drive.Pages.Interfaces;
using Drive.Services.Interfaces;
using Drive.Utils;

namespace Drive.Presenters.Pages
{
    /// <summary>
    /// The phone's place, picked as the commute's start or end, and the favourites near it: a tapped
    /// favourite is taken instead of the place; "no thanks" goes on to name the place itself.
    /// </summary>
    public class CommuteEditMatchLocationToFavoritePagePresenter : ApplicationPagePresenter
    {
        /// <summary>
        /// How near the phone's place a favourite is offered as that place.
        /// </summary>
        public const double MatchDistanceMetres = 100;

        private ICommuteEditMatchLocationToFavoritePage matchPage;
        private CommuteEditInfo commuteEditInfo;

        public override void Setup(IPage page)
        {
            matchPage = (ICommuteEditMatchLocationToFavoritePage)page;
            matchPage.NavigatedTo += OnNavigatedTo;
            matchPage.FavoriteIconTap += OnFavoriteTapped;
            matchPage.FavoriteDescriptionTap += OnFavoriteTapped;
            matchPage.NoThanksButtonClick += OnNoThanksButtonClicked;
        }

        private async void OnNavigatedTo(object sender, NavigationEventArgs e)
        {
            commuteEditInfo = ApplicationModel.Instance.CommuteEditInfo;
            bool isStartPoint = commuteEditInfo.CurrentEditState == CommuteEditInfo.EditState.StartPoint;
            matchPage.UpdateItems(null, isStartPoint);

            var position = ApplicationContext.Services.Positioning.Position;
            if (position == null || position.IsUnknown)
                return;
            matchPage.ItemsSource = ApplicationContext.Services.FavoritesService.Favorites
                .Where(f => f.Position != null && f.Position.GetDistanceTo(position) <= MatchDistanceMetres).ToList();
            var location = await ApplicationContext.Services.FavoritesService.GetLocationAtAsync(position);
            matchPage.UpdateItems(location, isStartPoint, true);
        }

        private void OnFavoriteTapped(object sender, GestureEventArgs e)
        {
            var favorite = ((FrameworkElement)sender).DataContext as Destination;
            if (favorite == null)
                return;
            commuteEditInfo.SetEditedPoint(favorite, false);
            NavigationHelper.PopToPage("/Pages/CommuteEditPage.xaml");
        }

        private void OnNoThanksButtonClicked(object sender, EventArgs e)
        {
            NavigationHelper.Navigate("/Pages/CommuteEditLocationPage.xaml");
        }
    }
}
