/*
 * A user's billing instruments as read from XML: payment cards, ctn entries and one wireless
 * instrument.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Subscription
{
    [XmlRoot("billingInstruments", Namespace = "")]
    public class BillingInstrumentsList : CustomXmlSerializable
    {
        [XmlArrayItem("card")]
        public List<PaymentCard> CardList { get; set; }

        [XmlArrayItem("ctn")]
        public List<BillingCtn> CtnList { get; set; }

        [XmlElement("wireless")]
        public WirelessBillingInstrument Wireless { get; set; }
    }

    [XmlRoot("ctn", Namespace = "")]
    public class BillingCtn : CustomXmlSerializable
    {
        /// <summary>
        /// One ctn item, kept as raw fields named like their XML elements, including a flag for the
        /// current billing instrument.
        /// </summary>
        [XmlElement("ctnType")]
        public string ctnType { get; set; }

        [XmlElement("currentBillingInstrument")]
        public bool currentBillingInstrument { get; set; }

        [XmlElement("ctnNo")]
        public string ctnNo { get; set; }
    }
}
