// Stands in for TweetSharp's TwitterStatus: a tweet.
using System;

namespace TweetSharp
{
    public class TwitterStatus
    {
        public DateTime CreatedDate { get; set; }
        public string Text { get; set; }
        public int RetweetCount { get; set; }
        public TwitterStatus RetweetedStatus { get; set; }
        public TwitterUser Author { get; set; }
    }
}
