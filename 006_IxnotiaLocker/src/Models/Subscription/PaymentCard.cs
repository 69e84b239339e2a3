using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Subscription
{
    /// <summary>
    /// Container for card information
    /// </summary>
    [XmlRootAttribute("card", Namespace = "")]
    public class PaymentCard : CustomXmlSerializable
    {
        /// <summary>
        /// ProfileName
        /// </summary>
        [XmlElement("profileName")]
        public string ProfileName { get; set; }
    }
}
