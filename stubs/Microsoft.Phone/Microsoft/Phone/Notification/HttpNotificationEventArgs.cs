// Stands in for the phone's Microsoft.Phone.Notification.HttpNotificationEventArgs (Microsoft.Phone.dll).
using System;

namespace Microsoft.Phone.Notification
{
    public class HttpNotificationEventArgs : EventArgs
    {
        public HttpNotificationEventArgs(HttpNotification notification)
        {
            Notification = notification;
        }

        public HttpNotification Notification { get; private set; }
    }
}
