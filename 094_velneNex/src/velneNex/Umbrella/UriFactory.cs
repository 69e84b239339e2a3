/*
 * Builds request URIs and form bodies from name/value pairs, URL-encoding each name and value and
 * joining the pairs with '&'.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella
{
    public class UriFactory
    {
        public static Uri Create(Uri baseUri, IEnumerable<KeyValuePair<string, string>> parameters, Func<string, string> urlEncoder = null)
        {
            // With no parameters the base URI is returned unchanged, with no trailing '?'.
            if (parameters != null && parameters.Any())
            {
                return new Uri(baseUri + "?" + CreateUrlEncodedParameters(parameters, urlEncoder));
            }
            return baseUri;
        }

        public static string CreateUrlEncodedParameters(IEnumerable<KeyValuePair<string, string>> parameters, Func<string, string> urlEncoder = null)
        {
            urlEncoder = urlEncoder ?? UrlEncodeCompatible;
            // Pairs whose value is null are dropped; an empty value still gives "name=".
            var formattedString = parameters
                .Where(x => x.Value != null)
                .Select(x => "{0}={1}".InvariantCultureFormat(urlEncoder(x.Key), urlEncoder(x.Value))).JoinBy("&");
            return formattedString;
        }

        /// <summary>
        /// Example: "a b&amp;c" escapes to "a%20b%26c", then %20 becomes '+', giving "a+b%26c".
        /// </summary>
        private static string UrlEncodeCompatible(string value)
        {
            return Uri.EscapeDataString(value)
                     .Replace("%20", "+");
        }
    }
}
