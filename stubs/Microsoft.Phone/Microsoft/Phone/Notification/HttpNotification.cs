// Stands in for the phone's Microsoft.Phone.Notification.HttpNotification (Microsoft.Phone.dll).
using System.IO;
using System.Net;

namespace Microsoft.Phone.Notification
{
    public class HttpNotification
    {
        public Stream Body { get; set; }

        public WebHeaderCollection Headers { get; set; }
    }
}
