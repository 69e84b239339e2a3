/*
 * Names the account-info request: the ProperoApi endpoint with path service/content/1/account, and
 * AccountInfo as the result type.
 */
using Ixnotia.Locker.InvalidatableItems;
using Ixnotia.Locker.Models.Account;

namespace Ixnotia.Locker.Api.Account
{
    public class GetAccountInfo : GetOperation<AccountInfo>
    {
        public GetAccountInfo() : base(Endpoints.ProperoApi)
        {
        }

        protected override string OperationPath
        {
            get { return "service/content/1/account"; }
        }
    }
}
