/*
 * A paged list under the root element <content> whose media sit in <mediaList>, each as a <media>
 * element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;


namespace Ixnotia.Locker.Models.Content
{
    [XmlRoot("content", Namespace = "")]
    public class MediaList : PagedList
    {
        [XmlArrayItem("media")]
        [XmlArray("mediaList")]
        public List<Media> Media { get; set; }
    }
}
