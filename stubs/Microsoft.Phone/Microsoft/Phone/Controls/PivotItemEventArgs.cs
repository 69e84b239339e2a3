// Stands in for the phone's Microsoft.Phone.Controls.PivotItemEventArgs (Microsoft.Phone.dll).
using System;

namespace Microsoft.Phone.Controls
{
    public class PivotItemEventArgs : EventArgs
    {
        public PivotItemEventArgs(PivotItem item)
        {
            Item = item;
        }

        public PivotItem Item { get; private set; }
    }
}
