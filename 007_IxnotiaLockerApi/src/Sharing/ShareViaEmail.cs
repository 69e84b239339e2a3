using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Ixnotia.Locker.Models.Sharing;

namespace Ixnotia.Locker.Api.Sharing
{
    /// <summary>
    /// Shares items by e-mail from the user's address to one or more addresses.
    /// </summary>
    public class ShareViaEmail : ShareOperation, IEmailShareInfo
    {
        public ShareViaEmail(string emailFrom, IEnumerable<string> emailTos, string shareMessage, bool asLink, IEnumerable<IShareableItem> items)
            : base(shareMessage, asLink, items)
        {
            EmailFrom = emailFrom;
            EmailTos = emailTos.Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
        }

        public string EmailFrom { get; private set; }

        public IList<string> EmailTos { get; private set; }

        public override RecipientType RecipientType
        {
            get { return RecipientType.Email; }
        }

        protected override string RecipientTypeText
        {
            get { return "email"; }
        }

        protected override string OperationPath
        {
            get { return "service/share/1/email"; }
        }

        protected override IEnumerable<XElement> GetRecipientElements()
        {
            yield return new XElement("emailFrom", EmailFrom ?? string.Empty);
            yield return new XElement("recipientEmails", EmailTos.Select(x => new XElement("recipientEmail", x)));
        }
    }
}
