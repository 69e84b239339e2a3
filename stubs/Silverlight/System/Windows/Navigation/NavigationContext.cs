// Stands in for the phone's System.Windows.Navigation.NavigationContext (Silverlight): the query of the URI a page was navigated to.
using System;
using System.Collections.Generic;

namespace System.Windows.Navigation
{
    public sealed class NavigationContext
    {
        internal NavigationContext(IDictionary<string, string> queryString)
        {
            QueryString = queryString;
        }

        public IDictionary<string, string> QueryString { get; private set; }

        /// <summary>Splits "a=1&amp;b=x%20y" into its Uri-decoded pairs; a + in a value is a space.</summary>
        internal static IDictionary<string, string> Parse(string query)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(query))
                return result;
            foreach (string pair in query.TrimStart('?').Split('&'))
            {
                if (pair.Length == 0)
                    continue;
                int eq = pair.IndexOf('=');
                string key = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
                string value = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
                result[key] = value;
            }
            return result;
        }
    }
}
