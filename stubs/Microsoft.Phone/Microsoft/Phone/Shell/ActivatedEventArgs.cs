// Stands in for the phone's Microsoft.Phone.Shell.ActivatedEventArgs (Microsoft.Phone.dll).
using System;

namespace Microsoft.Phone.Shell
{
    public sealed class ActivatedEventArgs : EventArgs
    {
        public ActivatedEventArgs(bool isApplicationInstancePreserved)
        {
            IsApplicationInstancePreserved = isApplicationInstancePreserved;
        }

        public bool IsApplicationInstancePreserved { get; private set; }
    }
}
