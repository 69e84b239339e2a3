// Part of the stand-in for the account sign-in SDK: the local account a sign-in gives.
using System;
using Nokia.Noa.Sdk.Interface;

namespace Nokia.Noa.Sdk
{
    internal sealed class LocalAccount : IAccount
    {
        public LocalAccount(string accountId, string country)
        {
            AccountId = accountId;
            Country = country;
            Token = Guid.NewGuid().ToString("N");
            TokenExpiry = DateTime.UtcNow.AddHours(1);
        }

        public string AccountId { get; private set; }

        public string Token { get; private set; }

        public DateTime TokenExpiry { get; private set; }

        public string Country { get; private set; }
    }
}
