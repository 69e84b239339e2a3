// Stands in for the phone's Microsoft.Phone.Info.DeviceExtendedProperties (Microsoft.Phone.dll): the
// same fixed device facts as DeviceStatus, by name.
using System;
using System.Text;
using System.Windows;

namespace Microsoft.Phone.Info
{
    public static class DeviceExtendedProperties
    {
        public static object GetValue(string propertyName)
        {
            object value;
            if (!TryGetValue(propertyName, out value))
            {
                throw new ArgumentOutOfRangeException("propertyName");
            }
            return value;
        }

        public static bool TryGetValue(string propertyName, out object propertyValue)
        {
            switch (propertyName)
            {
                case "DeviceName": propertyValue = DeviceStatus.DeviceName; break;
                case "DeviceManufacturer": propertyValue = DeviceStatus.DeviceManufacturer; break;
                case "DeviceFirmwareVersion": propertyValue = DeviceStatus.DeviceFirmwareVersion; break;
                case "DeviceHardwareVersion": propertyValue = DeviceStatus.DeviceHardwareVersion; break;
                case "DeviceTotalMemory": propertyValue = DeviceStatus.DeviceTotalMemory; break;
                case "ApplicationCurrentMemoryUsage": propertyValue = DeviceStatus.ApplicationCurrentMemoryUsage; break;
                case "ApplicationPeakMemoryUsage": propertyValue = DeviceStatus.ApplicationPeakMemoryUsage; break;
                case "ApplicationWorkingSetLimit": propertyValue = DeviceStatus.ApplicationMemoryUsageLimit; break;
                case "PhysicalScreenResolution": propertyValue = new Size(480, 800); break;
                case "DeviceUniqueId": propertyValue = Encoding.UTF8.GetBytes("HostPhone-0000000001"); break;
                default: propertyValue = null; return false;
            }
            return true;
        }
    }
}
