// Stands in for the phone's Microsoft.Phone.Net.NetworkInformation.SocketExtensions (Microsoft.Phone.dll):
// the host has one network, so a requirement is kept and changes nothing.
using System.Net.Sockets;
using System.Runtime.CompilerServices;

namespace Microsoft.Phone.Net.NetworkInformation
{
    public static class SocketExtensions
    {
        private static readonly ConditionalWeakTable<Socket, object> requirements = new ConditionalWeakTable<Socket, object>();

        public static void SetNetworkRequirement(this Socket socket, NetworkSelectionCharacteristics characteristics)
        {
            requirements.AddOrUpdate(socket, characteristics);
        }
    }
}
