/*
 * Extension methods over an IFavoritesService that query its Favorites collection. They look up a
 * favorite by id, test membership via Destination.Equals, and list favorites within a radius
 * ordered by distance. For places without a name, GetUndefinedFavoriteTitle numbers a title until
 * it clashes with no CustomTitle. GetLocationAtAsync first tries reverse geocoding and falls back
 * to such an undefined location.
 */
namespace Drive.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Drive.Services.Interfaces;
    using Drive.Entities;
    using Drive.FrameworkExtensions;
    using Drive.Common.Assets.i18n;
    using System.Device.Location;
    using System.Threading.Tasks;

    public static class FavoritesHelper
    {        
        public static Destination GetFavoriteById(this IFavoritesService favoritesService, int id)
        {
            // Returns null when no favorite has that id.
            var favorite = favoritesService.Favorites.FirstOrDefault(x => x.FavoriteId == id);            
            return favorite;
        }

        public static int GetFavoriteId(this IFavoritesService favoritesService, Destination destination)
        {
            // An id above zero counts as already assigned. Otherwise the favorite equal to the
            // destination is looked up, so in that case the destination must be in Favorites or
            // the null result has no FavoriteId to read.
            var id = destination.FavoriteId > 0
                         ? destination.FavoriteId
                         : favoritesService.Favorites.FirstOrDefault(x => x.Equals(destination)).FavoriteId;
            return id;
        }

        public static bool IsEmpty(this IFavoritesService favoritesService)
        {
            var isEmpty = !favoritesService.Favorites.Any();
            return isEmpty;
        }

        public static bool IsFavorite(this IFavoritesService favoritesService, Destination destination)
        {
            var isFavorite = favoritesService.Favorites.Any(x => x.Equals(destination));
            return isFavorite;
        }

        public static string GetUndefinedFavoriteTitle(this IFavoritesService favoritesService)
        {
            // This might be an ineffecient way of finding a unique undefined location item.
            // The soulution may involve in a fiile system storing the index for the last undefined location item.
            var titleFormat = StringResources.wp7_drive_undefined_location_item;
            // Numbering starts at 1 and goes up until no favorite has that title; for example,
            // with titles for 1 and 2 taken, the result uses 3. Gaps are reused, so if only 2
            // exists the result uses 1.
            var index = 1;
            string candidateTitle = string.Format(titleFormat, index);
            while (favoritesService.Favorites.Where(x => x.CustomTitle == candidateTitle).Any())
            {
                candidateTitle = string.Format(titleFormat, ++index);
            }

            return candidateTitle;
        }

        public static Destination GetUndefinedLocation(this IFavoritesService favoritesService, GeoCoordinate position)
        {
            // Type "Unknown" marks the place as one with no geocoded address.
            var destination = new Destination
            {
                Position = position,
                CustomTitle = favoritesService.GetUndefinedFavoriteTitle(),
                Type = "Unknown"
            };

            return destination;
        }

        /// <summary>
        /// The place at the position: named by its address when one is found there, else an undefined location.
        /// </summary>
        public static async Task<Destination> GetLocationAtAsync(this IFavoritesService favoritesService, GeoCoordinate position)
        {
            // OfflineOnline mode is passed to the geocoder; a null result or a result without a
            // destination leads to the undefined-location fallback.
            var result = await ApplicationContext.Services.CreateReverseGeoCoder().ReverseGeoCode(position, ReverseGeocodingMode.OfflineOnline);
            Destination destination = result != null && result.Destination != null ? result.Destination : favoritesService.GetUndefinedLocation(position);
            // The queried position overwrites whatever position the geocoder returned, so the
            // destination sits exactly where asked.
            destination.Position = position;
            return destination;
        }

        public static IEnumerable<Destination> GetFavoriteInRange(this IFavoritesService favoritesService, GeoCoordinate center, double radius)
        {
            // GetDistanceTo is in meters, so radius is in meters; the bound is inclusive and
            // results come nearest first. The query is deferred and re-runs against the current
            // Favorites each time it is enumerated.
            var filteredItems = from item in favoritesService.Favorites
                                where item.Position.GetDistanceTo(center) <= radius
                                orderby item.Position.GetDistanceTo(center)
                                select item;
            
            return filteredItems;
        }
    }
}
