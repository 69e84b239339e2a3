/*
 * Personalized request that carries the push notification target string to register.
 */
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    public class RegisterPushNotificationRequest : PersonalizedRequest
    {
        public string NotificationTarget { get; set; }
    }
}
