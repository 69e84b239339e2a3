/*
 * Describes a places icon parsed from an icon URL and rebuilds its download URL, fallback image
 * and SDK icon object. These come from the parsed parts plus the favorite, prime-place and usage
 * settings. The constructor splits the URL into a base and delegates extracting the category id
 * and icon group to PlacesIconHelper. InternetUri assembles a file name from those parts, and
 * BuildIconInfo hands the same values to the places API. A subclass can reshape the badge and URLs
 * by overriding GetRawBadge and the virtual properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Nokia.Maps.Extensions;

namespace Nokia.Maps.Services
{
    internal class PlacesIconInfo : IPlacesIconInfo
    {
        public PlacesIconInfo(string url)
        {
            // A relative or malformed url throws here.
            var uri = new Uri(url, UriKind.Absolute);
            var baseUrlBuilder = new StringBuilder();
            baseUrlBuilder.AppendFormat("{0}://{1}", uri.Scheme, uri.Host);
            for (var i = 0; i < uri.Segments.Length - 1; i++)
            {
                baseUrlBuilder.Append(uri.Segments[i]);
            }
            BaseUrl = baseUrlBuilder.ToString();
            CategoryId = PlacesIconHelper.ExtractIdFromUrl(url);
            IconGroup = PlacesIconHelper.ExtractIconIconGroupFromUrl(url);
        }

        public string BaseUrl { get; protected set; }

        public bool IsFavorite { get; set; }

        public bool IsPrimePlace { get; set; }
        
        public string CategoryId { get; private set; }

        public IconUsage Usage { get; set; }

        public string IconGroup { get; set; }

        public virtual Uri FallbackUri
        {
            get
            {
                string usage = GetRawUsage();
                var uri = PlacesIconHelper.GetFallbackIconUri(usage, IsFavorite);
                return uri;
            }
        }

        public virtual Uri InternetUri
        {
            get
            {
                StringBuilder url = new StringBuilder();
                url.Append(BaseUrl);
                url.Append(CategoryId);

                var badge = GetFormattedBadge();
                url.Append(badge);

                url.Append(".icon");
                //Suppliers icons are flat without theme or usage
                if (IconGroup != "suppliers")
                {
                    url.AppendFormat(".{0}.", "wp8_maps");

                    var usage = GetRawUsage();
                    url.Append(usage);

                    url.AppendFormat(".{0}", "png");
                }
                var result = url.ToString();
                return new Uri(result, UriKind.Absolute);
            }
        }

        public virtual ManagedIconInfo BuildIconInfo()
        {
            // Unlike InternetUri, the SDK object always gets theme and PNG format, even for
            // supplier icons.
            var icon = PlaceService.Current.PlacesApi.Icons.CreateCustomIconInfo(CategoryId, InternetUri.OriginalString);
            
            icon.Badge = GetRawBadge();
            icon.Theme = "wp8_maps";
            icon.Format = "png";

            icon.Usage = GetRawUsage();

            icon.IconGroup = IconGroup;

            return icon;
        }

        protected string GetRawUsage()
        {
            // Anything other than Map or List maps to "map"; list icons follow the dark or light
            // theme current at the time of the call.
            switch (Usage)
            {
                case IconUsage.Map:
                    return "map";

                case IconUsage.List:
                    return PlacesIconHelper.IsDarkTheme ? "list_dark" : "list_light";

                default:
                    return "map";
            }
        }

        protected virtual string GetRawBadge()
        {
            string badge;
            // Favorite outranks prime place; an empty string means no badge.
            if (IsFavorite)
            {
                badge = "01";
            }
            else if (IsPrimePlace)
            {
                badge = "02";
            }
            else
            {
                badge = string.Empty;
            }

            return badge;
        }

        protected string GetFormattedBadge()
        {
            var badge = GetRawBadge();
            // Only a non-empty badge gets the underscore, so a plain icon's name goes straight
            // from category id to ".icon".
            if (!string.IsNullOrEmpty(badge))
            {
                badge = string.Format("_{0}", badge);
            }
            return badge;
        }
    }
}
