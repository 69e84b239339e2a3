using System.Xml.Serialization;

namespace Ixnotia.Locker.Models
{
    /// <summary>
    /// One page of a list: Count entries of Total, starting at the request's marker.
    /// </summary>
    public abstract class PagedList : CustomXmlSerializable
    {
        [XmlElement("count")]
        public int Count { get; set; }

        [XmlElement("total")]
        public int Total { get; set; }
    }
}
