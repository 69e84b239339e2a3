// Stands in for TweetSharp's ListTweetsOnUserTimelineOptions: how many tweets to list.
namespace TweetSharp
{
    public class ListTweetsOnUserTimelineOptions
    {
        public int? Count { get; set; }
    }
}
