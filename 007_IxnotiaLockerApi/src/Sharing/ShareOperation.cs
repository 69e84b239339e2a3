using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Ixnotia.Locker.InvalidatableItems;
using Ixnotia.Locker.Models.Sharing;

namespace Ixnotia.Locker.Api.Sharing
{
    /// <summary>
    /// Shares stored items: posts a &lt;share&gt; with the recipients, the message, whether a link
    /// or the items go out, and one node per item (ToMediaNode). The service keeps it in the share
    /// history.
    /// </summary>
    public abstract class ShareOperation : PostOperation, IShareInfo
    {
        protected ShareOperation(string shareMessage, bool asLink, IEnumerable<IShareableItem> items)
            : base(Endpoints.cdash)
        {
            ShareMessage = shareMessage;
            AsLink = asLink;
            Items = items.ToList();
        }

        public IList<IShareableItem> Items { get; private set; }

        public abstract RecipientType RecipientType { get; }

        public string ShareMessage { get; private set; }

        public bool AsLink { get; private set; }

        protected abstract string RecipientTypeText { get; }

        protected abstract IEnumerable<XElement> GetRecipientElements();

        protected override Stream GetDataStreamToSend()
        {
            var content = XElement.Parse("<content>\n" + string.Concat(Items.Select(x => x.ToMediaNode())) + "</content>");
            var share = new XElement("share",
                new XElement("recipientType", RecipientTypeText),
                new XElement("shareMessage", ShareMessage ?? string.Empty),
                new XElement("asLink", AsLink ? "true" : "false"),
                GetRecipientElements(),
                content);
            return new MemoryStream(Encoding.UTF8.GetBytes(share.ToString()));
        }

        protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
        {
            return ItemType.None;
        }
    }
}
