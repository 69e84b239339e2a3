// Stands in for the phone's Microsoft.Phone.Notification.HttpNotificationChannel (Microsoft.Phone.dll): the
// host has no push notification service, so opening a channel is recorded and then fails with
// ChannelOpenFailed, and no channel is ever kept for Find.
using System;
using System.Collections.ObjectModel;
using PhoneHostRuntime;

namespace Microsoft.Phone.Notification
{
    public class HttpNotificationChannel : IDisposable
    {
        public HttpNotificationChannel(string channelName)
        {
            ChannelName = channelName;
        }

        public event EventHandler<NotificationChannelUriEventArgs> ChannelUriUpdated;

        public event EventHandler<NotificationChannelErrorEventArgs> ErrorOccurred;

        public event EventHandler<HttpNotificationEventArgs> HttpNotificationReceived;

        public event EventHandler<NotificationEventArgs> ShellToastNotificationReceived;

        public string ChannelName { get; private set; }

        public Uri ChannelUri { get; private set; }

        public bool IsShellTileBound { get; private set; }

        public bool IsShellToastBound { get; private set; }

        public static HttpNotificationChannel Find(string channelName)
        {
            return null;
        }

        public void Open()
        {
            HostRecords.Add("push", "Open " + ChannelName);
            NotificationChannelErrorEventArgs e = new NotificationChannelErrorEventArgs(
                ChannelErrorType.ChannelOpenFailed, "No push notification service is reachable.", -1, 0);
            HostLoop.Post(() =>
            {
                EventHandler<NotificationChannelErrorEventArgs> handler = ErrorOccurred;
                if (handler != null)
                {
                    handler(this, e);
                }
            });
        }

        public void BindToShellTile()
        {
            IsShellTileBound = true;
        }

        public void BindToShellTile(Collection<Uri> baseUri)
        {
            IsShellTileBound = true;
        }

        public void BindToShellToast()
        {
            IsShellToastBound = true;
        }

        public void Close()
        {
            IsShellTileBound = false;
            IsShellToastBound = false;
        }

        public void Dispose()
        {
            Close();
        }
    }
}
