/*
 * XML payment information combining the storage offers, the subscription details and the billing
 * instruments.
 */
using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Subscription
{
    [XmlRoot("paymentInfo", Namespace = "")]
    public class PaymentInfoResponse : CustomXmlSerializable
    {
        /// <summary>
        /// The private constructor pre-creates the offers and subscription objects, so both start
        /// non-null. BillingInstruments starts null.
        /// </summary>
        private PaymentInfoResponse()
        {
            SubscriptionDetails = new SubscriptionDetails();
            StorageOffers = new StorageOfferList();
        }

        [XmlElement("offers")]
        public StorageOfferList StorageOffers {get;set;}

        [XmlElement("subscription")]
        public SubscriptionDetails SubscriptionDetails {get;set;}

        [XmlElement("billinginstrument")]
        public BillingInstrumentsList BillingInstruments { get; set; }
    }
}
