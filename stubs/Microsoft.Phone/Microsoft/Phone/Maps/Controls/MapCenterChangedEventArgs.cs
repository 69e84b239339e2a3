// Stands in for the phone's Microsoft.Phone.Maps.Controls.MapCenterChangedEventArgs (Microsoft.Phone.Maps.dll).
using System;

namespace Microsoft.Phone.Maps.Controls
{
    public sealed class MapCenterChangedEventArgs : EventArgs
    {
    }
}
