using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixnotia.Locker.Api
{
    /// <summary>
    /// The name=value pairs of a URI's query. ToString escapes them and starts with '?', or with
    /// '&amp;' when the query continues one already in the path (isFirstQuery false); an empty
    /// query gives "".
    /// </summary>
    public class SimpleQueryString : Dictionary<string, string>
    {
        private readonly bool _isFirstQuery;

        public SimpleQueryString(bool isFirstQuery = true)
        {
            _isFirstQuery = isFirstQuery;
        }

        /// <summary>
        /// Reads the query of a query string, with or without its '?', or of a whole URL.
        /// </summary>
        public static SimpleQueryString Parse(string query)
        {
            var result = new SimpleQueryString();
            if (string.IsNullOrEmpty(query)) return result;
            var start = query.IndexOf('?');
            if (start >= 0) query = query.Substring(start + 1);
            foreach (var pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var split = pair.IndexOf('=');
                var name = Uri.UnescapeDataString(split < 0 ? pair : pair.Substring(0, split));
                result[name] = split < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(split + 1).Replace('+', ' '));
            }
            return result;
        }

        public override string ToString()
        {
            if (Count == 0) return string.Empty;
            return (_isFirstQuery ? "?" : "&") + string.Join("&", this.Select(p => UrlHelper.Encode(p.Key) + "=" + UrlHelper.Encode(p.Value)));
        }
    }
}
