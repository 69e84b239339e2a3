/*
 * Searches terms and conditions through the registration endpoint by posting a serialized request.
 * The caller may supply the request or leave it to a default, and success marks Account for
 * invalidation.
 */
using System.Collections.Generic;
using Ixnotia.Locker.InvalidatableItems;
using Ixnotia.Locker.Models.Registration;

namespace Ixnotia.Locker.Api.Registration
{
    public class PostSearchTermsConditions : PostOperation<SearchTermsConditionsResponse>
    {
        private SearchTermsConditionsRequest _request;

        public PostSearchTermsConditions(SearchTermsConditionsRequest request = null) : base(Endpoints.Registration)
        {
            // A null request is replaced by a default that asks in Strings.Language for app 3S and
            // for both the ACCESSID and APP term types.
            _request = request ??
                       new SearchTermsConditionsRequest
                           {
                               Language = Strings.Language,
                               AppIdList = new List<string> {"3S"},
                               TcTypeList = new List<string> {"ACCESSID", "APP"}
                           };
        }

        protected override System.IO.Stream GetDataStreamToSend()
        {
            return _request.GetSerializedStream();
        }

        protected override string OperationPath
        {
            get { return "registration/searchtc"; }
        }

        protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
        {
            return ItemType.Account;
        }
    }
}
