// Stands in for the account sign-in SDK's IAccount: the signed-in account.
using System;

namespace Nokia.Noa.Sdk.Interface
{
    public interface IAccount
    {
        string AccountId { get; }

        string Token { get; }

        DateTime TokenExpiry { get; }

        string Country { get; }
    }
}
