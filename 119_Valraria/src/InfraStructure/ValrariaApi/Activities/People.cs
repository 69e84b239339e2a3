/*
 * Builds the signed GET request URL for the people info call. The call is scoped to one user when
 * an id is given.
 */
using System.Collections.Generic;
using Valraria.Constants;
using Valraria.InfraStructure.Utilities;
using Valraria.InfraStructure.Utilities.Enum;

namespace Valraria.InfraStructure.ValrariaApi.Activities
{
    public class People
    {

        #region Create Request Url Methods

        private const string getInfoMethod = "valraria.people.getInfo";
        public static string GetInfoUrl(string userId = null)
        {

            Dictionary<string, string> parameterDictionary = new Dictionary<string, string>();
            parameterDictionary.Add("api_method", getInfoMethod);
            // With no userId, no user_id pair is added. The format pair is always appended last
            // before the dictionary goes to BuildRequestUrl.
            if (!string.IsNullOrEmpty(userId))
            {
                parameterDictionary.Add("user_id={0}", userId);
            }
            parameterDictionary.Add("format={0}", GlobalConstants.ResponseFormatContentType);
            return BuildRequestUrl.GetRequestUrl(parameterDictionary, OAuthMessageType.Other, "GET");
        }

        #endregion
    }
}
