/*
 * Presenter for the favourites page, which binds the favourites service's list to the page and
 * keeps a current UI state. The state is NoFavorites or Favorites, chosen from whether any
 * favourites exist, or Sync while a synchronisation is awaited. Syncing starts from the sync
 * button after checks for a connection and the Online setting, or again once NoA sign-in succeeds.
 * It also starts when leaving the page backwards or towards the route planner, if the app is
 * online and signed in. Taps open a destination, or in commute edit mode set the edited commute
 * point. The context menu handles rename, delete and pin to start.
 */
using System;
using System.Linq;
using Microsoft.Phone.Shell;
using System.ComponentModel;
using Drive.Common.Assets.i18n;
using Drive.Controls.Toolkit;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Drive.Model;
using Drive.NoA;
using Drive.Pages.Interfaces;
using Drive.Presenters.CommonActions;
using Drive.Services.Interfaces;
using Drive.Utils;
using Nokia.Noa.Sdk.Interface;

namespace Drive.Presenters.Pages
{
    public class FavoritesPagePresenter : ApplicationPagePresenter
    {
        #region fields

        IFavoritesPage favoritesPage;
        IFavoritesService favoritesService;
        IAppSettingsService appSettings;
        INoAService noaService;
        IAnalyticsService analytics;
        FavoritesPageUIState currentUIState;
        CommuteEditInfo commuteEditInfo;

        #endregion

        #region ApplicationPagePresenter Overrides

        /// <summary>
        /// Expects the page to implement IFavoritesPage, since every later call goes through
        /// favoritesPage.
        /// </summary>
        public override void Setup(IPage page)
        {
            favoritesPage = page as IFavoritesPage;

            favoritesService = ApplicationContext.Services.FavoritesService;
            appSettings = ApplicationContext.Services.AppSettings;
            noaService = ApplicationContext.Services.NoAService;
            analytics = ApplicationContext.Services.Analytics;

            favoritesPage.NavigatedTo += OnNavigatedTo;
            favoritesPage.NavigatedFrom += OnNavigatedFrom;
            favoritesPage.BackKeyPress += OnBackKeyPress;
            favoritesPage.RemovedFromJournal += OnRemovedFromJournal;
            favoritesPage.SyncButtonClicked += OnSyncButtonClicked;
            favoritesPage.FavoriteIconTap += OnFavoriteIconTap;
            favoritesPage.FavoriteDescriptionTap += OnFavoriteDescriptionTap;
            favoritesPage.RenameClicked += OnRenameClicked;
            favoritesPage.DeleteClicked += OnDeleteClicked;
            favoritesPage.PinToStartClicked += OnPinToStartClicked;
            favoritesPage.MenuOpened += OnMenuOpened;

            // Paired with the unsubscribe in OnRemovedFromJournal, which runs once the page leaves
            // the journal.
            noaService.SignInSucceeded += OnSignInSucceeded;

            // The initial state comes from the count: 0 favourites gives NoFavorites, and 3 gives
            // Favorites.
            var uiState = favoritesService.Favorites.Count() == 0 ?
                FavoritesPageUIState.NoFavorites : FavoritesPageUIState.Favorites;

            favoritesPage.ItemsSource = favoritesService.Favorites;

            SetUIState(uiState);

            // Cached for OnFavoriteDescriptionTap, while OnFavoriteIconTap reads
            // ApplicationModel.Instance.CommuteEditInfo directly.
            commuteEditInfo = ApplicationModel.Instance.CommuteEditInfo;
        }

        /// <summary>
        /// Recounts favourites on each call so the page gets the current count with the new state.
        /// currentUIState records the state so that OnNavigatedTo can leave Sync alone.
        /// </summary>
        private void SetUIState(FavoritesPageUIState uiState)
        {
            int favoritesCount = favoritesService.Favorites.Count();

            favoritesPage.SetUIState(uiState, favoritesCount);

            currentUIState = uiState;
        }

        private void ShowSyncErrorDialog()
        {
            Dialog dialog = new Dialog()
            {
                Message = StringResources.wp7_drive_go_error_in_synching_favs_err
            };

            favoritesPage.ShowDialog(dialog, 5000);
        }

        private void ShowNoConnectionDialog()
        {
            Dialog dialog = new Dialog()
            {
                Message = StringResources.wp7_drive_search_no_connection_err,
                FirstButtonText = StringResources.wp7_drive_ok_btn_short
            };

            favoritesPage.ShowDialog(dialog);
        }

