// Stands in for the phone's operating system version: what Environment.OSVersion reports to the app is the version
// that PHONE_OS_VERSION gives (e.g. 8.10.14219.0: major, minor, build); unset, the machine's own stays.
using System;
using System.Reflection;

namespace PhoneHostRuntime
{
    public static class PhoneOS
    {
        public static void Apply()
        {
            string version = Environment.GetEnvironmentVariable("PHONE_OS_VERSION");
            if (!string.IsNullOrEmpty(version))
                typeof(Environment).GetField("s_osVersion", BindingFlags.NonPublic | BindingFlags.Static)
                    .SetValue(null, new OperatingSystem(PlatformID.WinCE, Version.Parse(version)));
        }
    }
}
