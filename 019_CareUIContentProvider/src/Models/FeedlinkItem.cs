/*
 * Holds one video entry from a YouTube feed. Id and Url are set by YoutubeFeedlinksProvider only
 * when the player link has a v= part.
 */
using System;

namespace CareUI.ContentProvider.Models
{
    public class FeedlinkItem
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Link { get; set; }
        public string ImageSource { get; set; }
        public Uri Url { get; set; }
    }
}
