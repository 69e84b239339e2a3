// Stands in for the phone's Microsoft.Phone.Notification.ChannelErrorType (Microsoft.Phone.dll).
namespace Microsoft.Phone.Notification
{
    public enum ChannelErrorType
    {
        ChannelOpenFailed = 0,
        PayloadFormatError = 1,
        MessageBadContent = 2,
        NotificationRateTooHigh = 3,
        PowerLevelChanged = 4
    }
}
