/*
 * Event data carrying a single IsLocked flag, fixed at construction.
 */
using System;

namespace Telnezo.Common.Model.EventArgs
{
    public class ObscuredEventArgs : System.EventArgs
    {
        public ObscuredEventArgs(bool isLocked)
        {
            IsLocked = isLocked;
        }

        public bool IsLocked { get; private set; }
    }
}
