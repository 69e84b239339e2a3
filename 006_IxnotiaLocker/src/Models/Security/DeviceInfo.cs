/*
 * XML deviceInfo element naming a client type and version. The two static presets supply
 * ready-made values for the phone and tablet clients.
 */
using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Security
{
    [XmlRoot(ElementName = "deviceInfo",Namespace="")]
    public class DeviceInfo
    {
        /// <summary>
        /// These are shared static instances with public setters, so a change made through one
        /// preset is seen by every user of it.
        /// </summary>
        public static readonly DeviceInfo WP8 = new DeviceInfo()
            {
                ClientType = "DigitalLockerWinPhone",
                ClientVersion = "1.0"
            };

        private const string AppVersion = "1.0";

        [XmlElement(ElementName = "clientType")]
        public string ClientType { get; set; }

        [XmlElement(ElementName = "clientVersion")]
        public string ClientVersion { get; set; }

        public static readonly DeviceInfo Win8 = new DeviceInfo()
            {
                ClientType = "DigitalLockerWinTablet",
                ClientVersion = "1.0"
            };
    }
}
