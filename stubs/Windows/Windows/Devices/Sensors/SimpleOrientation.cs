// Stand-in for the phone's Windows.Devices.Sensors.SimpleOrientation (Windows Runtime).
namespace Windows.Devices.Sensors
{
    public enum SimpleOrientation
    {
        NotRotated = 0,
        Rotated90DegreesCounterclockwise = 1,
        Rotated180DegreesCounterclockwise = 2,
        Rotated270DegreesCounterclockwise = 3,
        Faceup = 4,
        Facedown = 5
    }
}
