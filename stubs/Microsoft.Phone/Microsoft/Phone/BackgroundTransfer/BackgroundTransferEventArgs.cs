// Stands in for the phone's Microsoft.Phone.BackgroundTransfer.BackgroundTransferEventArgs (Microsoft.Phone.dll).
using System;

namespace Microsoft.Phone.BackgroundTransfer
{
    public sealed class BackgroundTransferEventArgs : EventArgs
    {
        public BackgroundTransferEventArgs(BackgroundTransferRequest request)
        {
            Request = request;
        }

        public BackgroundTransferRequest Request { get; private set; }
    }
}
