using System.Xml.Serialization;

namespace Ixnotia.Locker.Models
{
    /// <summary>
    /// Inherits Code and Message from Error. Only the root element and the extra server-side fields
    /// differ.
    /// </summary>
    [XmlRoot("systemError", Namespace = "")]
    public class SystemError: Error
    {
        /// <summary>
        /// Gets or sets exception details
        /// </summary>
        [XmlElement("exception")]
        public string Exception { get; set; }

        /// <summary>
        /// Gets or sets request identifier that generated this error
        /// </summary>
        [XmlElement("guid")]
        public string Guid { get; set; }

        /// <summary>
        /// Gets or sets operation information
        /// </summary>
        [XmlElement("operation")]
        public ErrorOperation Operation { get; set; }

        /// <summary>
        /// Gets or sets system identifier that generated this error
        /// </summary>
        [XmlElement("systemId")]
        public string SystemId { get; set; }
    }

    /// <summary>
    /// The HTTP method and URI of the failed request, as the service reports them.
    /// </summary>
    [XmlRoot("operation", Namespace = "")]
    public class ErrorOperation
    {
        [XmlElement("httpOp")]
        public string HttpOp { get; set; }

        [XmlElement("uri")]
        public string Uri { get; set; }
    }
}
