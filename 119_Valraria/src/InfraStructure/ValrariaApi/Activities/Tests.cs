/*
 * Builds the signed GET request URL for the echo method. The request carries nothing beyond the
 * method name and the response format.
 */
using System.Collections.Generic;
using Valraria.Constants;
using Valraria.InfraStructure.Utilities;
using Valraria.InfraStructure.Utilities.Enum;

namespace Valraria.InfraStructure.ValrariaApi.Activities
{
    public class Tests
    {
        private const string testEcho = "valraria.test.echo";
        public static string EchoTest()
        {
            // Only two pairs are sent, so this request differs from the others in its method name
            // alone.
            Dictionary<string, string> parameterDictionary = new Dictionary<string, string>
                                                 {
                                                     {"api_method", testEcho},
                                                     {"format={0}", GlobalConstants.ResponseFormatContentType}
                                                 };
            return BuildRequestUrl.GetRequestUrl(parameterDictionary, OAuthMessageType.Other, "GET");
        }
    }
}
