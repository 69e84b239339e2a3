/*
 * Personalized request that carries notification settings as a JSON content body, which the
 * RequestContent attribute marks as the payload.
 */
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    public class NotificationSettingsRequest : PersonalizedRequest
    {
        [RequestContent]
        public JsonContent<NotificationSettingsRequestBody> Body { get; set; }
    }
}
