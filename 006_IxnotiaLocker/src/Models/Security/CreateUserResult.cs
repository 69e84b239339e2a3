/*
 * XML result of creating a user, holding only the aactToken string.
 */
using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Security
{
    [XmlRoot("createuserresult", Namespace = "")]
    public class CreateUserResult:CustomXmlSerializable
    {
        [XmlElement("aactToken")]
        public string AactToken { get; set; }
    }
}
