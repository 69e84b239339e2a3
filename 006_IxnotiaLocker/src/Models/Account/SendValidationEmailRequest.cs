/*
 * XML request body asking the service to send a validation email to a destination for one
 * application id.
 */
using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Account
{
    [XmlRoot("emailValidation", Namespace = "")]
    public class SendValidationEmailRequest : CustomXmlSerializable 
    {
        [XmlElement("destination")]
        public string Destination { get; set; }
        [XmlElement("appId")]
        public string AppId { get; set; }
    }
}
