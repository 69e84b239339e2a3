/*
 * XML response returning one terms-and-conditions document, with its id, content and URL, together
 * with the status block.
 */
using System.Xml.Serialization;
using Ixnotia.Locker.Models.Security;

namespace Ixnotia.Locker.Models.Registration
{
    [XmlRoot("getTcResponse", Namespace = "")]
    public class GetTermsConditionsResponse : CustomXmlSerializable
    {
        [XmlElement("responseStatus")]
        public ResponseStatus ResponseStatus { get; set; }

        [XmlElement("tc")]
        public TermsConditions TermsConditions { get; set; }
    }
}
