// Stands in for the phone's native RegistryRT.CRegistryRT component: registry values come from the
// registry file that the NrsRuntime stand-in reads (PHONE_REGISTRY, else phone.reg, in .reg form). Values written
// go back into that file (see CNrsRuntime) and are recorded for the host as [registry] KEY\NAME = VALUE.
using System;
using System.Collections.Generic;
using System.Globalization;
using NrsRuntime;
using PhoneHostRuntime;

namespace RegistryRT
{
    public sealed class CRegistryRT
    {
        private static readonly Dictionary<string, string> written = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly CNrsRuntime registry = new CNrsRuntime();

        /// <summary>The value as text (a DWORD in decimal); "" when the key or value is not there.</summary>
        public string GetRegistryValue(string key, string valueName)
        {
            string value;
            lock (written)
            {
                if (written.TryGetValue(key + "\\" + valueName, out value))
                    return value;
            }
            if (registry.FindRegStringValue(key, valueName))
                return registry.GetRegStringValue(key, valueName);
            if (registry.FindRegDwordValue(key, valueName))
                return registry.GetRegDwordValue(key, valueName).ToString(CultureInfo.InvariantCulture);
            return "";
        }

        public void SetRegistryValue(string key, string valueName, int value)
        {
            lock (written) written[key + "\\" + valueName] = value.ToString(CultureInfo.InvariantCulture);
            registry.SetRegDwordValue(key, valueName, unchecked((uint)value));
            HostRecords.Add("registry", key + "\\" + valueName + " = " + value);
        }
    }
}
