// Stand-in for the phone's Windows.Phone.Speech.VoiceCommands.VoiceCommandService (Windows Runtime); present so
// the parts' using directive for this namespace resolves.
namespace Windows.Phone.Speech.VoiceCommands
{
    public static class VoiceCommandService
    {
    }
}
