using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using velneNex.Umbrella.Web.Query;

namespace Valraria.Client.Helpers
{
    /// <summary>
    /// Signs a query as OAuth 1.0 asks: the consumer key, a nonce, the timestamp and the token join
    /// the query's parameters, and the HMAC-SHA1 of "METHOD&amp;address&amp;sorted parameters"
    /// under "consumer secret&amp;token secret" is added as oauth_signature.
    /// </summary>
    public static class OAuthSigner
    {
        public static T Sign<T>(this T query, string consumerKey, string consumerSecret, string token, string tokenSecret)
            where T : IQueryBuilder
        {
            query.UrlEncoder = Escape;
            query.Parameters["oauth_consumer_key"] = consumerKey;
            query.Parameters["oauth_nonce"] = Guid.NewGuid().ToString("N");
            query.Parameters["oauth_signature_method"] = "HMAC-SHA1";
            query.Parameters["oauth_timestamp"] = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString(CultureInfo.InvariantCulture);
            query.Parameters["oauth_version"] = "1.0";
            if (!string.IsNullOrEmpty(token))
            {
                query.Parameters["oauth_token"] = token;
            }
            query.Parameters["oauth_signature"] = Signature(query.Method, query.Uri.GetLeftPart(UriPartial.Path), query.Parameters, consumerSecret, tokenSecret);
            return query;
        }

        public static string Signature(string method, string address, IEnumerable<KeyValuePair<string, string>> parameters, string consumerSecret, string tokenSecret)
        {
            var parameterString = string.Join("&", parameters
                .Where(p => p.Key != "oauth_signature" && p.Value != null)
                .Select(p => new KeyValuePair<string, string>(Escape(p.Key), Escape(p.Value)))
                .OrderBy(p => p.Key, StringComparer.Ordinal)
                .ThenBy(p => p.Value, StringComparer.Ordinal)
                .Select(p => p.Key + "=" + p.Value));
            var signatureBase = method.ToUpperInvariant() + "&" + Escape(address) + "&" + Escape(parameterString);
            using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(Escape(consumerSecret) + "&" + Escape(tokenSecret ?? string.Empty))))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(signatureBase)));
            }
        }

        /// <summary>
        /// RFC 3986 escaping: every character but letters, digits and "-._~".
        /// </summary>
        public static string Escape(string value)
        {
            return Uri.EscapeDataString(value).Replace("!", "%21").Replace("*", "%2A").Replace("'", "%27").Replace("(", "%28").Replace(")", "%29");
        }
    }
}
