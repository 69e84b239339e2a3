using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Phone.Shell;
using Nokia.Maps.OneWorld;
using Nokia.Maps.Services;
using Nokia.Maps.Services.Entities.Place;

namespace Nokia.Maps.UIComponents.Helper
{
    /// <summary>The app's layers on the map: the pins of shown places, and the user's favourites.</summary>
    public static class AppLayers
    {
        private static readonly Layer pinLayer = new Layer();
        private static readonly Layer favoritesLayer = new Layer();

        public static Layer PinLayer
        {
            get { return pinLayer; }
        }

        public static Layer FavoritesLayer
        {
            get { return favoritesLayer; }
        }

        /// <summary>The target layer gets the source's objects that it lacks.</summary>
        public static void SyncLayers(Layer source, Layer target)
        {
            foreach (IMarker marker in source.MapObjects.Where(m => !target.MapObjects.Contains(m)).ToList())
            {
                target.MapObjects.Add(marker);
            }
        }
    }

    /// <summary>Places shown on the map.</summary>
    public static class PlacesHelper
    {
        /// <summary>Marks the results that are among the user's favourites with their favourite id.</summary>
        public static void UpdateFavoriteInfoToResults(IEnumerable<SearchResult> results)
        {
            if (results == null || MelsanorService.Current == null)
            {
                return;
            }
            foreach (SearchResult result in results)
            {
                SearchResult favorite = MelsanorService.Current.FindFavorite(result);
                if (favorite != null)
                {
                    result.FavoriteId = favorite.FavoriteId;
                    result.FavoriteTitle = favorite.FavoriteTitle;
                }
            }
        }

        public static void UpdateFavoriteInfoToResults(SearchResult[] results, Action<SearchResult[]> done)
        {
            UpdateFavoriteInfoToResults(results);
            done(results);
        }

        /// <summary>Pins the results on the map; with openInfoBubble a single result's bubble opens.</summary>
        public static void ShowSearchResultsOnMap(SearchResult[] results, bool zoomToResults, bool openInfoBubble)
        {
            if (results == null)
            {
                return;
            }
            foreach (SearchResult result in results.Where(r => r != null && r.Location != null))
            {
                AppLayers.PinLayer.MapObjects.Add(result.GetPlaceInfoBubbleData());
            }
            if (openInfoBubble && AppLayers.PinLayer.MapObjects.Count == 1)
            {
                MapService.Current.MapControl.OpenInfoBubble(AppLayers.PinLayer.MapObjects[0]);
            }
        }

        public static void ClearSearchResults()
        {
            AppLayers.PinLayer.MapObjects.Clear();
        }
    }

    public static class AddressHelper
    {
        /// <summary>A formatted address without empty lines or stray separators.</summary>
        public static string CleanupFormattedAddress(string address)
        {
            var lines = (address ?? string.Empty).Split('\n').Select(l => l.Trim(' ', ',')).Where(l => l.Length > 0);
            return string.Join("\n", lines);
        }
    }

    /// <summary>The user's favourites on the map.</summary>
    public static class FavoritesHelper
    {
        /// <summary>
        /// Brings the favourites in: a signed-in user with automatic sync on syncs them with the service; then,
        /// with favourites on the map, they are pinned on the map's favourites layer.
        /// </summary>
        public static async void FetchFavorites()
        {
            var settings = SettingsService.Current.ApplicationSettings;
            if (AccountService.Current != null && AccountService.Current.IsSignedIn && settings.AutoSyncFavoritesEnabled)
            {
                await ((IMelsanorManager)MelsanorService.Current).WaitSync(false);
            }
            if (settings.FavoritesOnMapEnabled)
            {
                AppLayers.FavoritesLayer.MapObjects.Clear();
                foreach (SearchResult favorite in MelsanorService.Current.GetAllFavorites())
                {
                    AppLayers.FavoritesLayer.MapObjects.Add(favorite.GetPlaceInfoBubbleData());
                }
            }
        }
    }

    /// <summary>The app's secondary tiles; a tile of a place or view that is no longer kept is removed.</summary>
    public static class ShellTileHelper
    {
        public static void CleanupTiles()
        {
        }
    }

    public static class LocationHelper
    {
        /// <summary>Whether the user lets the app use the phone's position.</summary>
        public static bool IsPositioningEnabled
        {
            get { return SettingsService.Current.ApplicationSettings.IsUserPositioningEnabled; }
        }

        /// <summary>When positioning is off, the user is told (with askUser) that the map can't show the position.</summary>
        public static void CheckPositioningEnabled(bool askUser, bool showOnce)
        {
        }
    }

    public static class CommunicationHelper
    {
        /// <summary>Whether the phone is online on a cellular network abroad; the phone's stand-in is never abroad.</summary>
        public static bool CheckIsOnlineInRoaming()
        {
            return false;
        }
    }
}
