// Stands in for TweetSharp's TwitterService (plain): no Twitter service is called; the credentials are taken and the
// user's timeline is empty.
using System;
using System.Collections.Generic;
using System.Net;

namespace TweetSharp
{
    public class TwitterService
    {
        private readonly TwitterUser user = new TwitterUser();

        public TwitterService(string consumerKey, string consumerSecret)
        {
        }

        public void AuthenticateWith(string token, string tokenSecret)
        {
        }

        public void VerifyCredentials(VerifyCredentialsOptions options, Action<TwitterUser, TwitterResponse> action)
        {
            action(user, new TwitterResponse(HttpStatusCode.OK));
        }

        public void ListTweetsOnUserTimeline(ListTweetsOnUserTimelineOptions options, Action<IEnumerable<TwitterStatus>, TwitterResponse> action)
        {
            action(new List<TwitterStatus>(), new TwitterResponse(HttpStatusCode.OK));
        }
    }
}
