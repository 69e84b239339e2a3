// Stands in for the phone's Microsoft.Phone.Controls.PageOrientation (Microsoft.Phone.dll).
using System;

namespace Microsoft.Phone.Controls
{
    [Flags]
    public enum PageOrientation
    {
        None = 0,
        Portrait = 1,
        Landscape = 2,
        PortraitUp = 5,
        PortraitDown = 9,
        LandscapeLeft = 18,
        LandscapeRight = 34
    }
}
