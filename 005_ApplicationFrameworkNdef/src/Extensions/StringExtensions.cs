using System;
using System.Collections.Generic;

namespace ApplicationFramework.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// The name=value pairs of the text's query (after its first '?', else the whole text),
        /// values unescaped; a later pair of the same name wins.
        /// </summary>
        public static IDictionary<string, string> ParseQueryString(this string text)
        {
            var result = new Dictionary<string, string>();
            var query = text.Substring(text.IndexOf('?') + 1);
            foreach (var pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var separator = pair.IndexOf('=');
                var name = separator < 0 ? pair : pair.Substring(0, separator);
                var value = separator < 0 ? string.Empty : pair.Substring(separator + 1);
                result[Uri.UnescapeDataString(name)] = Uri.UnescapeDataString(value);
            }
            return result;
        }
    }
}
