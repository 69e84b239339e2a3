using System.Collections.Generic;
using System.Xml.Linq;
using Ixnotia.Locker.Models.Sharing;

namespace Ixnotia.Locker.Api.Sharing
{
    /// <summary>
    /// Shares items to one of the user's connected social accounts (ConnectedAccounts).
    /// </summary>
    public class ShareViaSocial : ShareOperation, ISocialShareInfo
    {
        public ShareViaSocial(string userId, string applicationIdSNS, string shareMessage, bool asLink, IEnumerable<IShareableItem> items)
            : base(shareMessage, asLink, items)
        {
            SocialAccountInfo = new ConnectedAccounts.Account { UserId = userId, ApplicationIdSNS = applicationIdSNS };
        }

        public ISocialAccountInfo SocialAccountInfo { get; private set; }

        public override RecipientType RecipientType
        {
            get { return RecipientTypeConverter.FromApi(RecipientTypeText); }
        }

        protected override string RecipientTypeText
        {
            get { return (SocialAccountInfo.ApplicationIdSNS ?? string.Empty).ToLowerInvariant(); }
        }

        protected override string OperationPath
        {
            get { return "service/share/1/sns"; }
        }

        protected override IEnumerable<XElement> GetRecipientElements()
        {
            yield return new XElement("snsAppId", SocialAccountInfo.ApplicationIdSNS);
            yield return new XElement("snsUserId", SocialAccountInfo.UserId);
        }
    }
}
