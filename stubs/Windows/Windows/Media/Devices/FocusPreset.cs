// Stand-in for the phone's Windows.Media.Devices.FocusPreset (Windows Runtime); present so the parts' using
// directive for this namespace resolves.
namespace Windows.Media.Devices
{
    public enum FocusPreset
    {
        Auto = 0,
        Manual = 1,
        AutoMacro = 2,
        AutoNormal = 3,
        AutoInfinity = 4,
        AutoHyperfocal = 5
    }
}
