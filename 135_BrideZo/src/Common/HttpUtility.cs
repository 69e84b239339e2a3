using System.Net;

namespace BrideZo
{
    /// <summary>
    /// Encodes and decodes the parts of the app's navigation and share URIs.
    /// </summary>
    public static class HttpUtility
    {
        public static string UrlEncode(string value)
        {
            return WebUtility.UrlEncode(value);
        }

        public static string UrlDecode(string value)
        {
            return WebUtility.UrlDecode(value);
        }
    }
}
