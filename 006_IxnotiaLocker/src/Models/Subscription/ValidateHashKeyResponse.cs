/*
 * XML response returning the validated hash key as one string.
 */
using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Subscription
{
    [XmlRoot("validatedHashKey", Namespace = "")]
    public class ValidateHashKeyResponse : CustomXmlSerializable
    {
        [XmlElement("hashKey")]
        public string HashKey { get; set; }
    }
}
