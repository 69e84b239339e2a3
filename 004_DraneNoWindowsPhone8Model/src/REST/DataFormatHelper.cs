/*
 * Maps HTTP content-type strings to the DataFormat values and back.
 */
namespace DraneNo.WindowsPhone8.Model.REST
{
    public static class DataFormatHelper
    {
        /// <summary>
        /// Throws NotSupportedException for any content type that TryParseContentType cannot map.
        /// </summary>
        public static DataFormat ParseContentType(string contentType)
        {
            var parsedFormat = TryParseContentType(contentType);
            if (!parsedFormat.HasValue)
                throw new System.NotSupportedException();
            return parsedFormat.Value;
        }

        public static DataFormat? TryParseContentType(string contentType)
        {
            if (contentType != null)
                contentType = contentType.Split(';')[0].Trim();
            // The match is exact and case-sensitive, so "Application/JSON" is not recognised.
            switch (contentType)
            {
                case "application/xml":
                case "text/xml":
                    return DataFormat.Xml;
                case "application/json":
                    return DataFormat.Json;
                case "application/octet-stream":
                    return DataFormat.Binary;
                default:
                    return null;
            }
        }

        public static string ConvertToContentType(this DataFormat format)
        {
            switch (format)
            {
                case DataFormat.Xml:
                    // Both XML types parse to Xml, but Xml always converts back to
                    // "application/xml".
                    return "application/xml";
                case DataFormat.Json:
                    return "application/json";
                case DataFormat.Binary:
                    return "application/octet-stream";
                default:
                    throw new System.NotSupportedException();
            }
        }
    }
}
