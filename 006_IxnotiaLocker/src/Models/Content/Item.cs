using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Content
{
    /// <summary>
    /// A single stored item: its content type, size and the address it downloads from.
    /// </summary>
    public abstract class Item : Entry
    {
        [XmlElement("mimeType")]
        public string MimeType { get; set; }

        [XmlElement("contentSize")]
        public long ContentSize { get; set; }

        [XmlElement("url")]
        public string Url { get; set; }
    }
}
