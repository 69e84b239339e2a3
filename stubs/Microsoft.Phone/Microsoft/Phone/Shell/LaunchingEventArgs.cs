// Stands in for the phone's Microsoft.Phone.Shell.LaunchingEventArgs (Microsoft.Phone.dll).
using System;

namespace Microsoft.Phone.Shell
{
    public sealed class LaunchingEventArgs : EventArgs
    {
    }
}
