// Stand-in for the phone's Windows.Networking.PushNotifications.PushNotificationType (Windows Runtime); present
// so the parts' using directive for this namespace resolves.
namespace Windows.Networking.PushNotifications
{
    public enum PushNotificationType
    {
        Toast = 0,
        Tile = 1,
        Badge = 2,
        Raw = 3
    }
}
