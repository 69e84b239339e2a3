/*
 * XML request changing a subscription to a given offer, with the action chosen when the request is
 * constructed.
 */
using System;
using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Subscription
{
    [XmlRoot("updatesubscription", Namespace = "")]
    public class UpdateSubscriptionRequest : CustomXmlSerializable
    {
        /// <summary>
        /// The parameterless form defaults Action to UPDATE and leaves Offer null.
        /// </summary>
        public UpdateSubscriptionRequest()
        {
            Action = "UPDATE";
        }

        /// <summary>
        /// A null or empty offerId throws ArgumentNullException. isReactivationAdd selects ADD and
        /// otherwise UPDATE, so ("X", true) gives Action ADD and Offer X.
        /// </summary>
        public UpdateSubscriptionRequest(string offerId,bool isReactivationAdd=false)
        {
            if (string.IsNullOrEmpty(offerId))
                throw new ArgumentNullException("offerId");

            Action =  isReactivationAdd ? "ADD" : "UPDATE";

            Offer = offerId;
        }

        [XmlElement("offer")]
        public string Offer { get; set; }
        [XmlElement("action")]
        public string Action { get; set; }
    }
}
