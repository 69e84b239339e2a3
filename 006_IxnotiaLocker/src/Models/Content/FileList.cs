using System.Collections.Generic;
using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Content
{
    [XmlRoot("files", Namespace = "")]
    public class FileList : PagedList
    {
        [XmlArrayItem("file")]
        public List<File> Files { get; set; }
    }
}
