using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Content
{
    /// <summary>
    /// Characterizes company specific metadata that can be attached to the media
    /// </summary>
    [XmlRoot(ElementName = "metadata", Namespace="")]
    public class MetadataItem: CustomXmlSerializable
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor. Name and Value stay raw text, and
        /// typed reading is left to the parsers.
        /// </summary>
        public MetadataItem()
        {

        }

        public MetadataItem(string name, string value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>
        /// Metadata name
        /// </summary>
        [XmlElement("name")]
        public string Name { get; set; }

        /// <summary>
        /// Metadata value
        /// </summary>
        [XmlElement("value")]
        public string Value { get; set; }
    }
}
