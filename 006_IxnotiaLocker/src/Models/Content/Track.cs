/*
 * A track item that also lists the playlists it belongs to, serialized under <track>.
 */
using Ixnotia.Locker.Models.Content;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Content
{
    [XmlRoot("track", Namespace = "")]
    public class Track : Item
    {
        [XmlRoot("playlists", Namespace = "")]
        public class TrackPlaylist : Playlist
        {
        }

        /// <summary>
        /// Playlists go inside a &lt;collections&gt; element, with each entry written as a
        /// &lt;playlists&gt; element.
        /// </summary>
        [XmlArray("collections")]
        [XmlArrayItem("playlists")]
        public List<TrackPlaylist> Playlists { get; set; }
    }
}
