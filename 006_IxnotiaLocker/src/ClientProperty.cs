/*
 * Holds a list of name/value string pairs read from XML, with lookups that find a pair by exact
 * name and turn its text into an integer, a nullable boolean or a host string. Both classes derive
 * from CustomXmlSerializable, so their reading and writing go through its reflection-based
 * handlers; Properties is filled from a <properties> wrapper of <property> items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Ixnotia.Locker.Models;

namespace Ixnotia.Locker
{
    [XmlRoot("clientProperties", Namespace = "")]
    public class ClientProperties : CustomXmlSerializable
    {
        [XmlElement("totalCount")]
        public Int32 TotalCount { get; set; }

        [XmlArray("properties")]
        [XmlArrayItem("property")]
        public List<ClientProperty> Properties { get; set; }

        #region Client Property Utilities
        /// <summary>
        /// Returns 0 when the list is null, no item has that exact name, or the value isn't an
        /// Int32; with duplicate names the first item wins.
        /// </summary>
        public Int32 GetWinPhoneClientMinimumVersion()
        {
            if (Properties != null)
            {
                var property = Properties.FirstOrDefault(p => p.Name == "winphone_ClientIntegerVersionMinimum");
                if (property != null)
                {
                    Int32 minimumVersion;
                    if (!Int32.TryParse(property.Value, out minimumVersion))
                        return 0;
                    else
                        return minimumVersion;
                }
            }
            return 0;
        }

        public Boolean GetWinPhoneClientMeetsMinimumVersion()
        {
            Int32 currentSystemVersion;
            // If the current system version cannot be determined it is better to let the WebView load in the event that it is a simple conversion error
            if (Int32.TryParse(Strings.WP8ForcedUpdgradeSystemVersion, out currentSystemVersion))
            {
                // If the system version fails to parse, this test is skipped and the result is
                // true; e.g. system version 5 against a minimum of 7 gives false, and a missing
                // minimum (0) passes any non-negative version.
                if (currentSystemVersion < this.GetWinPhoneClientMinimumVersion())
                    return false;
            }
            return true;
        }

        public String GetProperty(String name) {
            if (Properties == null)
                return null;

            var property = Properties.FirstOrDefault(x => x.Name == name);
            if (property == null)
                return null;
            return property.Value;
        }

        /// <summary>
        /// Only the integer 1 maps to true; any other integer, such as 0 or 2, maps to false, while
        /// a missing name or non-numeric text such as "true" gives null.
        /// </summary>
        public Boolean? GetBooleanProperty(String name) {
            var value = GetProperty(name);
            if (value == null) {
                return null;
            }
            Int32 numericValue = 0;
            bool success = Int32.TryParse(value, out numericValue);
            if (success)
            {
                return numericValue == 1;
            }
            return null;
        }

        public String GetContentEngineHost() {
            return GetProperty("global_CeHost");
        }

        #endregion
    }

    [XmlRoot("property", Namespace = "")]
    public class ClientProperty : CustomXmlSerializable
    {
        [XmlElement("name")]
        public String Name { get; set; }
        [XmlElement("value")]
        public String Value { get; set; }
    }

    
}
