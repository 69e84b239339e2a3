// Stand-in for the phone's Windows.System.Profile.HardwareIdentification (Windows Runtime); present so the
// parts' using directive for this namespace resolves.
namespace Windows.System.Profile
{
    public static class HardwareIdentification
    {
    }
}
