using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    /// <summary>
    /// Fetches a further page of notifications limited to one event type.
    /// </summary>
    public class MoreNotificationsRequest : PersonalizedRequest
    {
        /// <summary>
        /// The notification type - only requested are returned.
        /// </summary>
        [Required]
        public NotificationEventType NotificationType
        {
            get;
            set;
        }

        /// <summary>
        /// The requested page.
        /// Pages are 0-indexed. (first page is 0)
        /// </summary>
        [Required]
        public int PageIndex
        {
            get;
            set;
        }

        /// <summary>
        /// The number of notifications to return on each page.
        /// </summary>
        [Required]
        public int PageSize
        {
            get;
            set;
        }
    }
}
