using System.Collections.Generic;
using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Content
{
    [XmlRoot("albums", Namespace = "")]
    public class AlbumList : PagedList
    {
        [XmlArrayItem("album")]
        public List<Album> Albums { get; set; }
    }
}
