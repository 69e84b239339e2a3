// Stands in for the accessory framework's lciXConnectionStatusType: an accessory's connection status, as the
// "ConnectionStatus" property holds it (the Bluetooth device state).
namespace NokiaFrameworkOBAWinPRT
{
    public enum lciXConnectionStatusType
    {
        lciXDisconnectedStatus = 0,
        lciXConnectedStatus = 5
    }
}
