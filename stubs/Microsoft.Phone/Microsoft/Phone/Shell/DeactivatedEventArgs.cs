// Stands in for the phone's Microsoft.Phone.Shell.DeactivatedEventArgs (Microsoft.Phone.dll).
using System;

namespace Microsoft.Phone.Shell
{
    public sealed class DeactivatedEventArgs : EventArgs
    {
        public DeactivatedEventArgs(DeactivationReason reason)
        {
            Reason = reason;
        }

        public DeactivationReason Reason { get; private set; }
    }
}
