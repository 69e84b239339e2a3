using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Content
{
    /// <summary>
    /// The numeric fields are nullable, so an element missing from the reply reads as null rather
    /// than 0.
    /// </summary>
    [XmlRoot(ElementName = "preview", Namespace="")]
    public class Preview: CustomXmlSerializable
    {

        /// <summary>
        /// Gets or sets preview format
        /// </summary>
        [XmlElement("format")]
        public string Format { get; set; }

        /// <summary>
        /// Gets or sets url
        /// </summary>
        [XmlElement("url")]
        public string Url { get; set; }

        /// <summary>
        /// Gets or sets bitrate of preview
        /// </summary>
        [XmlElement("bitrate")]
        public int? Bitrate { get; set; }

        /// <summary>
        /// Gets or sets channels of preview
        /// </summary>
        [XmlElement("channels")]
        public int? Channels { get; set; }

        /// <summary>
        /// Gets or sets width of preview
        /// </summary>
        [XmlElement("width")]
        public int? Width { get; set; }

        /// <summary>
        /// Gets or sets height of preview
        /// </summary>
        [XmlElement("height")]
        public int? Height { get; set; }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>Cloned instance of <see cref="Preview"/>.</returns>
        public Preview Clone()
        {
            // Every member is a string or a nullable int, so this memberwise copy shares no
            // mutable state with the original.
            Preview clone = new Preview
            {
                Format = Format,
                Bitrate = Bitrate,
                Channels = Channels,
                Url = Url,
                Width = Width,
                Height = Height
            };

            return clone;
        }
    }
}
