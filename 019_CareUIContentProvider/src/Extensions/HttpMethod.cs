/*
 * Supplies the upper-case HTTP method tokens as static read-only properties, so call sites can use
 * names in place of string literals. Each getter returns the same fixed string on every call, and
 * nothing is stored.
 */
namespace CareUI.ContentProvider.Extensions
{
    public static class HttpMethod
    {
        public static string Head { get { return "HEAD"; } }
        public static string Post { get { return "POST"; } }
        public static string Put { get { return "PUT"; } }
        public static string Get { get { return "GET"; } }
        public static string Delete { get { return "DELETE"; } }
        public static string Trace { get { return "TRACE"; } }
        public static string Options { get { return "OPTIONS"; } }
        public static string Connect { get { return "CONNECT"; } }
        public static string Patch { get { return "PATCH"; } }
    }
}
