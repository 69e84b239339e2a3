namespace Drive.Pages.Interfaces
{
    public enum FavoritesPageUIState
    {
        LoadingService,
        NoFavorites,
        Favorites,
        // The page's name for the same state: the favourites are shown.
        FavoritesShown = Favorites,
        Sync,
        SyncEmpty
    }
}
