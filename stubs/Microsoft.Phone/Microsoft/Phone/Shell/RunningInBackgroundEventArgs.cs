// Stands in for the phone's Microsoft.Phone.Shell.RunningInBackgroundEventArgs (Microsoft.Phone.dll).
using System;

namespace Microsoft.Phone.Shell
{
    public sealed class RunningInBackgroundEventArgs : EventArgs
    {
    }
}
