// Stands in for the phone's Microsoft.Phone.Info.DeviceStatus (Microsoft.Phone.dll): fixed plain device
// facts, but the device name (on the phone, its model code such as RM-940_eu_euro1_200) and the firmware
// version come from PHONE_DEVICE_NAME and PHONE_FIRMWARE when set; memory figures are this process's own.
using System;
using System.Diagnostics;

namespace Microsoft.Phone.Info
{
    public static class DeviceStatus
    {
        public const long TotalMemory = 1024L * 1024 * 1024;

        public static event EventHandler PowerSourceChanged;

        public static string DeviceName
        {
            get { return Environment.GetEnvironmentVariable("PHONE_DEVICE_NAME") ?? "HostPhone"; }
        }

        public static string DeviceManufacturer
        {
            get { return "Host"; }
        }

        public static string DeviceFirmwareVersion
        {
            get { return Environment.GetEnvironmentVariable("PHONE_FIRMWARE") ?? "1.0.0.0"; }
        }

        public static string DeviceHardwareVersion
        {
            get { return "1.0.0.0"; }
        }

        public static long DeviceTotalMemory
        {
            get { return TotalMemory; }
        }

        public static long ApplicationMemoryUsageLimit
        {
            get { return 300L * 1024 * 1024; }
        }

        public static long ApplicationCurrentMemoryUsage
        {
            get { return GC.GetTotalMemory(false); }
        }

        public static long ApplicationPeakMemoryUsage
        {
            get
            {
                using (Process process = Process.GetCurrentProcess())
                {
                    return process.PeakWorkingSet64;
                }
            }
        }

        public static PowerSource PowerSource
        {
            get { return PowerSource.External; }
        }
    }
}
