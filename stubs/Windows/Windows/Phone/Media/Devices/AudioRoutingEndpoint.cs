// Stand-in for the phone's Windows.Phone.Media.Devices.AudioRoutingEndpoint (Windows Runtime).
namespace Windows.Phone.Media.Devices
{
    public enum AudioRoutingEndpoint
    {
        Default = 0,
        Earpiece = 1,
        Speakerphone = 2,
        Bluetooth = 3,
        WiredHeadset = 4,
        WiredHeadsetSpeakerOnly = 5,
        BluetoothWithNoiseAndEchoCancellation = 6,
    }
}
