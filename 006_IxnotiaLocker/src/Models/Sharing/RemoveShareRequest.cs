/*
 * XML request removing a share, identified by its share code and resource id.
 */
using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Sharing
{
    [XmlRoot("removeShare")]
    public class RemoveShareRequest : CustomXmlSerializable
    {
        [XmlElement("shareCode")]
        public string ShareCode { get; set; }

        [XmlElement("resourceId")]
        public string ResourceId { get; set; }
    }
}
