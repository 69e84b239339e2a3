/*
 * Describes the icon for advertisement map markers. It fixes the theme, map usage and PNG format,
 * and replaces the base badge codes with ad-only ones. InternetUri and BuildIconInfo both take the
 * badge from the overridden GetRawBadge, so the URL and the SDK icon object carry the same badge.
 * The fallback is a bundled image chosen only by the favorite flag.
 */
using System;
using System.Linq;
using System.Text;
using Nokia.Maps.Extensions;

namespace Nokia.Maps.Services
{
    internal class AdMarkerIconInfo : PlacesIconInfo
    {
        // Special icon badges available only for Advertisements.
        private const string RegularBadgeId  = "06";
        private const string FavoriteBadgeId = "07";
        private const string PrimePlaceBadgeId = "08";

        public AdMarkerIconInfo(string url)
            : base(url)
        {
        }

        public override Uri InternetUri
        {
            get
            {
                StringBuilder url = new StringBuilder();
                url.Append(BaseUrl);
                url.Append(CategoryId);

                var badge = GetFormattedBadge();
                url.Append(badge);

                url.Append(".icon");
                url.AppendFormat(".{0}.", "wp8_maps");

                // Usage is hard-coded to map, so the inherited Usage property and the list
                // variants have no effect on ad icons.
                url.Append("map");
                url.AppendFormat(".{0}", "png");

                var result = url.ToString();
                return new Uri(result, UriKind.Absolute);
            }
        }

        public override Uri FallbackUri
        {
            get
            {
                Uri uri = IsFavorite ? new Uri("/Nokia.Maps;component/Services/Assets/Places/fallback/fallback.icon.wp8_maps.map_ad_favorite.png", UriKind.Relative) :
                                       new Uri("/Nokia.Maps;component/Services/Assets/Places/fallback/fallback.icon.wp8_maps.map_ad.png", UriKind.Relative);

                return uri;
            }
        }

        public override ManagedIconInfo BuildIconInfo()
        {
            var icon = PlaceService.Current.PlacesApi.Icons.CreateCustomIconInfo(CategoryId, InternetUri.OriginalString);

            icon.Badge = GetRawBadge();

            icon.Theme = "wp8_maps";
            icon.Format = "png";
            // Matches the fixed "map" used in InternetUri, whatever Usage holds.
            icon.Usage = "map";
            icon.IconGroup = IconGroup;

            return icon;
        }

        /// <summary>
        /// Favorite outranks prime place; with neither flag set the regular ad badge is used
        /// instead of the base class's empty badge.
        /// </summary>
        protected override string GetRawBadge()
        {
            string badge;

            if (IsFavorite)
            {
                badge = FavoriteBadgeId;
            }
            else if (IsPrimePlace)
            {
                badge = PrimePlaceBadgeId;
            }
            else
            {
                badge = RegularBadgeId;
            }

            return badge;
        }
    }
}
