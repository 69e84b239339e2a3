using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Ixnotia.Locker.Models
{
    /// <summary>
    /// Represents base API error
    /// </summary>
    [XmlRoot("error", Namespace = "")]
    [DataContract]
    public class Error
    {
        /// <summary>
        /// Error code
        /// </summary>
        [XmlElement("errorCode")]
        [DataMember(Name = "code")]
        public virtual string Code { get; set; }

        /// <summary>
        /// Error message
        /// </summary>
        [XmlElement("errorMsg")]
        [DataMember(Name = "message")]
        public string Message { get; set; }

        /// <summary>
        /// Returns string representation of error
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // XML uses errorCode/errorMsg and data contracts use code/message, so both formats map
            // to this class. A null Code or Message prints as empty text.
            return string.Format("Code: {0} Message: {1}", Code, Message);
        }

    }
}
