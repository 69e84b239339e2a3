/*
 * Body object that holds the list of notification settings items wrapped by
 * NotificationSettingsRequest's JsonContent.
 */
using System.Collections.Generic;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    public class NotificationSettingsRequestBody
    {
        public List<NotificationSettingsItem> NotificationSettings
        {
            get;
            set;
        }
    }
}
