/*
 * A paged list of playlists with root <playlists>, each entry written as a <playlist> element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;


namespace Ixnotia.Locker.Models.Content
{
    [XmlRoot("playlists", Namespace = "")]
    public class PlaylistList : PagedList
    {
        [XmlArrayItem("playlist")]
        public List<Playlist> Playlists { get; set; }
    }
}
