namespace Drive.Pages.Interfaces
{
    public enum FavoritesPageUIState
    {
        LoadingService,
        NoFavorites,
        Favorites,
        FavoritesShown,
        Sync,
        SyncEmpty
    }
}
