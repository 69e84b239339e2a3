/*
 * XML wireless billing instrument wrapping one wirelessNumber, which holds a ctn, its instrument
 * type and whether it is currently billed.
 */
using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Subscription
{
    [XmlRoot("wireless", Namespace = "")]
    public class WirelessBillingInstrument : CustomXmlSerializable
    {
        [XmlElement("wirelessNumber")]
        public WirelessNumber WirelessNumber { get; set; }
    }

    [XmlRoot("wirelessNumber", Namespace = "")]
    public class WirelessNumber : CustomXmlSerializable
    {
        [XmlElement("ctn")]
        public string Ctn { get; set; }

        [XmlElement("instrumentType")]
        public string InstrumentType { get; set; }

        /// <summary>
        /// Read as an XML boolean, so the text true, false, 1 or 0 is accepted.
        /// </summary>
        [XmlElement("currentlyBilled")]
        public bool CurrentlyBilled { get; set; }
    }
}
