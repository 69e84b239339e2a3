using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Account
{
    /// <summary>
    /// The account's storage: the bytes its plan allows and the bytes it uses.
    /// </summary>
    [XmlRoot("account", Namespace = "")]
    public class AccountInfo : CustomXmlSerializable
    {
        [XmlElement("quota")]
        public long Quota { get; set; }

        [XmlElement("usage")]
        public long Usage { get; set; }
    }
}
