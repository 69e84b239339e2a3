/*
 * Content attached to one share history entry. It extends PagedList and groups albums, folders,
 * files, playlists, media and tracks into separate XML arrays alongside the share code.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Ixnotia.Locker.Models.Content;
using File = Ixnotia.Locker.Models.Content.File;

namespace Ixnotia.Locker.Models.Sharing
{
    [XmlRoot("content", Namespace = "")]
    public class ShareHistoryContent : PagedList
    {
        [XmlArray("albums")]
        [XmlArrayItem("album")]
        public List<Album> Albums { get; set; }

        [XmlArray("folders")]
        [XmlArrayItem("folder")]
        public List<Folder> Folders { get; set; }

        /// <summary>
        /// File here is the content model aliased at the top of this file, not System.IO.File.
        /// </summary>
        [XmlArray("files")]
        [XmlArrayItem("file")]
        public List<File> Files { get; set; }

        [XmlArray("playlists")]
        [XmlArrayItem("playlist")]
        public List<Playlist> Playlists { get; set; }

        [XmlArray("mediaList")]
        [XmlArrayItem("media")]
        public List<Media> MediaList { get; set; }

        [XmlElement("shareCode")]
        public string ShareCode { get; set; }

        [XmlArray("tracks")]
        [XmlArrayItem("track")]
        public List<Track> Tracks { get; set; }
    }
}
