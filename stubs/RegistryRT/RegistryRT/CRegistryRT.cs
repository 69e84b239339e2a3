// Stands in for the phone's native RegistryRT.CRegistryRT component: registry values come from the
// registry file that the NrsRuntime stand-in reads (PHONE_REGISTRY, else phone.reg, in .reg form).
using System.Globalization;
using NrsRuntime;

namespace RegistryRT
{
    public sealed class CRegistryRT
    {
        private readonly CNrsRuntime registry = new CNrsRuntime();

        /// <summary>The value as text (a DWORD in decimal); "" when the key or value is not there.</summary>
        public string GetRegistryValue(string key, string valueName)
        {
            if (registry.FindRegStringValue(key, valueName))
                return registry.GetRegStringValue(key, valueName);
            if (registry.FindRegDwordValue(key, valueName))
                return registry.GetRegDwordValue(key, valueName).ToString(CultureInfo.InvariantCulture);
            return "";
        }
    }
}