        private void ShowApplicationOfflineDialog()
        {
            Dialog dialog = new Dialog()
            {
                FirstButtonText = StringResources.wp7_drive_yes_btn_short,
                SecondButtonText = StringResources.wp7_drive_no_btn_short,
                Message = StringResources.wp7_drive_go_online_to_synch_favs_dlg,
                CloseCallback = (closeReason) =>
                {
                    if (closeReason == CloseReason.FirstButton)
                    {
                        SyncronizeFavorites();
                    }
                }
            };

            favoritesPage.ShowDialog(dialog);
        }

        /// <summary>
        /// Callers are not awaited here. When signed in, this shows Sync, awaits the service, then
        /// hands the result to OnFavoritesSyncronized. When not signed in, it only starts sign-in,
        /// and OnSignInSucceeded calls back here so the sync follows.
        /// </summary>
        private async void SyncronizeFavorites()
        {
            if (noaService.IsSignedIn)
            {
                // Set before the await so the page shows Sync for the whole run and OnNavigatedTo
                // does not overwrite it.
                SetUIState(FavoritesPageUIState.Sync);

                var syncRes = await favoritesService.Syncronize();

                OnFavoritesSyncronized(syncRes);
            }
            else
            {
                noaService.SignIn(false, false);
            }
        }

        #endregion

        #region Events and Delegate Handlers

        private void OnSignInSucceeded(IAccount account)
        {
            SyncronizeFavorites();
        }

        private void OnNavigatedTo(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            if (favoritesPage.ComingBackFromTombstoning)
            {
                favoritesPage.LoadStateFrom(favoritesPage.PageState);
            }

            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.Back)
            {
                FwUtils.AddDarkTheme();
            }

            favoritesPage.UpdateScrollButtons();

            // While a sync is in flight the Sync state stays. OnFavoritesSyncronized replaces it
            // when the result arrives.
            if (this.currentUIState != FavoritesPageUIState.Sync)
            {
                FavoritesPageUIState uiState = favoritesService.Favorites.Count() == 0 ?
                    FavoritesPageUIState.NoFavorites : FavoritesPageUIState.Favorites;

                SetUIState(uiState);
            }
        }

        private async void OnNavigatedFrom(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            favoritesPage.SaveStateTo(favoritesPage.PageState);

            // Going back, or moving to the route planner, syncs with no dialogs, and only when
            // both the Online setting and sign-in hold. The result still reaches
            // OnFavoritesSyncronized after the page has been left.
            if ((e.NavigationMode == System.Windows.Navigation.NavigationMode.Back ||
                e.Uri.OriginalString.Contains("RoutePlannerPage.xaml"))
                && appSettings.Online && noaService.IsSignedIn)
            {
                var syncRes = await favoritesService.Syncronize();

                OnFavoritesSyncronized(syncRes);
            }

            return;
        }

        private void OnBackKeyPress(object sender, CancelEventArgs e)
        {
            ApplicationModel.Instance.SelectedDestinationIndex = 0;
            ApplicationModel.Instance.CurrentDestinations = null;
        }

        private void OnRemovedFromJournal(object sender, System.Windows.Navigation.JournalEntryRemovedEventArgs e)
        {
            noaService.SignInSucceeded -= OnSignInSucceeded;
        }

        private void OnSyncButtonClicked(object sender, EventArgs e)
        {
            // Checks run in order: network first, then the Online setting, then the sync. For
            // example, a connected device with the app set offline gets the yes/no dialog.
            if (!ApplicationContext.Services.NetworkInfo.IsConnectionAvaliable())
            {
                ShowNoConnectionDialog();
            }
            else if (!appSettings.Online)
            {
                ShowApplicationOfflineDialog();
            }
            else
            {
                SyncronizeFavorites();
            }
        }

        private void OnFavoritesSyncronized(FavoriteSyncronizedResponse e)
        {
            // The state is recomputed after every result, so Sync is left even when the sync
            // failed.
            var uiState = FavoritesHelper.IsEmpty(favoritesService) ?
                FavoritesPageUIState.NoFavorites : FavoritesPageUIState.Favorites;

            SetUIState(uiState);

            // An error dialog appears only for a failure that was not cancelled. Succeeded false
            // with Cancelled true shows nothing.
            if (!e.Succeeded && !e.Cancelled)
            {
                ShowSyncErrorDialog();
            }
        }

        private void OnFavoriteIconTap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            var destination = GetDestination(sender);

