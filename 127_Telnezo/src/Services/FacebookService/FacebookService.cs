using System;
using System.Collections.Generic;
using System.Windows;
using Facebook;
using System.Threading.Tasks;
using Telnezo.Common.ServicesDefinition.Dispatcher;
using Telnezo.Common.ServicesDefinition.IsolatedStorage;
using Telnezo.Resources;

namespace Telnezo.Services.FacebookService
{
    /// <summary>
    /// Facebook sign-in through the token flow, plus Graph queries. The token and its expiry are
    /// kept in memory and, when asked, in isolated storage.
    /// </summary>
    public class FacebookService : IFacebookService
    {
        private const string ACCESSTOKENKEY = "AccessToken";

        private const string ACCESSTOKENEXPIREKEY = "AccessTokenExpire";

        /// <summary>
        /// The dispatcher service
        /// </summary>
        private IDispatcherService dispatcherService;

        /// <summary>
        /// The storage service.
        /// </summary>
        private IIsolatedStorageService storageService;

        /// <summary>
        ///     The underlying Facebook client.
        /// </summary>
        private readonly FacebookClient facebookClient;

        /// <summary>
        ///     The access token.
        /// </summary>
        private string accessToken;

        /// <summary>
        /// The expires
        /// </summary>
        private DateTime expires;

        /// <summary>
        ///     Creates a new instance of the FacebookService class with the given storage and dispatcher services.
        /// </summary>
        public FacebookService(IIsolatedStorageService storageService, IDispatcherService dispatcherService)
        {
            this.dispatcherService = dispatcherService;
            this.storageService = storageService;
            this.facebookClient = new FacebookClient();
        }

