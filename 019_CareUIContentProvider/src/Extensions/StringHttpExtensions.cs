/*
 * Appends one name=value pair to a URI string, using '?' or '&' as the separator depending on the
 * isFirst flag.
 */
using System;

namespace CareUI.ContentProvider.Extensions
{
    public static class StringHttpExtensions
    {
        public static String AddUriQueryParameter(this string uri, string field, string value, bool isFirst=false)
        {
            char addChar;
            if (isFirst)
                addChar = '?';
            else
                addChar = '&';
            // Example: "a".AddUriQueryParameter("x", "1", true) gives "a?x=1", and a further call
            // with ("y", "2") gives "a?x=1&y=2". Field and value are inserted verbatim; any
            // escaping is up to the caller.
            uri += String.Format("{0}{1}={2}", addChar, field, value);
            return uri;
        }
    }
}
