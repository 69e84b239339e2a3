/*
 * Signs and assembles request URLs with OAuth 1.0 HMAC-SHA1. GenericUrlBuilder expands the
 * caller's dictionary into the full OAuth parameter set for the message type. generateSignature
 * hashes the HTTP method, the endpoint and the sorted parameters. completeUrlBuilder then appends
 * the same sorted parameters, signature included, to the endpoint chosen by the type. Keys are
 * format templates whose {0} receives the escaped value, so one sort-and-join routine serves both
 * signing and the query string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Valraria.InfraStructure.Utilities;
using Valraria.InfraStructure.Utilities.Enum;
using Valraria.InfraStructure.Utilities.Settings;

namespace Valraria.InfraStructure.ValrariaApi.Common
{
    public class OAuth : OAuthBase
    {
        /// <summary>
        /// A single shared cryptographic generator feeds every nonce.
        /// </summary>
        private static readonly RNGCryptoServiceProvider _random = new RNGCryptoServiceProvider();

        /// <summary>
        /// Login builds an xAuth access-token request from the username, password and permission
        /// entries. Statistics and Other copy every non-empty caller pair except api_method, which
        /// goes in under OAuthValrariaMethodKey, and add the stored user token. The signature entry
        /// is added last in both branches. Its value is computed before Add runs, so it covers
        /// every other parameter but not itself.
        /// </summary>
        public static string GenericUrlBuilder(Dictionary<string, string> parameters, OAuthMessageType type, String httpMethod)
        {
            try
            {
                Dictionary<string, string> parameterDictionary = new Dictionary<string, string>();
                switch (type)
                {
                    case OAuthMessageType.Login:
                        parameterDictionary.Add(XAuthModeKey, XAuthModeValue);
                        parameterDictionary.Add(XAuthUsernameKey, getValue(parameters, "username"));
                        parameterDictionary.Add(XAuthPasswordKey, getValue(parameters, "password"));
                        parameterDictionary.Add(XAuthPermissionKey, getValue(parameters, "permission"));
                        parameterDictionary.Add(OAuthConsumerKeyKey, ConsumerKey);
                        parameterDictionary.Add(OAuthNonceKey, nonceBuilder());
                        parameterDictionary.Add(OAuthSignatureMethodKey, OauthSignatureType);
                        parameterDictionary.Add(OAuthTimestampKey, timeBuilder());
                        parameterDictionary.Add(OAuthVersionKey, Version);
                        parameterDictionary.Add(OAuthSignatureKey, generateSignature(OauthAccessTokenUrl, parameterDictionary, httpMethod));
                        break;
                    case OAuthMessageType.Statistics:
                    case OAuthMessageType.Other:
                        foreach (var pair in parameters)
                        {
                            if (pair.Key != "api_method")
                            {
                                // Empty values are dropped, so optional parameters left blank
                                // reach neither the signature nor the URL.
                                if (!string.IsNullOrEmpty(pair.Value))
                                    parameterDictionary.Add(pair.Key, pair.Value);
                            }
                        }

                        var tokenSecret = UserSettings.Instance.TokenSecret;
                        var oauthToken = UserSettings.Instance.OauthToken;
                        // When no token or secret is stored, both become empty strings. The oauth
                        // token is then sent empty and the signing key ends in a bare ampersand.
                        if (string.IsNullOrEmpty(tokenSecret))
                        {
                            tokenSecret = string.Empty;
                        }
                        if (string.IsNullOrEmpty(oauthToken))
                        {
                            oauthToken = string.Empty;
                        }

                        parameterDictionary.Add(OAuthTimestampKey, timeBuilder());
                        parameterDictionary.Add(OAuthValrariaMethodKey, getValue(parameters, "api_method"));
                        parameterDictionary.Add(OAuthConsumerKeyKey, ConsumerKey);
                        parameterDictionary.Add(OAuthNonceKey, nonceBuilder());
                        parameterDictionary.Add(OAuthSignatureMethodKey, OauthSignatureType);
                        parameterDictionary.Add(OAuthTokenKey, oauthToken);
                        parameterDictionary.Add(OAuthVersionKey, Version);
                        parameterDictionary.Add(OAuthSignatureKey,
                                                generateSignature(OauthBaseUrl, parameterDictionary, httpMethod, tokenSecret));
                        break;
                }

                return completeUrlBuilder(parameterDictionary, type);
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Login goes to the access-token URL, Statistics to the statistics URL, and every other
        /// type to the base URL. The query is the same sorted string used for the signature.
        /// </summary>
        private static string completeUrlBuilder(Dictionary<string, string> arguments, OAuthMessageType type)
        {
            StringBuilder urlBuilder = null;

            switch (type)
            {
                case OAuthMessageType.Login:
                    urlBuilder = new StringBuilder(OauthAccessTokenUrl);
                    break;
                case OAuthMessageType.Statistics:
                    urlBuilder = new StringBuilder(OauthStatUrl);
                    break;
                default:
                    urlBuilder = new StringBuilder(OauthBaseUrl);
                    break;
            }

            urlBuilder.AppendFormat(CultureInfo.InvariantCulture, "?" + createURLParametersInAlphabeticalOrder(arguments));
            return urlBuilder.ToString();
        }

        /// <summary>
        /// Sorts the pairs by key, formats each key template with its escaped value, and joins them
        /// with ampersands. For example, {"per_page={0}": "30", "page={0}": "2"} gives
        /// "page=2&amp;per_page=30".
        /// </summary>
        private static string createURLParametersInAlphabeticalOrder(Dictionary<string, string> arguments)
        {
            return string.Join("&",
                               arguments.OrderBy(key => key.Key)
                                        .Select(d => string.Format(CultureInfo.InvariantCulture,
                                                                   d.Key,
                                                                   ValrariaCharactersEncoder.EscapeUriString(d.Value))));
        }

        /// <summary>
        /// The HMAC-SHA1 key is the consumer secret and the token secret joined by "&amp;". The
        /// base string is the HTTP method, the escaped endpoint and the escaped parameter string,
        /// also joined by "&amp;". Values are therefore escaped twice: once inside the parameter
        /// string and again as a whole. The Base64 hash is the signature.
        /// </summary>
        private static string generateSignature(string baseUrl, Dictionary<string, string> arguments, string httpMethod, string tokenSecret = "")
        {
            var hmacsha1 = new HMACSHA1(Encoding.UTF8.GetBytes(string.Format(CultureInfo.InvariantCulture, "{0}&{1}", ConsumerSecret, tokenSecret)));
            string parameterString = createURLParametersInAlphabeticalOrder(arguments);

            var signatureBase = new StringBuilder();
            signatureBase.AppendFormat(CultureInfo.InvariantCulture, "{0}&", httpMethod);
            signatureBase.AppendFormat(CultureInfo.InvariantCulture, ValrariaCharactersEncoder.EscapeUriString(baseUrl));
            signatureBase.AppendFormat(CultureInfo.InvariantCulture, "&{0}", ValrariaCharactersEncoder.EscapeUriString(parameterString));

            var hash = hmacsha1.ComputeHash(Encoding.UTF8.GetBytes(signatureBase.ToString()));
            return Convert.ToBase64String(hash);
        }

        private static string nonceBuilder()
        {
            // Each of ten random bytes is masked to 0..31 and shifted by 47, so it lands in
            // 47..78. These are single-byte ASCII, so UTF-8 decoding gives a ten-character nonce.
            var randomBuffer = new byte[10];
            _random.GetBytes(randomBuffer);

            var randomBytes = randomBuffer.Select(ku => (byte)((ku & 31) + 47)).ToArray();
            var result = Encoding.UTF8.GetString(randomBytes, 0, randomBytes.Length);

            return result;
        }

        private static string timeBuilder()
        {
            // Returns seconds since the Unix epoch in UTC, rounded to the nearest second. For
            // example, 100.6 seconds becomes "101".
            var ts = DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, 0));
            return Math.Round(ts.TotalSeconds).ToString(CultureInfo.InvariantCulture);
        }

        private static string getValue(Dictionary<string, string> p, String k)
        {
            // A missing key yields an empty string rather than an exception, so the missing value
            // is signed and sent as empty.
            if (p.ContainsKey(k))
                return p[k].ToString();
            return string.Empty;
        }
    }
}
