/*
 * Reads the authenticated account's Twitter timeline and turns each status into a TweetItem. The
 * constructor signs one TweetSharp TwitterService with fixed app and user keys. GetTweets first
 * verifies those credentials and then requests the timeline. Both steps turn TweetSharp's callback
 * style into awaitable tasks through TaskCompletionSource. A failed verification, a non-OK status
 * or a null result yields an empty list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TweetSharp;
using Telnezo.Model;
using Telnezo.Services.Base;

namespace Telnezo.Services.Twitter
{
    public class TwitterAPIService : ITwitterAPIService
    {
        private const string AccessToken = @"YOUR_TWITTER_ACCESS_TOKEN";
        private const string AccessTokenSecret = @"YOUR_TWITTER_ACCESS_TOKEN_SECRET";
        private const string ConsumerKey = @"YOUR_TWITTER_CONSUMER_KEY";
        private const string ConsumerSecretKey = @"YOUR_TWITTER_CONSUMER_SECRET";

        /// <summary>
        /// Authenticated once in the constructor and reused by both the credential check and the
        /// timeline request.
        /// </summary>
        private TwitterService service;

        public TwitterAPIService()
        {
            service = new TwitterService(ConsumerKey, ConsumerSecretKey);
            service.AuthenticateWith(AccessToken, AccessTokenSecret);
        }

        public async Task<List<TweetItem>> GetTweets()
        {
            List<TweetItem> list = new List<TweetItem>();

            // Completed either by the timeline callback or directly when verification fails, so
            // the final await resolves in both branches.
            TaskCompletionSource<List<TweetItem>> taskCompletion =
                new TaskCompletionSource<List<TweetItem>>();

            Action<IEnumerable<TwitterStatus>, TwitterResponse> callback =
                        (result, response) =>
                        {
                            list = ConvertTweets(result, response);
                            taskCompletion.SetResult(list);
                        };

            var checkResult = await CheckCredentials();

            if (checkResult)
            {
                // Requests at most 30 statuses; the result arrives through callback rather than as
                // a return value.
                service.ListTweetsOnUserTimeline(new ListTweetsOnUserTimelineOptions() { Count = 30 },
                    callback);
            }
            else
            {
                taskCompletion.SetResult(list);
            }

            return await taskCompletion.Task;
        }

        private List<TweetItem> ConvertTweets(IEnumerable<TwitterStatus> result, TwitterResponse response)
        {
            List<TweetItem> list = new List<TweetItem>();

            // Only an OK response with a non-null result is converted, otherwise the caller gets
            // an empty list.
            if (result != null && response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                TweetItem tweet;
                foreach (var item in result)
                {
                    tweet = ConvertTweet(item);
                    list.Add(tweet);
                }
            }
            return list;
        }

        private static TweetItem ConvertTweet(TwitterStatus twitterStatus)
        {
            TweetItem tweet = new TweetItem { PublishDate = twitterStatus.CreatedDate, Tweet = twitterStatus.Text };

            // For a retweet, the original author's avatar and screen name are shown while date and
            // text stay those of the outer status. A status with a RetweetedStatus but a
            // RetweetCount of 0 falls to the else branch and keeps its own author.
            if (twitterStatus.RetweetedStatus != null && twitterStatus.RetweetCount > 0)
            {
                tweet.AvatarURL = twitterStatus.RetweetedStatus.Author.ProfileImageUrl;
                tweet.UserName = twitterStatus.RetweetedStatus.Author.ScreenName;
            }
            else
            {
                tweet.AvatarURL = twitterStatus.Author.ProfileImageUrl;
                tweet.UserName = twitterStatus.Author.ScreenName;
            }

            return tweet;
        }

        private async Task<bool> CheckCredentials()
        {
            // Task.Run unwraps the Task<bool> returned by VerifyCredentials, so awaiting it yields
            // the bool set in the verify callback.
            return await Task.Run(() => { return VerifyCredentials(); });
        }
        private Task<bool> VerifyCredentials()
        {
            var taskCompletion = new TaskCompletionSource<bool>();

            service.VerifyCredentials(new VerifyCredentialsOptions(), 
                (user, response) => {
                        // Any non-OK status counts as invalid credentials, which makes GetTweets
                        // skip the timeline request.
                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            taskCompletion.SetResult(true);
                            return;
                        }

                        taskCompletion.SetResult(false);
                        return;
            });
                
            return taskCompletion.Task;
        }
    }
}
