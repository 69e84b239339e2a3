// Stands in for the phone's Microsoft.Phone.Shell.ApplicationBarStateChangedEventArgs (Microsoft.Phone.dll).
using System;

namespace Microsoft.Phone.Shell
{
    public class ApplicationBarStateChangedEventArgs : EventArgs
    {
        public ApplicationBarStateChangedEventArgs(bool isMenuVisible)
        {
            IsMenuVisible = isMenuVisible;
        }

        public bool IsMenuVisible { get; private set; }
    }
}
