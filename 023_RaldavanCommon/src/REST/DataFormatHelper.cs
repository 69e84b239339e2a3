/*
 * Maps HTTP content-type strings to DataFormat values and back, covering XML, JSON and binary. The
 * Try method returns null for unknown or null types, and ParseContentType turns that null into
 * NotSupportedException. The mapping is not one-to-one: text/xml parses to Xml, but Xml converts
 * back to application/xml.
 */
using System;
using System.IO.Compression;

using Newtonsoft.Json;
using System.Xml.Serialization;

namespace Raldavan.Common.REST
{
    public static class DataFormatHelper
    {
        public static DataFormat ParseContentType(string contentType)
        {
            DataFormat? i = TryParseContentType(contentType);
            if (i == null) throw new NotSupportedException();
            return i.Value;
        }

        public static DataFormat? TryParseContentType(string contentType)
        {
            // Drops everything after the first semicolon, so "application/json; charset=utf-8"
            // becomes "application/json". The match below is exact and case-sensitive, so
            // "Application/JSON" yields null.
            if (contentType != null)
                contentType = contentType.Split(';')[0].Trim();
            switch (contentType)
            {
                case "application/xml":
                case "text/xml":
                    return DataFormat.Xml;
                case "application/json":
                    return DataFormat.Json;
                case "application/octet-stream":
                    return DataFormat.Binary;
                    
            }
            return null;
        }

        public static string ConvertToContentType(this DataFormat format)
        {
            switch (format)
            {
                case DataFormat.Xml:
                    return "application/xml";
                case DataFormat.Json:
                    return "application/json";
                case DataFormat.Binary:
                    return "application/octet-stream";

                default:
                    throw new NotSupportedException();
            }
        }

    }

    /// <summary>
    /// Holds one value of any type for a parameter or property, fixed once constructed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property)]
    public class DefaultParameterValueAttribute : Attribute
    {
        public readonly Object Value;

        public DefaultParameterValueAttribute(Object value)
        {
            Value = value;
        }
    }
}
