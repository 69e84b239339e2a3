/*
 * XML session check that reports two flags as text.
 */
using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Security
{
    [XmlRoot(ElementName = "sessionCheck",Namespace="")]
    public class SessionCheck
    {
        [XmlElement(ElementName = "sss")]
        public string Sss { get; set; }

        [XmlElement(ElementName = "fulcrum")]
        public string Fulcrum { get; set; }

        public bool IsFulcrumValid
        {
            // Exact, case-sensitive match: only "valid" counts, so "Valid" or a missing element
            // gives false. IsSssValid follows the same rule.
            get { return Fulcrum == "valid"; }
        }

        public bool IsSssValid { get { return Sss == "valid"; } }
    }
}
