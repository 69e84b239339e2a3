// Stands in for the phone's Microsoft.Phone.Notification.NotificationEventArgs (Microsoft.Phone.dll).
using System;
using System.Collections.Generic;

namespace Microsoft.Phone.Notification
{
    public class NotificationEventArgs : EventArgs
    {
        public NotificationEventArgs(IDictionary<string, string> collection)
        {
            Collection = collection;
        }

        public IDictionary<string, string> Collection { get; private set; }
    }
}
