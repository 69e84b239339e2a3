/*
 * XML sharing statistics: an email share count plus per-site counts, summed into one total.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Sharing
{
    [XmlRoot("shareStatistics", Namespace = "")]
    public class SharingStatistics : CustomXmlSerializable
    {
        [XmlElement("email")]
        public int Email { get; set; }

        [XmlArray("snsSites"), XmlArrayItem("snsSite")]
        public List<SnsSite> SnsSites { get; set; }

        [XmlIgnore]
        public int TotalShares
        {
            get
            {
                // With no snsSites the total is just the email count. Otherwise each site's value
                // is added, so 3 emails and sites of 2 and 5 give 3 + 7 = 10.
                if (SnsSites == null) { return Email; }
                return Email + SnsSites.Sum(x => (int)x.Value);
            }
        }

        [XmlRoot("snsSite")]
        public class SnsSite
        {
            [XmlElement("name")]
            public string Name { get; set; }
            [XmlElement("value")]
            public int Value { get; set; }
        }
    }
}
