/*
 * Builds the request URL for registering a new user from an email, password, display name and
 * permission level. It is sent as a signed GET of message type Other.
 */
using System.Collections.Generic;
using Valraria.Constants;
using Valraria.InfraStructure.Utilities;
using Valraria.InfraStructure.Utilities.Enum;
using Valraria.Resources.Localization;

namespace Valraria.InfraStructure.ValrariaApi.Activities
{
    public class RegistrationMethods
    {
        #region Create Request Url Methods

        private const string registerMethod = "valraria.auth.registerNewUser";

        /// <summary>
        /// These format templates have their {0} filled later with the escaped value. They also
        /// serve as dictionary keys, so each can appear only once.
        /// </summary>
        private const string requestPassword = "password={0}";
        private const string requestEmail = "email={0}";
        private const string requestPermission = "permission={0}";
        private const string requestDisplayName = "display_name={0}";

        /// <summary>
        /// If email, password or displayName is null or empty, fail is set and the localized signup
        /// error text is returned in place of a URL, so callers must check fail first. The
        /// permission is sent as its enum member name, for example "delete" for
        /// PermissionLevel.delete.
        /// </summary>
        public static string GetRegisterNewUserUrl(out bool fail, string email, string password, string displayName, PermissionLevel permission)
        {


            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password) || string.IsNullOrEmpty(displayName) || string.IsNullOrEmpty(permission.ToString()))
            {
                fail = true;
                return AppResources.ERROR_SIGNUP_MESSAGE;
            }
            fail = false;


            Dictionary<string, string> parameterDictionary = new Dictionary<string, string>
                                                 {
                                                     {"api_method", registerMethod},
                                                     {requestEmail, email},
                                                     {requestPassword, password},
                                                     {requestDisplayName, displayName},
                                                     {requestPermission, permission.ToString()},
                                                     {"format={0}", GlobalConstants.ResponseFormatContentType},
                                                 };
            return BuildRequestUrl.GetRequestUrl(parameterDictionary, OAuthMessageType.Other, "GET");
        }

        #endregion


    }
}
