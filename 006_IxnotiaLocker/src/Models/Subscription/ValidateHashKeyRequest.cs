/*
 * XML request validating a hash key, carrying a user id and a password as plain strings.
 */
using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Subscription
{
    [XmlRoot("validateHashKey", Namespace = "")]
    public class ValidateHashKeyRequest : CustomXmlSerializable
    {
        [XmlElement("userId")]
        public string UserId { get; set; }
        
        [XmlElement("password")]
        public string Password { get; set; }
    }
}
