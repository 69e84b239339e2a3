// Stands in for the phone's Microsoft.Phone.Controls.OrientationChangedEventArgs (Microsoft.Phone.dll).
using System;

namespace Microsoft.Phone.Controls
{
    public class OrientationChangedEventArgs : EventArgs
    {
        public OrientationChangedEventArgs(PageOrientation orientation)
        {
            Orientation = orientation;
        }

        public PageOrientation Orientation { get; private set; }
    }
}
