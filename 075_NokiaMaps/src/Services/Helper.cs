using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Globalization;
using System.Linq;
using Microsoft.Phone.Maps.Controls;
using System.Threading.Tasks;
using Nokia.Maps.Services.Entities;
using Nokia.Maps.Services.Entities.Place;

namespace Nokia.Maps.Services
{
    /// <summary>
    /// Helpers of the maps app: query strings of the app's internal URIs, dictionary updates, the UI language,
    /// location rectangles and reverse geocoded places.
    /// </summary>
    public static class Helper
    {
        public static CultureInfo GetCurrentLanguage
        {
            get { return CultureInfo.CurrentUICulture; }
        }

        /// <summary>Sets the value of the key, adding the key when it is missing.</summary>
        public static void AddOrUpdate<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            dictionary[key] = value;
        }

        /// <summary>The query of the URI as a dictionary, its keys and values unescaped; later keys win.</summary>
        public static Dictionary<string, string> ParseQueryString(this Uri uri)
        {
            var result = new Dictionary<string, string>();
            string text = uri.OriginalString;
            int start = text.IndexOf('?');
            if (start < 0)
            {
                return result;
            }
            int end = text.IndexOf('#', start);
            string query = end < 0 ? text.Substring(start + 1) : text.Substring(start + 1, end - start - 1);
            foreach (string pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = Uri.UnescapeDataString((eq < 0 ? pair : pair.Substring(0, eq)).Replace('+', ' '));
                result[key] = eq < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            }
            return result;
        }

        /// <summary>The URI with the parameters as its query (escaped), in place of any query it had.</summary>
        public static Uri FormatQueryString(this Uri uri, IDictionary<string, string> parameters)
        {
            string text = uri.OriginalString;
            int start = text.IndexOf('?');
            if (start >= 0)
            {
                text = text.Substring(0, start);
            }
            if (parameters != null && parameters.Count > 0)
            {
                text += "?" + string.Join("&", parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? string.Empty)));
            }
            return new Uri(text, uri.IsAbsoluteUri ? UriKind.Absolute : UriKind.Relative);
        }

        /// <summary>A coordinate written as "latitude,longitude"; unknown when the text is not one.</summary>
        public static GeoCoordinate ParseFrom(this GeoCoordinate coordinate, string text)
        {
            string[] parts = (text ?? string.Empty).Split(',');
            double latitude, longitude;
            if (parts.Length >= 2
                && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out latitude)
                && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out longitude)
                && Math.Abs(latitude) <= 90 && Math.Abs(longitude) <= 180)
            {
                return new GeoCoordinate(latitude, longitude);
            }
            return GeoCoordinate.Unknown;
        }

        public static bool IsLocationRectangleValid(LocationRectangle rectangle)
        {
            return rectangle != null && rectangle.North > rectangle.South;
        }

        /// <summary>The place that a reverse geocoding found; null when it found none.</summary>
        public static SearchResult LocationToPlace(RevGeoEntity entity)
        {
            if (entity == null || entity.Location == null)
            {
                return null;
            }
            return new Place { Location = entity.Location, Address = entity.Address, Title = entity.Title };
        }

        /// <summary>The template with its placeholders filled.</summary>
        public static string Template(string template, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, template, args);
        }

        /// <summary>Whether the phone has little memory (the app then lowers its caches).</summary>
        public static bool IsLowMemoryDevice()
        {
            return Microsoft.Phone.Info.DeviceStatus.DeviceTotalMemory < 256L * 1024 * 1024;
        }

        /// <summary>A resource of the dictionary, or the default when it is missing or of another type.</summary>
        public static T GetResource<T>(this System.Windows.ResourceDictionary resources, string key, T defaultValue)
        {
            return resources.Contains(key) && resources[key] is T ? (T)resources[key] : defaultValue;
        }

        public static bool IsFinished(this Task task)
        {
            return task.IsCompleted;
        }

        /// <summary>The sync service's timestamp (milliseconds since 1970, UTC) of the time.</summary>
        public static long DateTimeToMelsanorTimestamp(this DateTime time)
        {
            return (long)(time.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }
    }
}
