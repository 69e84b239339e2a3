/*
 * Classes that XmlSerializer maps to and from license XML. LicensedRegions is the root for
 * regions, each listing countries with attribute flags, and MCC entries that may carry a country
 * code. Licenses is a second root holding License elements, whose comma-free details are stored as
 * raw attribute strings beside arrays of device, MCC and MNC elements.
 */
namespace Drive.Utils.Model
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// An empty namespace means the root and its children are read as unqualified elements.
    /// </summary>
    [XmlRoot(Namespace = "")]
    public class LicensedRegions
    {
        public List<Region> Regions { get; set; }

        public List<Mcc> MCCs { get; set; }
    }

    public class Country
    {
        /// <summary>
        /// Read from an attribute; XmlSerializer accepts "true"/"false" or "1"/"0", and a missing
        /// attribute leaves false.
        /// </summary>
        [XmlAttribute]
        public bool PartialNavigable { get; set; }

        [XmlAttribute]
        public string ISO3166Code { get; set; }
    }

    public class Region
    {
        [XmlAttribute]
        public string Id { get; set; }

        public List<Country> Countries { get; set; }
    }

    public class Mcc
    {
        [XmlAttribute]
        public int Code { get; set; }

        [XmlAttribute]
        public string RegionId { get; set; }

        /// <summary>
        /// May be missing or empty; GetNavigableCountryCodes skips such entries.
        /// </summary>
        [XmlAttribute]
        public string ISO3166Code { get; set; }
    }

    public class Mnc
    {
        [XmlAttribute]
        public int Code { get; set; }
    }

    public class Device
    {
        [XmlAttribute]
        public string Name { get; set; }
    }

    public class License
    {
        /// <summary>
        /// These attributes are kept as unparsed strings. They use the same plural names as the
        /// array elements below, but in XML an attribute and a child element of one name are
        /// separate, so both can be present.
        /// </summary>
        [XmlAttribute(AttributeName = "MCCs")]
        public string MCC { get; set; }
        [XmlAttribute(AttributeName = "MNCs")]
        public string MNC { get; set; }
        [XmlAttribute(AttributeName = "Devices")]
        public string Device { get; set; }
        [XmlAttribute]
        public string Manufacturer { get; set; }
        [XmlAttribute]
        public string LicensedRegions { get; set; }
        [XmlAttribute]
        public string LicenseId { get; set; }

        public Device[] Devices { get; set; }
        public Mcc[] MCCs { get; set; }
        public Mnc[] MNCs { get; set; }
    }

    /// <summary>
    /// Derives from List&lt;License&gt;, so the serializer writes a Licenses root element with one
    /// License child per item.
    /// </summary>
    [XmlRoot(Namespace = "", ElementName = "Licenses")]    
    public class Licenses : List<License>
    {
    }
}
