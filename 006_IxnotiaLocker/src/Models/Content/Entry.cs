using System;
using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Content
{
    /// <summary>
    /// What every library entry has, a single item or a container of them.
    /// </summary>
    public abstract class Entry : CustomXmlSerializable
    {
        [XmlElement("id")]
        public long Id { get; set; }

        [XmlElement("name")]
        public string Name { get; set; }

        [XmlElement("creationDate")]
        public DateTime? CreationDate { get; set; }

        [XmlElement("lastModifiedDate")]
        public DateTime? LastModifiedDate { get; set; }
    }
}
