/*
 * Builds the xAuth login request from a username, password and permission level. It is sent as a
 * POST of message type Login.
 */
using System.Collections.Generic;
using Valraria.InfraStructure.Utilities;
using Valraria.InfraStructure.Utilities.Enum;

namespace Valraria.InfraStructure.ValrariaApi.Activities
{
    public class Login
    {

        #region Create Request Url Methods

        /// <summary>
        /// Returns null with fail set when the username or password is null or empty. The
        /// permission defaults to PermissionLevel.delete and is sent as its enum member name.
        /// </summary>
        public static string GetLogin(out bool fail, string username,
                                      string pw,
                                      PermissionLevel permission = PermissionLevel.delete)
        {
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(pw) || string.IsNullOrEmpty(permission.ToString()))
            {
                fail = true;
                return null;
            }
            fail = false;

            // These are plain keys rather than format templates. They match the names that the
            // Login branch of OAuth.GenericUrlBuilder reads with getValue.
            Dictionary<string, string> parameterDictionary = new Dictionary<string, string>
                                                 {
                                                     {"username", username},
                                                     {"password", pw},
                                                     {"permission", permission.ToString()}
                                                 };

            return BuildRequestUrl.GetRequestUrl(parameterDictionary, OAuthMessageType.Login, "POST");
        }

        #endregion
    }
}
