/*
 * Models the XML response listing a user's connected social network accounts, which XmlSerializer
 * maps onto a list of Account entries under snsAccountList. AccountType is a closed set of
 * instances, each pairing a numeric value, the short code stored in snsAppId and a display name.
 * Constructing an Account from an AccountType copies only that code. Credentials are set
 * afterwards through SetCredentials, and the expiry arrives as text that is parsed on demand.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Ixnotia.Locker.Models;
using Ixnotia.Locker.Models.Sharing;

namespace Ixnotia.Locker.Api.Sharing
{
    [XmlRoot(ElementName = "getSnsAccountsResponse", Namespace = "")]
    public class ConnectedAccounts : CustomXmlSerializable
    {
        public const string APPID_FACEBOOK = "FB";
        public const string APPID_TWITTER = "TW";
        public const string APPID_LINKEDIN = "LI";

        public ConnectedAccounts()
        {
            // Starts with an empty list so callers can add accounts without a null check.
            Accounts = new List<Account>();
        }

        [XmlArray("snsAccountList"), XmlArrayItem("snsAccount")]
        public List<Account> Accounts { get; set; }

        public sealed class AccountType
        {
            /// <summary>
            /// The private constructor limits instances to these three; Value skips 2, so it is not
            /// a position in this list.
            /// </summary>
            public static readonly AccountType Facebook = new AccountType(1, APPID_FACEBOOK, "Facebook");
            public static readonly AccountType Twitter = new AccountType(3, APPID_TWITTER, "Twitter");
            public static readonly AccountType Linkedin = new AccountType(4, APPID_LINKEDIN, "LinkedIn");

            public int Value { get; private set; }
            public string AppId { get; private set; }
            public string FullAppName { get; private set; }

            private AccountType(int value, string appId, string fullAppName)
            {
                Value = value;
                AppId = appId;
                FullAppName = fullAppName;
            }
        }

        [XmlRoot("snsAccount", Namespace = "")]
        public class Account : ISocialAccountInfo
        {
            public Account()
            {
                //intentionally empty
            }

            /// <summary>
            /// Sets only the short code, such as "TW"; ApplicationId, UserId and the other fields
            /// stay null or false until assigned.
            /// </summary>
            public Account(AccountType accountType)
            {
                ApplicationIdSNS = accountType.AppId;
            }

            /// <summary>
            /// Sets all three credential fields in one call; a null password is stored as given.
            /// </summary>
            public void SetCredentials(string userId, string password, bool passwordAlwaysRequired)
            {
                UserId = userId;
                Password = password;
                PasswordAlwaysRequired = passwordAlwaysRequired;
            }

            public string Password { get; set; }

            [XmlElement("appId")]
            public string ApplicationId { get; set; }

            [XmlElement("snsAppId")]
            public string ApplicationIdSNS { get; set; } // "FB", "TW", or "LI"

            [XmlElement("snsUserId")]
            public string UserId { get; set; }

            [XmlElement("passwordAlwaysRequired")]
            public bool PasswordAlwaysRequired { get; set; }

            /// <summary>
            /// The raw unix timestamp. Parse it with <see cref="GetExpiration"/>.
            /// </summary>
            [XmlElement("expires")]
            public string RawExpires { get; set; }

            /// <summary>
            /// Gets the expiration timestamp of this account, or null if it's not present or couldn't be parsed.
            /// </summary>
            public int? GetExpiration()
            {
                int val;
                // TryParse returns false for null, empty, non-numeric or out-of-range text, so
                // "1700000000" gives 1700000000 while "abc" or "9999999999" give null.
                if (int.TryParse(RawExpires, out val))
                    return val;

                return null;
            }
        }
    }
}
