using System;

namespace DraneNo.WindowsPhone8.Model.PartialClasses
{
    /// <summary>
    /// How long ago a date was, as shown beside comments, list items and notifications.
    /// </summary>
    public static class TimeAgo
    {
        public static string Get(DateTime? date)
        {
            if (date == null)
                return string.Empty;
            TimeSpan ago = DateTime.UtcNow - date.Value.ToUniversalTime();
            if (ago.TotalMinutes < 1)
                return "just now";
            if (ago.TotalHours < 1)
                return (int)ago.TotalMinutes + " min ago";
            if (ago.TotalDays < 1)
                return (int)ago.TotalHours + " h ago";
            return (int)ago.TotalDays + " d ago";
        }
    }
}
