/*
 * XML request that searches terms and conditions by lists of types and application ids, plus a
 * language.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Registration
{
    [XmlRoot("searchTC", Namespace = "")]
    public class SearchTermsConditionsRequest : CustomXmlSerializable
    {
        /// <summary>
        /// Both lists start empty rather than null, so callers can Add items at once without
        /// creating the lists first.
        /// </summary>
        public SearchTermsConditionsRequest()
        {
            AppIdList = new List<string>();
            TcTypeList = new List<string>();
        }

        [XmlArray("tcTypeList")]
        [XmlArrayItem("tcType")]
        public List<string> TcTypeList { get; set; }

        [XmlArray("appIdList")]
        [XmlArrayItem("appId")]
        public List<string> AppIdList { get; set; }

        [XmlElement("language")]
        public string Language { get; set; }
    }
}
