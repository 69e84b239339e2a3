// Stands in for the phone's Microsoft.Phone.Net.NetworkInformation.WebRequestExtensions (Microsoft.Phone.dll):
// the host has one network, so a preference or requirement is kept and changes nothing, but that a request
// that asks for the cellular network while the phone is on it goes through the operator's network, which
// tags it with the SIM's IMSI (header X-IMSI, from PHONE_SIM = "MCC,MNC,MSIN").
using System.Net;
using System.Runtime.CompilerServices;

namespace Microsoft.Phone.Net.NetworkInformation
{
    public static class WebRequestExtensions
    {
        private static readonly ConditionalWeakTable<WebRequest, object> preferences = new ConditionalWeakTable<WebRequest, object>();

        public static void SetNetworkPreference(this WebRequest request, NetworkSelectionCharacteristics preference)
        {
            preferences.AddOrUpdate(request, preference);
            string[] sim = (System.Environment.GetEnvironmentVariable("PHONE_SIM") ?? "").Split(',');
            if (preference == NetworkSelectionCharacteristics.Cellular && NetworkInterfaceInfo.Host == NetworkInterfaceInfo.HostCellular && sim.Length > 2)
                request.Headers["X-IMSI"] = sim[0].Trim() + sim[1].Trim() + sim[2].Trim();
        }

        public static void SetNetworkRequirement(this WebRequest request, NetworkSelectionCharacteristics requirement)
        {
            preferences.AddOrUpdate(request, requirement);
        }
    }
}
