// Stands in for the phone's Microsoft.Phone.Controls.ObscuredEventArgs (Microsoft.Phone.dll).
using System;

namespace Microsoft.Phone.Controls
{
    public class ObscuredEventArgs : EventArgs
    {
        public ObscuredEventArgs(bool isLocked)
        {
            IsLocked = isLocked;
        }

        public bool IsLocked { get; private set; }
    }
}
