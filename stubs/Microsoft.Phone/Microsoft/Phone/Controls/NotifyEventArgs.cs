// Stands in for the phone's Microsoft.Phone.Controls.NotifyEventArgs (Microsoft.Phone.dll).
using System;

namespace Microsoft.Phone.Controls
{
    public class NotifyEventArgs : EventArgs
    {
        public NotifyEventArgs(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }
}
