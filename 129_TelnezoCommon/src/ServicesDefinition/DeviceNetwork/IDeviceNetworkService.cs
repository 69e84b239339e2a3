/*
 * Contract for checking network availability, with a settable Notified flag.
 */
namespace Telnezo.Common.ServicesDefinition.DeviceNetwork
{
    public interface IDeviceNetworkService
    {
        bool Notified { get; set; }

        bool IsNetworkAvailable();
    }
}
