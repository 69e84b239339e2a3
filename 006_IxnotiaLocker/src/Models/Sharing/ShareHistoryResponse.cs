/*
 * XML share history response, a PagedList whose shareHistory items are read into ShareHistory
 * entries.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Ixnotia.Locker.Models.Sharing
{
    [XmlRoot("shareHistoryResponse", Namespace = "")]
    public class ShareHistoryResponse : PagedList
    {
        [XmlArrayItem("shareHistory")]
        public List<ShareHistory> ShareHistoryItems { get; set; }
    }
}
