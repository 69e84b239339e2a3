/*
 * Declares one asynchronous call that returns a list of TweetItem objects.
 */
using System.Collections.Generic;
using Telnezo.Model;
using System.Threading.Tasks;

namespace Telnezo.Services.Twitter
{
    public interface ITwitterAPIService
    {
        Task<List<TweetItem>> GetTweets();
    }
}
