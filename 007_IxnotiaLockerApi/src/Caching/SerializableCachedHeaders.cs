/*
 * Copies a web header collection into key/value pairs whose XML element names are fixed by the
 * attributes, so the headers can be written to and read back from the cache.
 */
using Ixnotia.Locker.Models;
using System.Collections.Generic;
using System.Net;
using System.Xml.Serialization;

namespace Ixnotia.Locker.Api.Caching
{
    [XmlRoot(ElementName = "serializableCachedHeaders", Namespace = "")]
    public class SerializableCachedHeaders : CustomXmlSerializable
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor; it leaves CachedHeaders null until
        /// the serializer or a caller sets it.
        /// </summary>
        public SerializableCachedHeaders()
        {
        }

        public SerializableCachedHeaders(WebHeaderCollection whc)
        {
            CachedHeaders = new List<CachedHeader>();
            foreach (string key in whc.AllKeys)
            {
                // Each key becomes one entry holding the indexer's single string for that key.
                CachedHeaders.Add(new CachedHeader() { Key = key, Value = whc[key] });
            }
        }

        [XmlArray("cachedHeaders")]
        [XmlArrayItem("cachedHeader")]
        public List<CachedHeader> CachedHeaders { get; set; }
    }

    [XmlRoot("cachedHeader", Namespace = "")]
    public class CachedHeader : CustomXmlSerializable
    {
        [XmlElement("key")]
        public string Key { get; set; }
        [XmlElement("value")]
        public string Value { get; set; }
    }
}
