/*
 * Generic XML response whose root element is named response and which holds only the status block.
 */
using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Security
{
    [XmlRoot("response", Namespace = "")]
    public class SessionResponse : CustomXmlSerializable 
    {
        [XmlElement("responseStatus")]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
