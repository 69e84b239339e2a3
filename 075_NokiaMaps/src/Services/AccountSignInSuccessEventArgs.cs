/*
 * Event data carrying an IAccount and whether a sign-in window was shown; both are set by the
 * constructor and only subclasses can change them.
 */
namespace Nokia.Maps.Services
{
    using System;
    using Noa.Sdk.Interface;

    public class AccountSignInSuccessEventArgs : EventArgs
    {
        public AccountSignInSuccessEventArgs(IAccount account, bool wasSignWindowShown)
        {
            Account = account;
            WasSignWindowShown = wasSignWindowShown;
        }

        public bool WasSignWindowShown { get; protected set; }
        public IAccount Account { get; protected set; }
    }
}
