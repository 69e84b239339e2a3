/*
 * One terms-and-conditions document as it appears under a tc element: its id, text content and
 * link.
 */
using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Registration
{
    [XmlRoot("tc", Namespace = "")]
    public class TermsConditions : CustomXmlSerializable
    {
        [XmlElement("tcId")]
        public string TcId { get; set; }

        [XmlElement("tcContent")]
        public string TcContent { get; set; }

        [XmlElement("tcUrl")]
        public string TcUrl { get; set; }
    }
}
