using System;
using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Registration
{
    /// <summary>
    /// Identified by CaptchaId. Content and ContentType are kept as text and are not decoded here.
    /// </summary>
    [XmlRoot("captcha", Namespace="")]
    public class Captcha: CustomXmlSerializable
    {
        /// <summary>
        /// Capthca ID
        /// </summary>
        [XmlElement("captchaId")]
        public long CaptchaId { get; set; }

        /// <summary>
        /// Data URL v2
        /// </summary>
        [XmlElement("content")]
        public string Content { get; set; }

        /// <summary>
        /// Type of captcha
        /// </summary>
        [XmlElement("contentType")]
        public string ContentType { get; set; }
    }
}
