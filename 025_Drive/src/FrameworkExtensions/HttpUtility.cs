using System.Net;

namespace Drive.FrameworkExtensions
{
    /// <summary>
    /// URL encoding of the app's launch and page addresses.
    /// </summary>
    public static class HttpUtility
    {
        public static string UrlEncode(string value)
        {
            return value == null ? null : WebUtility.UrlEncode(value);
        }

        public static string UrlDecode(string value)
        {
            return value == null ? null : WebUtility.UrlDecode(value);
        }
    }
}
