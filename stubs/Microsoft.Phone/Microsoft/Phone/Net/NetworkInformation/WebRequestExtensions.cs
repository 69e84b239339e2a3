// Stands in for the phone's Microsoft.Phone.Net.NetworkInformation.WebRequestExtensions (Microsoft.Phone.dll):
// the host has one network, so a preference or requirement is kept and changes nothing.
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
        }

        public static void SetNetworkRequirement(this WebRequest request, NetworkSelectionCharacteristics requirement)
        {
            preferences.AddOrUpdate(request, requirement);
        }
    }
}
