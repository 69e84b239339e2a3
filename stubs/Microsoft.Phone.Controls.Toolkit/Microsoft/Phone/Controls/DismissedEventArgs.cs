// Replaces the phone toolkit's Microsoft.Phone.Controls.DismissedEventArgs: the result a CustomMessageBox closed with.
using System;

namespace Microsoft.Phone.Controls
{
    public class DismissedEventArgs : EventArgs
    {
        public DismissedEventArgs(CustomMessageBoxResult result)
        {
            Result = result;
        }

        public CustomMessageBoxResult Result { get; private set; }
    }
}
