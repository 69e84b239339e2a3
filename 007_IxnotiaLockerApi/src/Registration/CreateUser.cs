/*
 * Registers a new user with authorization switched off by posting a hand-built XML body to the
 * registration endpoint. The stored user id and password can later be paired with a token as
 * reauthorization credentials. Success marks Account for invalidation.
 */
using System;
using System.Text;
using Ixnotia.Locker.InvalidatableItems;
using Ixnotia.Locker.Interfaces;
using Ixnotia.Locker.Models.Content;

namespace Ixnotia.Locker.Api.Registration
{
    public class CreateUser : PostOperation<IdmCreateUserResponse>
    {
        private readonly bool _isIxnotiaId;
        private readonly string _emailAddress;
        private readonly string _userId;
        private readonly string _password;
        private readonly long _captchaId;
        private readonly string _captchaAnswer;
        private readonly long _tocId;

        public CreateUser(bool isIxnotiaId, string emailAddress, string userId, string password,
            long captchaId, string captchaAnswer, long tocId) : base(Endpoints.Registration)
        {
            _isIxnotiaId = isIxnotiaId;
            _emailAddress = emailAddress;
            _userId = userId;
            _password = password;
            _captchaId = captchaId;
            _captchaAnswer = captchaAnswer;
            _tocId = tocId;

            RequiresAuthorization = false;
        }

        /// <summary>
        /// Pairs the given token with the user id and password captured at construction.
        /// </summary>
        public ReauthorizationCredentials GetReauthorizationNetworkCredential(string token)
        {
            return new ReauthorizationCredentials(token, _userId, _password);
        }

        protected override string OperationPath
        {
            get
            {
                return "registration/3s/createuser";
            }
        }

        protected override void DecorateRequest()
        {
            base.DecorateRequest();

            // Set after the base call so this Accept value replaces whatever the base set.
            Request.Accept = "application/xml";
        }

        protected override System.IO.Stream GetDataStreamToSend()
        {
            // The flag is lower-cased to true or false. Text fields pass through EscapeXml, and a
            // null field becomes an empty element because string.Format renders null as an empty
            // string.
            var xml = string.Format(@"<createUser>
  <isIxnotiaId>{0}</isIxnotiaId>
  <emailAddress>{1}</emailAddress>
  <userId>{2}</userId>
  <password>{3}</password>
  <captcha>
    <captchaId>{4}</captchaId>
    <phrase>{5}</phrase>
  </captcha>
  <tc>
    <tcId>{6}</tcId>
    <action>Accept</action>
  </tc>
</createUser>", _isIxnotiaId.ToString().ToLowerInvariant(), EscapeXml(_emailAddress), EscapeXml(_userId), EscapeXml(_password), _captchaId, EscapeXml(_captchaAnswer),
                    _tocId);
            return new System.IO.MemoryStream(Encoding.UTF8.GetBytes(xml));
        }

        private static string EscapeXml(string value)
        {
            // Ampersands are replaced first so the entities added for < and > are not escaped a
            // second time; null stays null.
            return value == null ? null : value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
        }

        protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
        {
            return ItemType.Account;
        }
    }
}
