/*
 * XML response to adding a subscription, holding the status block and the step the service names
 * next, both as received.
 */
using System;
using System.Xml.Serialization;
using Ixnotia.Locker.Converters;
using Ixnotia.Locker.Models.Security;

namespace Ixnotia.Locker.Models.Registration
{
    [XmlRoot("addsubResponse", Namespace = "")]
    public class AddSubscriptionResponse : CustomXmlSerializable
    {
        [XmlElement("responseStatus")]
        public ResponseStatus ResponseStatus { get; set; }

        [XmlElement("nextStep")]
        public string nextStep { get; set; }
        /// <summary>
        /// Parsed view of the raw nextStep text, matched against enum names while ignoring case. It
        /// is read-only and never writes back to nextStep.
        /// </summary>
        [XmlIgnore]
        public NextStep NextStep 
        {
            get
            {
                Security.NextStep result=NextStep.None;
            
                // Null, empty or unknown text makes TryParse fail, and the getter then returns
                // NextStep.None, so callers never see a parse error.
                if (!Enum.TryParse<NextStep>(nextStep, true, out result))
                    return NextStep.None;
            
                return result; 
            }
        }
    }
}
