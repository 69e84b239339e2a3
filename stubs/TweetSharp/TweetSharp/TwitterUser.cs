// Stands in for TweetSharp's TwitterUser: a tweet's author.
namespace TweetSharp
{
    public class TwitterUser
    {
        public string ProfileImageUrl { get; set; }
        public string ScreenName { get; set; }
    }
}
