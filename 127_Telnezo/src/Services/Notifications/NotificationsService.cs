using Microsoft.Phone.Notification;
using Telnezo.Api.Model;
using Telnezo.Common.Controllers;
using Telnezo.Common.ServicesDefinition.Notifications;

namespace Telnezo.Services.Notifications
{
    /// <summary>
    /// Push notifications: the app's channel, bound to toasts and the tile, whose address the video service is given
    /// for the signed-in user.
    /// </summary>
    public class NotificationsService : INotificationsService
    {
        private const string ChannelName = "TelnezoChannel";

        public void RegisterForNotifications(UserCard user)
        {
            var channel = HttpNotificationChannel.Find(ChannelName);
            if (channel == null)
            {
                channel = new HttpNotificationChannel(ChannelName);
                channel.ChannelUriUpdated += async (s, e) => await TelnezoClientFactory.Client.SetMpnsUri(e.ChannelUri.ToString(), user);
                channel.Open();
                channel.BindToShellToast();
                channel.BindToShellTile();
            }
            else if (channel.ChannelUri != null)
            {
                TelnezoClientFactory.Client.SetMpnsUri(channel.ChannelUri.ToString(), user);
            }
        }

        public void UnregisterNotifications()
        {
            var channel = HttpNotificationChannel.Find(ChannelName);
            if (channel != null)
            {
                channel.Close();
            }
        }

        public bool IsConnected()
        {
            return HttpNotificationChannel.Find(ChannelName) != null;
        }
    }
}
