/*
 * Event data carrying the SDK ErrorStatus, set once through the constructor.
 */
namespace Nokia.Maps.Services
{
    using System;
    using Noa.Sdk;

    public class AccountSignInFailureEventArgs : EventArgs
    {
        public AccountSignInFailureEventArgs(ErrorStatus status)
        {
            Status = status;
        }

        public ErrorStatus Status { get; protected set; }
    }
}
