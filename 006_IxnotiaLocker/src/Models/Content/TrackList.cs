/*
 * A paged list under the root element <content>, holding tracks in <tracks>, each as a <track>
 * element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;


namespace Ixnotia.Locker.Models.Content
{
    [XmlRoot("content", Namespace = "")]
    public class TrackList : PagedList
    {
        [XmlArrayItem("track")]
        [XmlArray("tracks")]
        public List<Track> Tracks { get; set; }
    }
}
