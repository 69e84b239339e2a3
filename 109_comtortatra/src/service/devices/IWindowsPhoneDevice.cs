/*
 * Internal device contract with one parameterless boolean query, reverseFormattedName.
 */
using Microsoft.Phone.Info;

namespace com.tortatra.service.devices
{
    internal interface IWindowsPhoneDevice
    {
        bool reverseFormattedName();
    }
}
