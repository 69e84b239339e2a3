using System;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using velneNex.Umbrella;
using Valraria.Client.Contracts;
using Valraria.Constants;
using Valraria.InfraStructure.Utilities.Settings;

namespace Valraria.InfraStructure
{
    /// <summary>
    /// The service's access token reply, "oauth_token=T&amp;oauth_token_secret=S": the token and its
    /// secret go to the user settings (which sign the app's requests) and to the application
    /// settings (which sign the tiles' requests, also from the agent).
    /// </summary>
    public static class Token
    {
        public static bool ParseAndStoreTokens(string response)
        {
            var fields = response.Trim().Split('&');
            var token = ValueOf(fields, GlobalConstants.OAuthToken);
            var secret = ValueOf(fields, GlobalConstants.OAuthTokenSecret);
            if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(secret))
            {
                return false;
            }

            UserSettings.Instance.OauthToken = token;
            UserSettings.Instance.TokenSecret = secret;

            var appSettings = ServiceLocator.Current.GetInstance<IApplicationSettings>();
            appSettings
                .SetAuthentificationToken(token)
                .SelectValue(_ => appSettings.SetAuthentificationTokenSecret(secret))
                .Subscribe(_ => { }, err => { });
            return true;
        }

        private static string ValueOf(string[] fields, string prefix)
        {
            var field = fields.FirstOrDefault(f => f.StartsWith(prefix, StringComparison.Ordinal));
            return field == null ? null : Uri.UnescapeDataString(field.Substring(prefix.Length));
        }
    }
}
