/*
 * Holds a shareable item's type and optional id, both kept out of XML serialization.
 */
using System.Xml.Serialization;

namespace Ixnotia.Locker.Api.Sharing
{
    public class ContentItem : IShareableItem
    {
        [XmlIgnore]
        public virtual ContentItemType ShareableItemType { get; set; }

        [XmlIgnore]
        public virtual long? ContentId { get; set; }
    }
}
