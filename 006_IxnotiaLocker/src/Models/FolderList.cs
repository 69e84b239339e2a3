/*
 * A paged list under the root element <folders> whose Folders entries are each written as a
 * <folder> element.
 */
using Ixnotia.Locker.Models.Content;
using System.Collections.Generic;
using System.Xml.Serialization;


namespace Ixnotia.Locker.Models
{
    [XmlRoot("folders", Namespace = "")]
    public class FolderList : PagedList
    {
        [XmlArrayItem("folder")]
        public List<Content.Folder> Folders { get; set; }
    }
}