            // The icon tap opens the destination with false even in commute edit mode. The
            // description tap passes true and does not open in that mode.
            OpenDestinationAction.OpenDestination(destination, false, favoritesService.Favorites);

            if (!ApplicationModel.Instance.CommuteEditInfo.IsCommuteEditMode)
                analytics.LogEvent("destination_select_favorites");
        }

        private void OnFavoriteDescriptionTap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            var destination = GetDestination(sender);

            if (!ApplicationModel.Instance.CommuteEditInfo.IsCommuteEditMode)
            {
                OpenDestinationAction.OpenDestination(destination, true, favoritesService.Favorites);
                analytics.LogEvent("destination_select_favorites");
            }
            else
            {
                // In commute edit mode the tapped favourite becomes the start or end point, and
                // the user pops back to the commute editor instead of opening it.
                // A favourite chosen as start point replaces the current-position start.
                commuteEditInfo.SetEditedPoint(destination, false);

                NavigationHelper.PopToPage("/Pages/CommuteEditPage.xaml");
            }
        }

        private void OnRenameClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            var destination = GetDestination(sender);

            if (destination != null)
            {
                // The title and id go through the application-wide state dictionary under these
                // keys, which are the only data handed to the rename page.
                PhoneApplicationService.Current.State["RenameFavorite.FavoriteTitle"] = destination.CustomTitle;
                PhoneApplicationService.Current.State["RenameFavorite.FavoriteId"] = destination.FavoriteId;

                NavigationHelper.Navigate("/Pages/RenameFavoritePage.xaml");
            }
        }

        private void OnDeleteClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            var destination = GetDestination(sender);

            if (destination != null)
            {
                Dialog dialog = new Dialog()
                {
                    FirstButtonText = StringResources.wp7_drive_yes_btn_short,
                    SecondButtonText = StringResources.wp7_drive_no_btn_short,
                    Message = StringResources.wp7_drive_delete_this_favourite_dlg,
                    CloseCallback = (closeReason) =>
                    {
                        // Removal happens only on yes. Only the change to empty alters the UI
                        // state here: deleting one of 3 favourites leaves Favorites, and deleting
                        // the last sets NoFavorites.
                        if (closeReason == CloseReason.FirstButton)
                        {
                            favoritesService.Remove(destination);
                            
                            favoritesPage.UpdateScrollButtons();

                            if (favoritesService.Favorites.Count() == 0)
                            {
                                SetUIState(FavoritesPageUIState.NoFavorites);
                            }
                        }
                    }
                };

                favoritesPage.ShowDialog(dialog);
            }
        }

        private void OnPinToStartClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Assumes the sender is a toolkit MenuItem whose Parent is a ContextMenu.
            var menuItem = sender as Drive.Controls.Toolkit.MenuItem;
            var contextMenu = menuItem.Parent as ContextMenu;

            // Finalize resizing storyboard manually as 'OnClose' method will not be called as we are about to navigate away.
            contextMenu.FinalizeBackgroundResizeStoryboard();

            // GetDestination reads the menu item's DataContext, so the pinned destination is the
            // item the menu was opened on.
            var destination = GetDestination(sender);

            DestinationPinner.PinDestination(destination);

            ApplicationContext.Services.Analytics.LogEvent("PinToStart", "Description", "Favorite_pinned");
        }

        /// <summary>
        /// Handles the Opened event of the favourite context menu.
        /// Disables the pin to start menu item if the destination is already pinned to start.
        /// </summary>
        private void OnMenuOpened(object sender, System.Windows.RoutedEventArgs e)
        {
            var contextMenu = sender as ContextMenu;
            // The pin item is taken by position, so it must stay third (index 2) in the menu's
            // items. A null result or a non-Destination DataContext leaves IsEnabled unchanged.
            var menuItem = contextMenu.Items[2] as Drive.Controls.Toolkit.MenuItem;

            if (menuItem != null)
            {
                var destination = menuItem.DataContext as Destination;

                if (destination != null)
                {
                    menuItem.IsEnabled = !DestinationPinner.IsDestinationPinned(destination);
                }
            }
        }

        /// <summary>
        /// Works for any FrameworkElement sender and returns null when its DataContext is not a
        /// Destination.
        /// </summary>
        private static Destination GetDestination(object sender)
        {
            var feFavoriteButton = sender as System.Windows.FrameworkElement;
            return feFavoriteButton.DataContext as Destination;
        }

        #endregion
    }
}
