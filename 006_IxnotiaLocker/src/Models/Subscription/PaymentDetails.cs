using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Subscription
{
    /// <summary>
    /// Container for number and card information
    /// </summary>
    [XmlRootAttribute("paymentDetails", Namespace = "")]
    public class PaymentDetails : CustomXmlSerializable
    {
        /// <summary>
        /// IxnotiaCtn
        /// </summary>
        [XmlElement("ixnotiaCtn")]
        public IxnotiaCtn IxnotiaCtn { get; set; }

        /// <summary>
        /// Card
        /// </summary>
        [XmlElement("card")]
        public PaymentCard Card { get; set; }

        /// <summary>
        /// WirelessNumber
        /// </summary>
        [XmlElement("wirelessNumber")]
        public WirelessNumber wirelessNumber { get; set; }
    }
}
