// Stands in for the phone's Microsoft.Phone.Notification.NotificationChannelUriEventArgs (Microsoft.Phone.dll).
using System;

namespace Microsoft.Phone.Notification
{
    public class NotificationChannelUriEventArgs : EventArgs
    {
        public NotificationChannelUriEventArgs(Uri channelUri)
        {
            ChannelUri = channelUri;
        }

        public Uri ChannelUri { get; private set; }
    }
}
