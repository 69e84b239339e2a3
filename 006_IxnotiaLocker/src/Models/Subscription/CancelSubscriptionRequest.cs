/*
 * XML request cancelling a subscription. The constructor fixes the action to CUSTOMER_CANCEL, and
 * the event code is kept as text with a typed enum view over it.
 */
using System;
using System.Xml.Serialization;
using Ixnotia.Locker.Models.Security;

namespace Ixnotia.Locker.Models.Subscription
{
    [XmlRoot("cancelsubscription", Namespace = "")]
    public class CancelSubscriptionRequest : CustomXmlSerializable
    {
        public CancelSubscriptionRequest()
        {
            Action = "CUSTOMER_CANCEL";
        }

        [XmlElement("hashGuid")]
        public  string HashGuid { get; set; }
        [XmlElement("offer")]
        public  string Offer { get; set; }
        [XmlElement("eventCode")]
        public  string eventCode{ get; set; }
        [XmlIgnore]
        public CancelSubscriptionEventCode EventCode
        {
            get
            {
                CancelSubscriptionEventCode result = 
                    CancelSubscriptionEventCode.other; 

                // The parse ignores case. Null or unknown text falls back to other, so the getter
                // never fails.
                if(!Enum.TryParse<CancelSubscriptionEventCode>(eventCode,true,out result))
                    return CancelSubscriptionEventCode.other;

                return result;
            }
            set
            {
                // The value is written as the exact enum name, without any change of case.
                eventCode = value.ToString();
            }
        }
        [XmlElement("reasonDescription")]
        public  string ReasonDescription{ get; set; }
        [XmlElement("action")]
        public  string Action { get; set; }
    }
}
