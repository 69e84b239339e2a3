/*
 * Exposes device facts that are read straight from DeviceStatus on each access, plus two version
 * strings that are computed once and then cached. The cached strings live in instance fields of a
 * single private static instance. Each version getter fills its field only while that field is
 * null or empty.
 */
using System;
using System.Globalization;
using System.Reflection;
using Microsoft.Phone.Info;

namespace Valraria.InfraStructure.Utilities
{
    public sealed class DeviceConfiguration
    {
        /// <summary>
        /// Eagerly created single instance whose fields back the cached version strings.
        /// </summary>
        private static DeviceConfiguration deviceConfig = new DeviceConfiguration();

        private static DeviceConfiguration DeviceConfig
        {
            get { return deviceConfig; }
        }

        public static string DeviceManufacturer
        {
            get { return DeviceStatus.DeviceManufacturer; }
        }

        public static string DeviceName
        {
            get { return DeviceStatus.DeviceName; }
        }

        public static long ApplicationCurrentMemoryUsage
        {
            get { return DeviceStatus.ApplicationCurrentMemoryUsage; }
        }

        public static long ApplicationMemoryUsageLimit
        {
            get { return DeviceStatus.ApplicationMemoryUsageLimit; }
        }

        public static long DeviceTotalMemory
        {
            get { return DeviceStatus.DeviceTotalMemory; }
        }

        public static PowerSource PowerSourceName
        {
            get { return DeviceStatus.PowerSource; }
        }

        public static string OSVersion
        {
            get
            {
                if (string.IsNullOrEmpty(DeviceConfig.operatingSystemVersion))
                {
                    // Joins the major, minor and build numbers with no separator, so OS version
                    // 7.10.8107 becomes "7108107".
                    DeviceConfig.operatingSystemVersion = Convert.ToString(Environment.OSVersion.Version.Major, CultureInfo.InvariantCulture) + Convert.ToString(Environment.OSVersion.Version.Minor, CultureInfo.InvariantCulture) + Convert.ToString(Environment.OSVersion.Version.Build, CultureInfo.InvariantCulture);
                }

                return DeviceConfig.operatingSystemVersion;
            }
        }

        public static string ApplicationVersion
        {
            get
            {
                if (string.IsNullOrEmpty(DeviceConfig.applicationVersion))
                {
                    DeviceConfig.applicationVersion = Assembly.GetExecutingAssembly().FullName.Split('=')[1].Split(',')[0].Substring(0, 3);
                }

                return DeviceConfig.applicationVersion;
            }
        }

        private string operatingSystemVersion = null;
        private string applicationVersion = null;
    }
}
