// Stand-in for the phone's Windows.Devices.Input.PointerDeviceType (Windows Runtime).
namespace Windows.Devices.Input
{
    public enum PointerDeviceType
    {
        Touch = 0,
        Pen = 1,
        Mouse = 2
    }
}
