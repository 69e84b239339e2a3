// Stands in for the phone's native ServiceUpdaterComponent.ServiceUpdaterUtils: registry values as the
// ServiceUpdaterPRT stand-in keeps them (so a plugin that the updater registers is seen here), and the phone's OS
// version (major, minor; the build is the AK version) as Environment.OSVersion reports it. Calls return 0 on
// success.
using System;

namespace ServiceUpdaterComponent
{
    public static class ServiceUpdaterUtils
    {
        public static string GetRegistryString(string key, string valueName)
        {
            return ServiceUpdaterPRT.ServiceUpdaterUtils.GetRegistryString(key, valueName);
        }

        public static uint GetOSVersion(ref int major, ref int minor)
        {
            major = Environment.OSVersion.Version.Major;
            minor = Environment.OSVersion.Version.Minor;
            return 0;
        }

        public static uint GetAKVersion(ref int akVersion)
        {
            akVersion = Environment.OSVersion.Version.Build;
            return 0;
        }
    }
}
