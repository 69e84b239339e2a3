/*
 * Describes one share request as a flat record that XmlSerializer can write and read, with each
 * property mapped to its own child element.
 */
#region

using System;
using System.Xml;
using System.Xml.Serialization;

#endregion

namespace Ixnotia.Locker.WP8.Common
{
    /// <summary>
    /// An empty namespace keeps the root element unqualified in the serialized XML.
    /// </summary>
    [XmlRoot(Namespace = "")]
    public class ShareBatch
    {
        [XmlElement]
        public Guid Id { get; set; }
        [XmlElement]
        public Ixnotia.Locker.Models.Sharing.RecipientType RecipientType { get; set; }
        [XmlElement]
        public string Message { get; set; }
        [XmlElement]
        public bool AsLink { get; set; }
        [XmlElement]
        public string EmailFrom { get; set; }
        [XmlElement]
        public string EmailTos { get; set; }
        [XmlElement]
        public string UserId { get; set; }
        [XmlElement]
        public string ApplicationIdSNS { get; set; }
    }
}
