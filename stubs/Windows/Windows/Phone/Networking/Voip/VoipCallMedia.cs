// Stand-in for the phone's Windows.Phone.Networking.Voip.VoipCallMedia (Windows Runtime); present so the
// parts' using directive for this namespace resolves.
namespace Windows.Phone.Networking.Voip
{
    [global::System.Flags]
    public enum VoipCallMedia
    {
        None = 0,
        Audio = 1,
        Video = 2
    }
}
