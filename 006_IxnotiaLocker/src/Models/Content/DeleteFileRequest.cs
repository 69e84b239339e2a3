using System.Collections.Generic;
using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Content
{
    /// <summary>
    /// The ids of the items to delete, one &lt;id&gt; each.
    /// </summary>
    [XmlRoot("fileIds", Namespace = "")]
    public class DeleteFileRequest
    {
        [XmlElement("id")]
        public List<long> Ids { get; set; }
    }
}
