// Stand-in for the phone's Windows.Phone.Media.Devices.AvailableAudioRoutingEndpoints (Windows Runtime).
using System;

namespace Windows.Phone.Media.Devices
{
    [Flags]
    public enum AvailableAudioRoutingEndpoints
    {
        None = 0,
        Earpiece = 1,
        Speakerphone = 2,
        Bluetooth = 4,
    }
}
