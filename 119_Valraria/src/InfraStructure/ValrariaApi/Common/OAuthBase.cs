/*
 * Holds the shared constants for signing requests with OAuth 1.0 and HMAC-SHA1. These are the
 * consumer credentials, the service's token, API and stats addresses, and the "name={0}" parameter
 * templates for the OAuth and xAuth fields. Members are protected, so only derived classes read
 * them.
 */
using System;
using Valraria.Client.Helpers;

namespace Valraria.InfraStructure.ValrariaApi.Common
{
    public class OAuthBase
    {
        #region Private Members

        protected const string ConsumerSecret = "YOUR_CONSUMER_SECRET";
        protected const string ConsumerKey = "YOUR_CONSUMER_KEY";
        protected const string OauthSignatureType = "HMAC-SHA1";
        protected const string Version = "1.0";
        // The service's addresses; the setting VALRARIA_SERVER stands for the service's host (ServiceAddress).
        protected static string OauthAccessTokenUrl { get { return ServiceAddress.Map("https://valraria.com/oauth/access_token"); } }
        protected static string OauthBaseUrl { get { return ServiceAddress.Map("http://valraria.com/api/rest/v2/"); } }
        protected static string OauthStatUrl { get { return ServiceAddress.Map("http://valraria.com/stats/mobile"); } }

        protected const string OAuthConsumerKeyKey = "oauth_consumer_key={0}";
        /// <summary>
        /// Unlike the other key templates, this one has no "={0}" placeholder and is a bare
        /// parameter name.
        /// </summary>
        protected const string OAuthCallbackKey = "oauth_callback";
        protected const string OAuthVersionKey = "oauth_version={0}";
        protected const string OAuthSignatureMethodKey = "oauth_signature_method={0}";
        protected const string OAuthSignatureKey = "oauth_signature={0}";
        protected const string OAuthTimestampKey = "oauth_timestamp={0}";
        protected const string OAuthNonceKey = "oauth_nonce={0}";
        protected const string OAuthTokenKey = "oauth_token={0}";
        protected const string OAuthValrariaMethodKey = "method={0}";

        protected const string XAuthModeKey = "x_auth_mode={0}";
        protected const string XAuthUsernameKey = "x_auth_username={0}";
        protected const string XAuthPasswordKey = "x_auth_password={0}";
        protected const string XAuthEmailKey = "x_auth_email={0}";
        protected const string XAuthDisplayNameKey = "x_auth_display_name={0}";
        protected const string XAuthPermissionKey = "x_auth_permission={0}";

        /// <summary>
        /// Value for x_auth_mode; client_auth is the xAuth mode in which the client exchanges a
        /// username and password directly for an access token.
        /// </summary>
        protected const string XAuthModeValue = "client_auth";
        #endregion

        protected const int NonceSize = 10;
    }
}
