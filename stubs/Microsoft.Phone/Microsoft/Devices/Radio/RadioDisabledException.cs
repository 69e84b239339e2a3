// Stands in for the phone's Microsoft.Devices.Radio.RadioDisabledException (Microsoft.Phone.dll): the tuner is off.
using System;

namespace Microsoft.Devices.Radio
{
    public class RadioDisabledException : Exception
    {
    }
}
