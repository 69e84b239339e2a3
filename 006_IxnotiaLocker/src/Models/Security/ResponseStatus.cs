/*
 * Status block shared by the responses here. The code and the message are both kept as strings, so
 * status codes are compared as text.
 */
using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Security
{
    [XmlRoot("responseStatus", Namespace = "")]
    public class ResponseStatus : CustomXmlSerializable
    {
        [XmlElement("statusCode")]
        public string StatusCode { get; set; }

        [XmlElement("statusMessage")]
        public string StatusMessage { get; set; }
    }
}
