/*
 * Holds the installation id, sign-in flag and profile; XmlIgnore makes XmlSerializer leave out
 * DeviceId.
 */
using System.Xml.Serialization;
using FenreVo.Model.Library;

namespace FenreVo.Model.Reader
{
    public class TalnonoSettings
    {
        public string InstallationUUID { get; set; }
        public bool IsUserSignIn { get; set; }
        public Profile Profile { get; set; }

        [XmlIgnore]
        public string DeviceId { get; set; }
    }
}
