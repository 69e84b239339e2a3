/*
 * Gathers six standard MIME type strings as constants for form-encoded, XML, JSON, raw binary,
 * plain text and multipart bodies.
 */
namespace Raldavan.Common.Web
{
    public static class ContentTypes
    {
        public const string FormUrlEncoded = "application/x-www-form-urlencoded";
        public const string Xml = "text/xml";
        public const string Json = "application/json";
        public const string OctetStream = "application/octet-stream";
        public const string Text = "text/plain";
        public const string MultiPart = "multipart/form-data";
    }
}
