using System;

namespace Telnezo.Model
{
    /// <summary>A tweet as the app shows it.</summary>
    public class TweetItem
    {
        public DateTime PublishDate { get; set; }
        public string Tweet { get; set; }
        public string AvatarURL { get; set; }
        public string UserName { get; set; }
    }
}
