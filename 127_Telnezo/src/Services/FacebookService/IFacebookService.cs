/*
 * Declares Facebook access: the current token with its expiry and expired flag, a reset, building
 * the login URL and reading the OAuth result from the response URI, plus asynchronous queries for
 * the user id and friend ids.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Facebook;

namespace Telnezo.Services.FacebookService
{
    public interface IFacebookService
    {
        string AccessToken { get; }

        DateTime Expires { get; }

        bool IsExpired { get; }

        void Reset();

        FacebookOAuthResult ObtainAccessToken(Uri responseUri, bool saveAccessToken);

        Uri GetFacebookLoginUrl(string appId, string extendedPermissions);

        Task<IDictionary<string, object>> Query(string query, object parameters = null);

        Task<string> GetUserId();

        Task<IList<string>> GetFriendsId(IDictionary<string, object> parameters = null);
    }
}
