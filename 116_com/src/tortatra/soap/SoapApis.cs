/*
 * Maps the SOAP call definitions XML for XmlSerializer: a "root" element holding a "soapapis" list
 * of "api" entries, each with an "apiid" and its "apipacket" text.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Collections.ObjectModel;

namespace com.tortatra.soap
{
    [XmlRoot("root")]
    public class SoapApis
    {
        [System.Xml.Serialization.XmlArray("soapapis")]
        [System.Xml.Serialization.XmlArrayItem("api")]
        public ObservableCollection<Api> ApiCollection { get; set; }

    }

    public class Api
    {
        [System.Xml.Serialization.XmlElement("apiid")]
        public string ApID { get; set; }
        [System.Xml.Serialization.XmlElement("apipacket")]
        public string ApiPacket { get; set; }
    }
}
