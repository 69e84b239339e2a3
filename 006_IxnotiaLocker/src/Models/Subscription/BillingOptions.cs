/*
 * One billing option for an offer: the instrument as raw text, with its price.
 * SubscriptionConverters parses the typed view from that text on every read.
 */
using System.Xml.Serialization;
using Ixnotia.Locker.Converters;

namespace Ixnotia.Locker.Models.Subscription
{
    [XmlRoot("billingOptions", Namespace = "")]
    public class BillingOptions : CustomXmlSerializable
    {
        [XmlElement("billingInstrument")]
        public string billingInstrument { get; set; }

        [XmlElement("price")]
        public double price { get; set; }

        public BillingInstrumentTypes BillingInstrumentType
        {
            get { return SubscriptionConverters.ParseBillingInstrumentTypes(billingInstrument); }
        }
    }
}
