/*
 * Reads identity and version details of the phone through DeviceExtendedProperties and Environment
 * and returns each one as a string.
 */
using System;
using Microsoft.Phone.Info;

namespace lanmeVo
{
    public class DeviceInfo
    {
        public static string GetDeviceUDID()
        {
            byte[] deviceUniueIdAsByte = null;
            object uniqueId;
            // If the property is missing, the array stays null, and Convert.ToBase64String throws
            // ArgumentNullException on null.
            if ( DeviceExtendedProperties.TryGetValue("DeviceUniqueId", out uniqueId) )
            {
                deviceUniueIdAsByte = (byte[])uniqueId;
            }
            string startOfTransmission = System.Convert.ToBase64String(deviceUniueIdAsByte);
            return startOfTransmission;
        }

        public static string GetDeviceName()
        {
            return DeviceExtendedProperties.GetValue("DeviceName").ToString();
        }

        public static string GetDeviceManufacturer()
        {
            object deviceManufacturer = null;

            if ( !DeviceExtendedProperties.TryGetValue("DeviceManufacturer", out deviceManufacturer) )
            {
                return string.Empty;
            }

            // The as cast returns null if the stored value is not a string, while a missing key
            // returns an empty string.
            return deviceManufacturer as string;
        }

        public static string GetDeviceOSVersion()
        {
            // Version.ToString joins only the components that are defined, so the output can have
            // two to four dot-separated numbers.
            return System.Environment.OSVersion.Version.ToString();
        }
    }
}
