/*
 * Current subscription state as read from XML: service, creation time, reason, offer and payment
 * details, storage, and billing history flags. Status, billing instrument and plan-change text are
 * kept raw and exposed as enums that SubscriptionConverters parses.
 */
using System;
using System.Xml.Serialization;
using Ixnotia.Locker.Converters;

namespace Ixnotia.Locker.Models.Subscription
{
    [XmlRoot("getsubscription", Namespace = "")]
    public class SubscriptionDetails : CustomXmlSerializable
    {
        /// <summary>
        /// Each value is fixed explicitly, so reordering the names leaves their numbers unchanged.
        /// </summary>
        public enum ChangePlanTypes
        {
            UpgradeOnly = 0,
            Upgradable = 1,
            DowngradeOnly = 2,
            UpgradeAndDowngrade = 3,
            NoChange = 4,
            Unknown = 5
        }

        /// <summary>
        /// OfferDetails and PaymentDetails start as empty objects, so code that reads them before
        /// any value arrives finds objects rather than null.
        /// </summary>
        public SubscriptionDetails()
        {
            OfferDetails = new OfferDetails();
            PaymentDetails = new PaymentDetails();
        }

        [XmlElement("service")]
        public string Service { get; set; }

        [XmlElement("status")]
        string status { get; set; }
        [XmlElement("createdAt")]
        public DateTime CreatedAt { get; set; }
        [XmlElement("reason")]
        public string Reason { get; set; }
        [XmlElement("offerDetails")]
        public OfferDetails OfferDetails { get; set; }
        [XmlElement("paymentDetails")]
        public PaymentDetails PaymentDetails { get; set; }
        [XmlElement("currentStorage")]
        public double CurrentStorage { get; set; }
        [XmlElement("currentBillingInstrument")]
        private string currentBillingInstrument { get; set; }
        [XmlElement("hasCreditCardBillingHistory")]
        public bool HasCreditCardBillingHistory { get; set; }
        [XmlElement("hasWirelessBillingHistory")]
        public bool HasWirelessBillingHistory { get; set; }
        [XmlElement("changePlan")]
        public string ChangePlanString { get; set; }

        /// <summary>
        /// Each typed property parses its raw string again on every read. None of them has a
        /// setter, so the only way to change them is through the raw text.
        /// </summary>
        [XmlIgnore]
        public BillingInstrumentTypes CurrentBillingInstrument
        {
            get { return SubscriptionConverters.ParseBillingInstrumentTypes(currentBillingInstrument); }
        }

        [XmlIgnore]
        public SubscriptionStatusTypes SubscriptionStatus
        {
            get { return SubscriptionConverters.ParseSubscriptionStatusType(status); }
        }

        [XmlIgnore]
        public ChangePlanTypes ChangePlanType
        {
            get { return SubscriptionConverters.ParseChangePlanType(ChangePlanString); }
        }
    }
}
