/*
 * Presenter behind the clear-history page: it reports whether favorites, recent destinations,
 * search history and commutes are empty, and clears each of them. Services are taken from
 * ApplicationContext in the constructor. Clearing commutes is asynchronous and, for a signed-in
 * user, first checks the connection and the app's online setting, then shows a dialog that can
 * retry or go online for the deletion.
 */
using Drive.Pages.Interfaces;
using Drive.Presenters.Pages.Interfaces;
using Drive.Services;
using Drive.Services.Interfaces;
using Drive.Utils;
using Nokia.NMAA;
using System;
using System.Linq;
using System.Threading.Tasks;
using Drive.NoA;

namespace Drive.Presenters.Pages
{
    public class ClearHistoryPagePresenter : IClearHistoryPagePresenter
    {
        private readonly IClearHistoryPage clearHistoryPage;
        private readonly IFavoritesService favorite;
        private readonly IMyRouteStorageService commuteStorage;
        private readonly INetworkInfoService networkInfo;
        private readonly IAppSettingsService appSettings;
        private readonly INoAService noa;

        public bool IsFavoriteEmpty
        {
            get { return FavoritesHelper.IsEmpty(favorite); }
        }


        public bool IsRecentDestinationsEmpty
        {
            get
            {
                // Opens a new database object on every read.
                return new RecentDestinationsDB().IsEmpty();
            }
        }

        public bool IsSearchHistoryEmpty
        {
            get { return SearchHistoryDB.IsEmpty(); }
        }

        public bool IsCommutesDataEmpty
        {
            get
            {
                return !commuteStorage.GetAllCommutes().Any();
            }
        }

        public ClearHistoryPagePresenter(IClearHistoryPage page)
        {
            clearHistoryPage = page;
            // Subscribes to the page's orientation changes so that its scroll container follows
            // the device orientation.
            clearHistoryPage.OrientationChanged += OnOrientationChanged;

            favorite = ApplicationContext.Services.FavoritesService;
            commuteStorage = ApplicationContext.Services.MyRouteStorage;
            networkInfo = ApplicationContext.Services.NetworkInfo;
            appSettings = ApplicationContext.Services.AppSettings;
            noa = ApplicationContext.Services.NoAService;
        }

        public void ClearFavorites()
        {
            // Favorites are removed locally first; the empty list is synchronized only when the
            // app is online and the user is signed in.
            favorite.RemoveAll();

            if (ApplicationContext.Services.AppSettings.Online && ApplicationContext.Services.NoAService.IsSignedIn)
            {
                favorite.Syncronize();
            }
        }

        public void ClearRecentDestinations()
        {
            new RecentDestinationsDB().RemoveAll();
        }

        public void ClearSearchHistory()
        {
            SearchHistoryDB.Delete();
            AnalyticsIdHelper.ResetUserId();
        }

        private void OnOrientationChanged(object sender, Microsoft.Phone.Controls.OrientationChangedEventArgs e)
        {
            clearHistoryPage.PageScrollableContainer.Orientation = e.Orientation;
        }

        public async Task ClearCommutesAsync()
        {
            // The connection check comes before the online check, so a signed-in user without a
            // network gets the no-connection dialog even when offline mode is set. Both this
            // dialog and the error dialog receive this method so the user can retry. A user who is
            // not signed in skips both checks and deletes directly.
            if (noa.IsSignedIn && (!networkInfo.IsConnectionAvaliable()))
            {
                clearHistoryPage.ShowNoConnectionDialog(ClearCommutesAsync);
                return;
            }

            if (noa.IsSignedIn && !appSettings.Online)
            {
                clearHistoryPage.ShowGoOnlineDialog(async () =>
                {
                    // Online is switched on only for the deletion and set back to false
                    // afterwards, which keeps the user's offline choice in place.
                    appSettings.Online = true;
                    var res = await commuteStorage.DeleteUserDataAsync();
                    appSettings.Online = false;

                    if (res != MyRouteError.None)
                    {
                        clearHistoryPage.ShowCleanCommuteErrorDialog(ClearCommutesAsync);
                    }
                });

                return;
            }

            var result = await commuteStorage.DeleteUserDataAsync();
            if (result != MyRouteError.None)
            {
                clearHistoryPage.ShowCleanCommuteErrorDialog(ClearCommutesAsync);
            }
        }
    }
}
