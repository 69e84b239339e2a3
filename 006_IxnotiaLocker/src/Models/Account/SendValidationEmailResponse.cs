/*
 * XML response to the validation-email request; it carries only the status block, which callers
 * read for the outcome.
 */
using System.Xml.Serialization;
using Ixnotia.Locker.Models.Security;

namespace Ixnotia.Locker.Models.Account
{
    [XmlRoot("sendValidationEmailResponse")]
    public class SendValidationEmailResponse:CustomXmlSerializable 
    {
        [XmlElement("responseStatus")]
        public ResponseStatus ResponseStatus { get; set; }
    }
}
