/*
 * MIME type strings for HTTP Content-Type headers, kept as constants so every call site sets and
 * compares identical values.
 */
namespace DraneNo.WindowsPhone8.Model.REST
{
    /// <summary>
    /// Content Type According to http://www.w3.org/Protocols/rfc2616/rfc2616-sec7.html#sec7.2.1
    /// </summary>
    public static class ContentTypes
	{
		public const string FormUrlEncoded = "application/x-www-form-urlencoded";
		public const string Xml = "text/xml";
		public const string Json = "application/json";
		public const string OctetStream = "application/octet-stream";
		public const string Text = "text/plain";
		/// <summary>
		/// Bare type only; a multipart body also needs a boundary parameter appended when it is
		/// sent.
		/// </summary>
		public const string MultiPart = "multipart/form-data";
    }
}
