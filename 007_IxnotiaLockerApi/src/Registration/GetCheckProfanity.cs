/*
 * Asks the registration endpoint whether a string is profane. It posts a small XML body that names
 * the string and its kind, and success marks Account for invalidation.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Ixnotia.Locker.InvalidatableItems;
using Ixnotia.Locker.Models.Content;

namespace Ixnotia.Locker.Api.Registration
{
    public class GetCheckProfanity : PostOperation<IdmProfanityBaseResponse>
    {
        private readonly string _searchString;
        private readonly ProfanityType _profanityType;     

        public enum ProfanityType
        {
            Username,
            Password,
        }

        public GetCheckProfanity(string searchString, ProfanityType profanityType) : base(Endpoints.Registration)
        {
            _searchString = searchString;
            _profanityType = profanityType;
        }

        protected override string OperationPath
        {
            get { return "registration/checkprofanityword"; }
        }

        protected override System.IO.Stream GetDataStreamToSend()
        {
            // The kind is sent as the first letter of the enum name: Username gives U and Password
            // gives P.
            var xml = string.Format(@"<checkProfanity>
  <searchString>{0}</searchString>
  <stringType>{1}</stringType>
</checkProfanity>", EscapeXml(_searchString),
                _profanityType.ToString().ToList().First());
            return new System.IO.MemoryStream(Encoding.UTF8.GetBytes(xml));
        }

        private static string EscapeXml(string value)
        {
            // Ampersands go first so the entities created for < and > are not escaped again. A
            // null string returns null, which string.Format renders as an empty element.
            return value == null ? null : value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
        }

        protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
        {
            return ItemType.Account;
        }
    }
}
