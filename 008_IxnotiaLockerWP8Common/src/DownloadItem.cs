using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Ixnotia.Locker.WP8.Common
{
    /// <summary>
    /// A queued download of a stored item to Path on the phone.
    /// </summary>
    [XmlRoot(Namespace = "")]
    public class DownloadItem : TransferItem
    {
        [XmlElement]
        public string DownloadUri { get; set; }

        [XmlElement]
        public string CompletedFilePath { get; set; }

        public override TransferItem GetAttached(TransfersDataContext context)
        {
            return context.DownloadItems.FirstOrDefault(x => x.Id == Id);
        }

        public override IEnumerable<TransferItem> GetBatchItems(TransfersDataContext context)
        {
            return context.DownloadItems.Where(x => x.BatchGuid == BatchGuid);
        }

        public override string GetName()
        {
            return string.IsNullOrEmpty(Path) ? null : System.IO.Path.GetFileName(Path);
        }

        public override void CloneTo(TransferItem that)
        {
            base.CloneTo(that);
            var downloadThat = that as DownloadItem;
            if (downloadThat == null)
                return;
            downloadThat.DownloadUri = DownloadUri;
            downloadThat.CompletedFilePath = CompletedFilePath;
        }
    }
}