        /// <summary>
        ///     Gets the Facebook login URL.
        /// </summary>
        /// <param name="appId">Facebook application id.</param>
        /// <param name="extendedPermissions">The extended permissions.</param>
        /// <returns>The login URL.</returns>
        public Uri GetFacebookLoginUrl(string appId, string extendedPermissions)
        {
            var parameters = new Dictionary<string, object>();

            parameters["client_id"] = appId;
            parameters["redirect_uri"] = "https://m.facebook.com/connect/login_success.html";
            // With response_type token, Facebook returns the access token in the redirect URL,
            // which ObtainAccessToken parses.
            parameters["response_type"] = "token";
            parameters["display"] = "touch";
            // Scope is left out when null or empty, so only default permissions are requested.
            if (!string.IsNullOrEmpty(extendedPermissions))
            {
                parameters["scope"] = extendedPermissions;
            }

            return facebookClient.GetLoginUrl(parameters);
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public void Reset()
        {
            accessToken = null;
            // The default DateTime has zero ticks, so nothing reloaded into it can count as
            // unexpired.
            expires = new DateTime();

            this.storageService.Remove(ACCESSTOKENKEY);
            this.storageService.Remove(ACCESSTOKENEXPIREKEY);
        }

        /// <summary>
        ///     Obtain the access token.
        /// </summary>
        /// <param name="responseUri">The URI of response.</param>
        /// <param name="saveAccessKey">Whether the token is stored.</param>
        /// <returns>The result.</returns>
        public FacebookOAuthResult ObtainAccessToken(Uri responseUri, bool saveAccessKey)
        {
            FacebookOAuthResult oAuthResult;
            // Returns null when the URI is not an OAuth callback, so intermediate login pages
            // yield null rather than an error.
            if (!facebookClient.TryParseOAuthCallbackUrl(responseUri, out oAuthResult))
            {
                return null;
            }

            if (oAuthResult.IsSuccess)
            {
                accessToken = oAuthResult.AccessToken;
                expires = oAuthResult.Expires;

                // Without saving, the token lives only in this instance's memory.
                if (saveAccessKey)
                {
                    this.storageService.Save(ACCESSTOKENKEY, accessToken);
                    // Expiry is stored as ticks. LoadTokenInfo rebuilds it with new
                    // DateTime(ticks), which does not keep the original Kind.
                    this.storageService.Save(ACCESSTOKENEXPIREKEY, expires.Ticks);
                }
            }
            else
            {
                MessageBox.Show(oAuthResult.ErrorDescription);
            }

            return oAuthResult;
        }

        /// <summary>
        /// Loads the token info.
        /// </summary>
        private void LoadTokenInfo()
        {
            accessToken = this.storageService.Load<string>(ACCESSTOKENKEY);
            // The value is the tick count saved by ObtainAccessToken.
            var utc = this.storageService.Load<long>(ACCESSTOKENEXPIREKEY);
            expires = new DateTime(utc);
        }

        /// <summary>
        ///     Gets the access token.
        /// </summary>
        public string AccessToken
        {
            get
            {
                // Reloads from storage whenever the in-memory token is null, for example after
                // Reset or before the first sign-in of this run.
                if (accessToken == null)
                {
                    this.LoadTokenInfo();
                }

                return accessToken;
            }
        }

        /// <summary>
        /// Gets the expires.
        /// </summary>
        /// <value>The expires.</value>
        public DateTime Expires
        {
            get
            {
                // Uses the same check as AccessToken so the stored expiry is loaded together with
                // the token.
                if (accessToken == null)
                {
                    this.LoadTokenInfo();
                }

                return expires;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is expired.
        /// </summary>
        /// <value><c>true</c> if this instance is expired; otherwise, <c>false</c>.</value>
        public bool IsExpired
        {
            get
            {
                // Compared with local time. A missing token counts as expired regardless of the
                // expiry.
                return AccessToken == null || DateTime.Now > Expires;
            }
        }

        /// <summary>
        ///     Does Facebook API query.
        /// </summary>
        /// <param name="query">The path.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns>The result.</returns>
        public async Task<IDictionary<string, object>> Query(string query, object parameters = null)
        {
            // The result comes from the GetCompleted handler, and the value returned by
            // GetTaskAsync is not used.
            var tcsResult = new TaskCompletionSource<IDictionary<string, object>>();

            var client = new FacebookClient(AccessToken);
            client.GetCompleted += (o, e) =>
            {
                if (e.Error != null)
                {
                    dispatcherService.CallDispatcher(() =>
                    {
                        MessageBox.Show(AppResources.FacebookLoginFailText, AppResources.FacebookLoginFailTitle, MessageBoxButton.OK);
                    });
                    // After the message is queued, the task is cancelled, so awaiting callers get
                    // a TaskCanceledException.
                    tcsResult.SetCanceled();
                    return;
                }

                var result = e.GetResultData();
                // A result that is not a dictionary yields null.
                tcsResult.SetResult(result as IDictionary<string, object>);
            };

            await client.GetTaskAsync(query, parameters);

            return await tcsResult.Task;
        }

        /// <summary>
        /// Gets the user id.
        /// </summary>
        /// <returns>The id.</returns>
        public async Task<string> GetUserId()
        {
            var result = await this.Query("me");
            return result["id"] as string;
        }

        /// <summary>
        /// Gets the friends id.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns>The ids.</returns>
        public async Task<IList<string>> GetFriendsId(IDictionary<string, object> parameters = null)
        {
            // Collects ids only from entries that have a "friend" key, then follows paging.next
            // with one recursive call per page. Later pages are appended after earlier ones.
            var ids = new List<string>();

            // Get all friends
            var result = await this.Query("me/friends", parameters);

            // Get the data
            var data = result["data"] as IList<object>;
            foreach (var item in data)
            {
                var relationship = (IDictionary<string, object>)item;

                // Check if it is a friend
                if (relationship.ContainsKey("friend"))
                {
                    ids.Add(relationship["id"] as string);
                }
            }

            // Check if there is more data
            if (result.ContainsKey("paging"))
            {
                var paging = result["paging"] as IDictionary<string, object>;
                if (paging.ContainsKey("next"))
                {
                    var nextQuery = paging["next"] as string;

                    // Only the query string of the next URL is reused. The path stays
                    // "me/friends".
                    var newparameters = this.ObtainParameters(nextQuery);

                    foreach (var nextId in await this.GetFriendsId(newparameters))
                    {
                        ids.Add(nextId);
                    }
                }
            }

            return ids;
        }

        /// <summary>
        /// Obtains the parameters.
        /// </summary>
        /// <param name="uri">The uri.</param>
        /// <returns>The parameters.</returns>
        private IDictionary<string, object> ObtainParameters(string uri)
        {
            // Returns null when the URI has no '?', so that page is requested without parameters.
            // Example: "…/me/friends?limit=25&after=X" gives limit="25" and after="X". Values are
            // URL-decoded.
            IDictionary<string, object> parameters = null;

            if (uri.Contains("?"))
            {
                parameters = new Dictionary<string, object>();
                // Only the text after the first '?' is split into pairs.
                string query = uri.Split('?')[1];
                var qParams = query.Split('&');
                foreach (string qParam in qParams)
                {
                    var p = qParam.Split('=');
                    parameters[p[0]] = Uri.UnescapeDataString(p[1]);
                }
            }

            return parameters;
        }
    }
}
