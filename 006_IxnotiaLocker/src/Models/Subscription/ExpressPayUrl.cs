/*
 * XML expressPay element holding a single url string.
 */
using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Subscription
{
    [XmlRoot("expressPay", Namespace = "")]
    public class ExpressPayUrl : CustomXmlSerializable
    {
        [XmlElement("url")]
        public string url { get; set; }
    }
}
