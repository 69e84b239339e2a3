using System;
using System.Linq;
using System.Windows.Controls;
using Microsoft.Phone.Shell;
using Drive.Common.Assets.i18n;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using Drive.Services.Interfaces;

namespace Drive.Presenters.Pages
{
    /// <summary>
    /// Renames the favourite that the favourites page chose (its title and id are in the
    /// application state): the name is saved to the favourite and the page goes back; an empty
    /// name can't be saved.
    /// </summary>
    public class RenameFavoritePagePresenter : ApplicationPagePresenter
    {
        IRenameFavoritePage renameFavoritePage;
        IFavoritesService favoritesService;
        ApplicationBarIconButton saveButton;
        int favoriteId;

        public override void Setup(IPage page)
        {
            renameFavoritePage = (IRenameFavoritePage)page;
            favoritesService = ApplicationContext.Services.FavoritesService;

            var state = PhoneApplicationService.Current.State;
            favoriteId = (int)state["RenameFavorite.FavoriteId"];
            renameFavoritePage.NameText = state["RenameFavorite.FavoriteTitle"] as string;

            saveButton = new ApplicationBarIconButton { Text = StringResources.wp7_drive_save_app_bar };
            var cancelButton = new ApplicationBarIconButton { Text = StringResources.wp7_drive_cancel_app_bar };
            saveButton.Click += OnSaveClick;
            cancelButton.Click += OnCancelClick;
            var applicationBar = new ApplicationBar();
            applicationBar.Buttons.Add(saveButton);
            applicationBar.Buttons.Add(cancelButton);

            renameFavoritePage.NameTextChanged += OnNameTextChanged;
            renameFavoritePage.Setup(applicationBar);
        }

        private void OnNameTextChanged(object sender, TextChangedEventArgs e)
        {
            saveButton.IsEnabled = !string.IsNullOrWhiteSpace(renameFavoritePage.NameText);
        }

        private void OnSaveClick(object sender, EventArgs e)
        {
            var favorite = favoritesService.Favorites.FirstOrDefault(f => f.FavoriteId == favoriteId);
            if (favorite != null && !string.IsNullOrWhiteSpace(renameFavoritePage.NameText))
            {
                favorite.CustomTitle = renameFavoritePage.NameText.Trim();
                favoritesService.Update(favorite);
            }
            renameFavoritePage.CloseSoftwareKeyboard();
            NavigationHelper.PopBack();
        }

        private void OnCancelClick(object sender, EventArgs e)
        {
            renameFavoritePage.CloseSoftwareKeyboard();
            NavigationHelper.PopBack();
        }
    }
}
