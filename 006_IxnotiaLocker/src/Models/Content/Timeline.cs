/*
 * A timeline holding a count and its file entries, each entry written as an <items> element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Content
{
    [XmlRoot(ElementName = "timeline", Namespace="")]
    public class Timeline: CustomXmlSerializable
    {
        [XmlElement("count")]
        public int Count { get; set; }

        [XmlRoot("items", Namespace = "")]
        public class TimelineItem: File
        {
        }

        [XmlArrayItem("items")]
        public List<TimelineItem> Items { get; set; }

        public Timeline()
        {
            // Items starts as an empty list, so a new instance never has null Items.
            Items = new List<TimelineItem>();
        }
    }
}
