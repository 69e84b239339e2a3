/*
 * XML ixnotiaCTN element holding a single ctn string.
 */
using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Subscription
{
    [XmlRoot("ixnotiaCTN", Namespace = "")]
    public class IxnotiaCtn : CustomXmlSerializable
    {
        [XmlElement("ctn")]
        public string ctn { get; set; }
    }
}
