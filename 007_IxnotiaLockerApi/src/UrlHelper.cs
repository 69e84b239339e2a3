using System;

namespace Ixnotia.Locker.Api
{
    public static class UrlHelper
    {
        /// <summary>
        /// Escapes a value for a query string or form body; null gives "".
        /// </summary>
        public static string Encode(string value)
        {
            return value == null ? string.Empty : Uri.EscapeDataString(value);
        }
    }
}
