/*
 * Contract for registering a user card for notifications, unregistering, and checking the
 * connection.
 */
using Telnezo.Api.Model;

namespace Telnezo.Common.ServicesDefinition.Notifications
{
    public interface INotificationsService
    {
        void RegisterForNotifications(UserCard user);

        void UnregisterNotifications();

        bool IsConnected();
    }
}
