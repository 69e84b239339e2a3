/*
 * One storage offer as read from XML. Its selectable and free flags and its price are kept raw,
 * and two read-only properties turn them into booleans.
 */
using System;
using System.Xml.Serialization;
using Ixnotia.Locker.Models.Subscription;

namespace Ixnotia.Locker.Models.Subscription
{
    [XmlRoot("offer", Namespace = "")]
    public class StorageOffer : CustomXmlSerializable
    {
        [XmlElement("offerId")]
        public string OfferId { get; set; }
        [XmlElement("offerName")]
        public string OfferName { get; set; }
        [XmlElement("billingOptions")]
        public BillingOptions BillingOptions { get; set; }
        [XmlElement("startDate")]
        public DateTime StartDate { get; set; }
        [XmlElement("endDate")]
        public DateTime EndDate { get; set; }
        [XmlElement("offerDescription")]
        public string OfferDescription { get; set; }
        [XmlElement("period")]
        public string Period { get; set; }
        [XmlElement("quota")]
        public long Quota { get; set; }
        [XmlElement("currentOffer", IsNullable = true)]
        public bool? CurrentOffer { get; set; }
        [XmlElement("price", IsNullable = true)]
        public double? Price { get; set; }
        [XmlElement("userSelectable")]
        public string UserSelectable { get; set; }
        [XmlElement("isFreeOffer")]
        public string IsFreeOfferString { get; set; }

        [XmlIgnore]
        public bool IsUserSelectable
        {
            // Only the text yes, in any case, makes an offer selectable. Null or empty gives false
            // before ToLower runs, and "y" or "YESS" also give false.
            get { return !string.IsNullOrEmpty(UserSelectable) && UserSelectable.ToLower().Equals("yes"); }
        }

        [XmlIgnore]
        public bool IsFreeOffer
        {
            get
            {
                var price = Price ?? 0;
                // An offer is free when its price is missing or zero, or when isFreeOffer is
                // exactly "true". The string test is case-sensitive, so "True" alone does not
                // count, but a null price still does.
                return price.CompareTo(0) == 0 || String.Equals("true", IsFreeOfferString);
            }
        }
    }
}
