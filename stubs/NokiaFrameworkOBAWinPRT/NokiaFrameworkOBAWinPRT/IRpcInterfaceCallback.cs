// Stands in for the accessory framework's IRpcInterfaceCallback: what the framework tells the accessories agent.
namespace NokiaFrameworkOBAWinPRT
{
    public interface IRpcInterfaceCallback
    {
        void DeviceStatusChanged(string device, string friendlyName, int classofdevice, int status);

        void DevicePropertyChanged(string wszMacAddres, string wszProperty, string wszValue);

        void OBAVersionReceived(string versionbuff, int buffsize, int isCallSuccess);
    }
}
