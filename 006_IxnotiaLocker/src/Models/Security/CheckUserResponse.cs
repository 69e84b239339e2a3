/*
 * XML response to a user check, pairing the status block with the checkUser details.
 */
using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Security
{
    [XmlRoot("checkUserResponse", Namespace = "")]
    public class CheckUserResponse : CustomXmlSerializable
    {
        [XmlElement("responseStatus")]
        public ResponseStatus ResponseStatus { get; set; }


        [XmlElement("checkUser")]
        public CheckUser CheckUser { get; set; }
    }
}
