// Stands in for the Facebook SDK's FacebookClient (plain): the login URL and the OAuth callback are handled as the SDK
// does; no Facebook service is called, so "me" answers with the local account that the access token names and other
// queries with no data.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Facebook
{
    public class FacebookClient
    {
        private readonly string accessToken;

        public FacebookClient()
        {
        }

        public FacebookClient(string accessToken)
        {
            this.accessToken = accessToken;
        }

        public event EventHandler<FacebookApiEventArgs> GetCompleted;

        public Uri GetLoginUrl(IDictionary<string, object> parameters)
        {
            string query = string.Join("&", parameters.Select(p => p.Key + "=" + Uri.EscapeDataString(Convert.ToString(p.Value))));
            return new Uri("https://www.facebook.com/dialog/oauth?" + query);
        }

        /// <summary>Reads the redirect's fragment (access_token, expires_in) or query (error_description).</summary>
        public bool TryParseOAuthCallbackUrl(Uri url, out FacebookOAuthResult result)
        {
            result = null;
            if (url == null || !url.IsAbsoluteUri || !url.AbsolutePath.EndsWith("/login_success.html", StringComparison.Ordinal))
            {
                return false;
            }
            var values = new Dictionary<string, string>();
            foreach (string pair in (url.Fragment.TrimStart('#') + "&" + url.Query.TrimStart('?')).Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0) values[pair.Substring(0, eq)] = Uri.UnescapeDataString(pair.Substring(eq + 1));
            }
            string value;
            result = new FacebookOAuthResult();
            if (values.TryGetValue("access_token", out value)) result.AccessToken = value;
            result.Expires = DateTime.Now.AddSeconds(values.TryGetValue("expires_in", out value) ? double.Parse(value) : 0);
            if (values.TryGetValue("error_description", out value)) result.ErrorDescription = value;
            return true;
        }

        public Task<object> GetTaskAsync(string path, object parameters)
        {
            object data = new Dictionary<string, object>();
            if (path == "me" && !string.IsNullOrEmpty(accessToken))
            {
                data = new Dictionary<string, object> { { "id", accessToken } };
            }
            var completed = GetCompleted;
            if (completed != null)
            {
                completed(this, new FacebookApiEventArgs(null, data));
            }
            return Task.FromResult(data);
        }
    }
}
