using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Ticket
{
    /// <summary>
    /// This class represents a status of a partial upload
    /// </summary>
    [XmlRootAttribute("uploadToken", Namespace = "")]
    public class PartialUploadStatus
    {
        /// <summary>
        /// Gets or sets the token value
        /// </summary>
        [XmlElement("token")]
        public string Token { get; set; }
    }
}
