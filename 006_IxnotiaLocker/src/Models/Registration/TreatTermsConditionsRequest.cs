/*
 * XML request that applies an action, given as text, to one terms-and-conditions document named by
 * its id.
 */
using System;
using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Registration
{
    [XmlRoot("treatTc", Namespace = "")]
    public class TreatTermsConditionsRequest : CustomXmlSerializable
    {
        [XmlElement("action")]
        public string Action { get; set; }
        [XmlElement("tcId")]
        public string TcId { get; set; }
    }
}
