using System.Xml.Serialization;
using System.Runtime.Serialization;


namespace Ixnotia.Locker.Models.Ticket
{
    /// <summary>
    /// Object representing an upload token
    /// </summary>
    [XmlRootAttribute("uploadToken", Namespace = "")]
    [DataContract]
    public class UploadToken
    {
        /// <summary>
        /// The token
        /// </summary>
        [XmlElement("token")]
        [DataMember(Name = "Token")]
        public string Token { get; set; }

        /// <summary>
        /// The time to live
        /// </summary>
        [DataMember(Name = "Ttl")]
        [XmlElement("ttl")]
        public string Ttl { get; set; }
    }
}
