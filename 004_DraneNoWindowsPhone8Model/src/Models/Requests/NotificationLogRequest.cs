/*
 * Personalized request that names one push notification by its Guid id and gives its push
 * notification type.
 */
using System;
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    public class NotificationLogRequest : PersonalizedRequest
    {
        public Guid NotificationId { get; set; }

        public PushNotificationType NotificationType { get; set; }
    }
}
