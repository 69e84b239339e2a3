using System;
using System.IO;
using System.Text;
using Ixnotia.Locker.Interfaces;
using Ixnotia.Locker.InvalidatableItems;

namespace Ixnotia.Locker.Api.Security
{
    /// <summary>
    /// First step of signing in: the identity service takes the user's token and answers with its
    /// session cookie. A refused token comes back as an error, code 201 (sign-in failed) or 202
    /// (token no longer valid).
    /// </summary>
    public class GenerateTGuardSession : PostOperation
    {
        public GenerateTGuardSession(string atsToken, ISession session)
            : base(Endpoints.TGuard, session)
        {
            if (string.IsNullOrEmpty(atsToken))
                throw new ArgumentException("can't be null or Empty", "atsToken");
            AtsToken = atsToken;
            RequiresAuthorization = false;
        }

        public string AtsToken { get; private set; }

        protected override string OperationPath
        {
            get { return "tguard/session"; }
        }

        protected override void DecorateRequest()
        {
            base.DecorateRequest();
            Request.ContentType = ContentTypes.ApplicationWwwFormUrlEncoded;
        }

        protected override Stream GetDataStreamToSend()
        {
            var form = string.Format("appId={0}&atsToken={1}", UrlHelper.Encode(Session.ApiConfiguration.TGuardAppId), UrlHelper.Encode(AtsToken));
            return new MemoryStream(Encoding.UTF8.GetBytes(form));
        }

        protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
        {
            return ItemType.None;
        }
    }
}
