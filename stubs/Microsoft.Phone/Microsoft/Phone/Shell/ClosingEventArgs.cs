// Stands in for the phone's Microsoft.Phone.Shell.ClosingEventArgs (Microsoft.Phone.dll).
using System;

namespace Microsoft.Phone.Shell
{
    public sealed class ClosingEventArgs : EventArgs
    {
    }
}
