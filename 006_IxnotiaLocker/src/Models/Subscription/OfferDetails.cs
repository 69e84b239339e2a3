/*
 * Details of a subscribed offer as read from XML: ids, name, dates, quota, period, billing data,
 * and a nullable price from which IsFree is derived.
 */
using System;
using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Subscription
{
    [XmlRoot("offerDetails", Namespace = "")]
    public class OfferDetails : CustomXmlSerializable
    {
        [XmlElement("offerId")]
        public string OfferId { get; set; }
        [XmlElement("offerName")]
        public string OfferName { get; set; }
        [XmlElement("price", IsNullable = true)]
        public double? Price { get; set; }
        [XmlElement("startDate")]
        public DateTime StartDate { get; set; }
        [XmlElement("endDate")]
        public DateTime EndDate { get; set; }
        [XmlElement("offerDescription")]
        public string OfferDescription { get; set; }
        [XmlElement("quota")]
        public long Quota { get; set; }
        [XmlElement("period")]
        public string Period { get; set; }
        [XmlElement("billingInstrumentType")]
        public string BillingInstrumentType { get; set; }
        [XmlElement("billingOptions")]
        public BillingOptions BillingOptions { get; set; }

        [XmlIgnore]
        public bool IsFree
        {
            get
            {
                // A missing price counts as 0, so null and 0.0 are both free while 4.99 is not.
                // CompareTo returns 0 only when the two values are equal.
                var price=Price??0;
                return price.CompareTo(0)==0;
            }
        }
    }
}
