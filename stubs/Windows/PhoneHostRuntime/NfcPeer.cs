// Stands in for a phone held near this one (NFC): what it sends reaches the subscriptions of this phone's
// ProximityDevice, when the radio is on (PHONE_NFC=on).
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Networking.Proximity;

namespace PhoneHostRuntime
{
    public static class NfcPeer
    {
        /// <summary>Sends a message of the given type, e.g. "NDEF" with the bytes of an NDEF message.</summary>
        public static void Send(string messageType, byte[] data)
        {
            ProximityDevice.Receive(messageType, data.AsBuffer());
        }
    }
}
