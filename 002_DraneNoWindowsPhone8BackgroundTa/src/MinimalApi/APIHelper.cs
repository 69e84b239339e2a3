using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Runtime.Serialization.Json;
using System.Windows;

namespace DraneNo.WindowsPhone8.BackgroundTask.MinimalApi
{
    public static class APIHelper
    {
        #region Create Query String of parameters
        /* EXAMPLE
         Dictionary<string, string> d = new Dictionary<string, string>
            {
                { "param1", "test" },
                { "param2", "test2" },
                { "param3", "test3" },
                { "param4", "test/test" }               
            };

            Debug.WriteLine(d.CreateQueryString());
         Result: ?param1=test&param2=test2&param3=test3&param4=test%2Ftest
         */

        public static string CreateQueryString(this Dictionary<string, string> parameters, bool post = false)
        {
            // With no non-empty value at all the result is empty, not "?", and no separator is
            // added.
            if (!parameters.Any(p => !string.IsNullOrEmpty(p.Value)))
                return string.Empty;

            // Every kept pair is prefixed with '&'; Substring(1) drops the first one, and the '?'
            // goes before the aggregate, so {"a":"x"} gives "?a=x" and with post=true "a=x". Keys
            // are not escaped, only values.
            return (post ? "" : "?") + parameters.Aggregate(new StringBuilder(),       // Start with a new StringBuilder for this "reduction"
              (seed, i) => string.IsNullOrEmpty(i.Value) ? seed :                // Ignore empty values
                             seed.Append('&').Append(i.Key).Append('=').Append(Uri.EscapeDataString(i.Value)),   // Keep appending the separator and following elements
                          (sb) => sb                                             // You can apply a transformation function at the end if you want;
            ).ToString().Substring(1);                                               // "Aggregate" retuns a StringBuilder, but in this case we need a string,
                                                                                   // so we call ToString() 


        }


        public static string CombineUrl(this string head, string tail)
        {
            // A null or empty tail returns head unchanged, without trimming its trailing slash.
            if (string.IsNullOrEmpty(tail))
                return head;

            var newhead = head.TrimEnd('/');

            return newhead + '/' + tail.TrimStart('/');
        }

        public static string CombineUrl(params string[] parts)
        {
            // Throws on an empty array; a single part is returned as is.
            string combined = parts[0];
            foreach (var tail in parts.Skip(1))
            {
                combined = CombineUrl(combined, tail);
            }
            return combined;
        }
        #endregion




    }
}
