/*
 * Describes one device detection record to Windows Runtime callers: a read-only address, a
 * settable detected flag and type name, and a dictionary of string properties.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Metadata;

namespace Nokia.DeviceHub.BackgroundBLEDevices
{
    [GuidAttribute(1057070549, 6922, 23676, 85, 138, 214, 244, 191, 114, 252, 222)]
    [VersionAttribute(0x1000000)]
    public interface IDetectionEntry
    {
        string Address { get; }

        bool Detected { get; set; }

        string Type { get; set; }

        IDictionary<string, string> Properties { get; }
    }
}
