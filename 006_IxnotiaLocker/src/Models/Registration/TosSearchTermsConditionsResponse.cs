/*
 * XML response to a terms-and-conditions search: a status block plus a tcList whose tc items are
 * read into Tc objects.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Ixnotia.Locker.Models.Security;

namespace Ixnotia.Locker.Models.Registration
{
    [XmlRoot("searchTcResponse", Namespace = "")]
    public class SearchTermsConditionsResponse : CustomXmlSerializable
    {
        [XmlElement("responseStatus")]
        public ResponseStatus ResponseStatus { get; set; }

        /// <summary>
        /// Each tc child of tcList becomes one Tc. Unlike TermsConditions, Tc carries a type and an
        /// application id but no URL.
        /// </summary>
        [XmlArray("tcList"),XmlArrayItem("tc")]
        public List<Tc> TcList { get; set; }
    }

    [XmlRoot("tc")]
    public class Tc : CustomXmlSerializable
    {
        [XmlElement("tcId")]
        public string TcId { get; set; }
        [XmlElement("tcType")]
        public string TcType { get; set; }
        [XmlElement("appId")]
        public string AppId { get; set; }
        [XmlElement("tcContent")]
        public string TcContent { get; set; }
    }

}
