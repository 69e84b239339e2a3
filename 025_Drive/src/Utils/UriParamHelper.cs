/*
 * Extension helpers that read typed values out of a parameter dictionary and convert between
 * dictionaries and query strings. ParseQueryString lowercases every key and GetString lowercases
 * the requested name, so lookups are case-insensitive when the dictionary came from
 * ParseURIParameters. The typed getters all build on GetString and return null for missing or
 * unparsable values.
 */
using System.Collections.Generic;
using System.Device.Location;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Drive.Utils;

namespace Drive.Utils
{
    public static class UriParamHelper
    {
        public static string GetString(this IDictionary<string, string> uriParams, string paramName)
        {
            string value = null;
            // A missing key leaves value null rather than throwing.
            uriParams.TryGetValue(paramName.ToLower(), out value);
            return value;
        }

        public static double? GetDouble(this IDictionary<string, string> uriParams, string paramName)
        {
            string value = GetString(uriParams, paramName);
            double parsedValue = 0.0;

            // The cultures are tried in order and the first success wins: "1.5" parses under the
            // invariant culture, while "1,5" fails there and succeeds under a culture that uses a
            // comma, such as Finnish.
            if (value != null &&
                (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out parsedValue) ||
                double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out parsedValue) ||
                double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentUICulture, out parsedValue)))
            {
                return parsedValue;
            }
            else
            {
                return null;
            }
        }

        public static bool? GetBoolean(this IDictionary<string, string> uriParams, string paramName)
        {
            var value = GetString(uriParams, paramName);
            bool parsedValue;
            // bool.TryParse accepts only "true" or "false", in any case, so "1" or "yes" gives
            // null.
            if (value != null && bool.TryParse(value, out parsedValue))
            {
                return parsedValue;
            }
            else
            {
                return null;
            }
        }
        public static GeoCoordinate GetCoordinate(this IDictionary<string, string> uriParams,
                                                  string latitudeKey, string longitudeKey)
        {

            double? lat = GetDouble(uriParams, latitudeKey);
            double? lon = GetDouble(uriParams, longitudeKey);
            // Both values must parse and lie within the inclusive ranges, otherwise the result is
            // null; e.g. latitude 91 gives null.
            if (lat != null && lon != null && lat >= -90 && lat <= 90 && lon >= -180 && lon <= 180)
            {
                return new GeoCoordinate { Latitude = lat.Value, Longitude = lon.Value };
            }
            else
            {
                return null;
            }
        }

        public static GeoCoordinate GetCoordinate(
            IDictionary<string, string> uriParams, string latlonKey)
        {
            string value = GetString(uriParams, latlonKey);
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            // Expects exactly "lat,lon" with invariant decimals: "60.17,24.94" works, but
            // "60,17,24,94" splits into four parts and gives null.
            string[] parts = value.Split(',');
            if (parts.Length != 2)
            {
                return null;
            }

            double lat;
            if (!double.TryParse(parts[0], NumberStyles.Float,
                                 CultureInfo.InvariantCulture, out lat))
            {
                return null;
            }

            double lon;
            if (!double.TryParse(parts[1], NumberStyles.Float,
                                 CultureInfo.InvariantCulture, out lon))
            {
                return null;
            }
            if (lat >= -90 && lat <= 90 && lon >= -180 && lon <= 180)
            {
                return new GeoCoordinate(lat, lon);
            }
            else
            {
                return null;
            }
        }

        public static string ToQueryString(this IDictionary<string, string> queryParameters)
        {
            StringBuilder queryString = new StringBuilder();
            foreach (var item in queryParameters)
            {
                // Every pair gets a leading '&'; only values are URL-encoded, and keys are written
                // as they are.
                queryString.Append("&");
                queryString.Append(item.Key);
                queryString.Append("=");
                queryString.Append(HttpUtility.UrlEncode(item.Value));
            }
            // The first '&' becomes '?': {a=1, b=2} gives "?a=1&b=2", and an empty dictionary
            // gives an empty string.
            if (queryString.Length != 0)
                queryString.Replace('&', '?', 0, 1);

            return queryString.ToString();
        }

        public static IDictionary<string, string> ParseURIParameters(string decodedURI)
        {
            IDictionary<string, string> queryParameters = ParseQueryString(decodedURI);
            var parsedParameters = new Dictionary<string, string>();
            foreach (var item in queryParameters)
            {
                // Values are URL-decoded here, the counterpart of the encoding in ToQueryString.
                parsedParameters.Add(item.Key, HttpUtility.UrlDecode(item.Value));
            }
            return parsedParameters;
        }

        private static IDictionary<string, string> ParseQueryString(string queryString)
        {
            Dictionary<string, string> queryParameters = new Dictionary<string, string>();
            // Matches, from the first '?', a run of name=value pairs separated by '&'. The
            // repeated group keeps one capture per pair, so the n and v captures line up by index.
            string regex = "\\?(?<nv>(?<n>[^=]*)=(?<v>[^&]*)[&]?)*";
            Regex f = new Regex(regex, RegexOptions.ExplicitCapture);
            Match m = f.Match(queryString);

            // With no '?' in the string the match fails, no captures exist and the result is
            // empty; "/p?A=1&b=2" gives a=1 and b=2.
            for (int i = 0; i < m.Groups["nv"].Captures.Count; i++)
            {
                // A name repeated in the query makes Add throw.
                queryParameters.Add(
                    m.Groups["n"].Captures[i].Value.ToLower(),
                    m.Groups["v"].Captures[i].Value);
            }

            return queryParameters;
        }
    }
}
