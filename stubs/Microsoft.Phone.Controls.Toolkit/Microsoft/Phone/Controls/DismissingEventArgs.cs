// Replaces the phone toolkit's Microsoft.Phone.Controls.DismissingEventArgs: a CustomMessageBox is about to close; Cancel keeps it open.
using System.ComponentModel;

namespace Microsoft.Phone.Controls
{
    public class DismissingEventArgs : CancelEventArgs
    {
        public DismissingEventArgs(CustomMessageBoxResult result)
        {
            Result = result;
        }

        public CustomMessageBoxResult Result { get; private set; }
    }
}
