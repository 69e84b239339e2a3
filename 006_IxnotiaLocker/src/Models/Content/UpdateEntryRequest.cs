using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Content
{
    /// <summary>
    /// The body of an update: the new name of the entry. Each subclass names its root element.
    /// </summary>
    public abstract class UpdateEntryRequest : CustomXmlSerializable
    {
        [XmlElement("name")]
        public string Name { get; set; }
    }
}
