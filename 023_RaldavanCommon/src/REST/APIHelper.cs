using System;
using System.Collections.Generic;
using System.Linq;

namespace Raldavan.Common.REST
{
    public static class APIHelper
    {
        /// <summary>
        /// The parameters with a value, as "?a=1&amp;b=x%2Fy" (values escaped), or without the "?" for
        /// a post body; empty when no parameter has a value.
        /// </summary>
        public static string CreateQueryString(this Dictionary<string, string> parameters, bool post = false)
        {
            var pairs = parameters.Where(p => !string.IsNullOrEmpty(p.Value)).Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value)).ToList();
            if (pairs.Count == 0)
                return string.Empty;
            return (post ? "" : "?") + string.Join("&", pairs);
        }

        /// <summary>
        /// Joins the two with one slash between them.
        /// </summary>
        public static string CombineUrl(this string head, string tail)
        {
            if (string.IsNullOrEmpty(tail))
                return head;
            return head.TrimEnd('/') + "/" + tail.TrimStart('/');
        }
    }
}
