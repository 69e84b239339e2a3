// Stands in for the accessory framework's ServiceWrapper: the Bluetooth service of the accessories (see
// Accessories). The framework is enabled; a launched URI and the charger sound are recorded for the host to print.
using System;
using System.Linq;
using PhoneHostRuntime;

namespace NokiaFrameworkOBAWinPRT
{
    public sealed class ServiceWrapper
    {
        public int IsObaDisabled()
        {
            return 0;
        }

        public void StartListeners(IRpcInterfaceCallback callback)
        {
        }

        /// <summary>The connected devices as "(ADDRESS)-NAME" joined by "**"; "" when none.</summary>
        public string GetConnectedDevices()
        {
            return string.Join("**", Accessories.Events().GroupBy(d => d.Address.ToUpperInvariant()).Select(g => g.Last())
                .Where(d => d.Status == Accessories.Connected).Select(d => "(" + d.Address + ")-" + d.Name));
        }

        /// <summary>0 when the device answers the service, 1 when it does not, 2 when the device is unknown.</summary>
        public int IsServiceSupported(string device, int serviceGUID)
        {
            Accessories.Device d = Accessories.Find(device);
            if (d == null) return 2;
            return d.Services.Contains(serviceGUID) ? 0 : 1;
        }

        public void LaunchUri(string uri)
        {
            HostRecords.Add("launcher", "LaunchUri " + uri);
        }

        public void PlayNotificationSound()
        {
            HostRecords.Add("sound", "charger notification");
        }
    }
}
