/*
 * Builds request URLs for the user-registration endpoints and sends some of them. Each GetUrlFor
 * method copies its request's properties into a new Query under lowercase keys, passes that Query
 * to api.AppendDefaultParameters, and then asks api.GetUrl to build the URL from a fixed endpoint
 * path and the same Query. The async Register methods take the same request type as their URL
 * builder, build the URL through it, and await api.GetDataAndErrorsObjectAsync to get a
 * RegisterResultV3. A null request skips all copying, so the Query reaches the api layer empty.
 */
using System;
using System.Threading.Tasks;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.REST;
using Raldavan.Common.REST;

namespace DraneNo.ApiV3
{
    public partial class UserAPI : DraneNoAPIV3Base
    {
        #region GetUrlRegister

        /// <summary>
        /// Builds the URL for the User/Register endpoint from a RegisterRequest; no async method in
        /// this part of the class sends it, so callers get only the string.
        /// </summary>
        public string GetUrlForRegister(RegisterRequest req = null)
        {
            // A fresh Query per call keeps parameters from one request out of the next call's URL.
            var dic = new Query();
            // With req null nothing is copied, so GetUrl receives an empty Query apart from
            // whatever AppendDefaultParameters does to it.
            if (req != null)
            {
                // Each property passes through format before it is stored; every key is written
                // once, and the key string is the parameter name the URL carries, so renaming a
                // key changes the request sent.
                dic["email"] = format(req.Email);
                dic["passwordhash"] = format(req.PasswordHash);
                dic["username"] = format(req.Username);
                dic["displayname"] = format(req.DisplayName);
                dic["birthdate"] = format(req.BirthDate);
                dic["gender"] = format(req.Gender);
                dic["description"] = format(req.Description);
                dic["skipdefaultlists"] = format(req.SkipDefaultLists);
                // From here to clientappid the keys match GetUrlForRegisterAnonymous one for one,
                // so a shared parameter added there usually belongs in each builder here as well.
                dic["token"] = format(req.Token);
                dic["uniqueid"] = format(req.UniqueId);
                dic["countrycode"] = format(req.CountryCode);
                dic["osversion"] = format(req.OsVersion);
                dic["clientversion"] = format(req.ClientVersion);
                dic["currentuiculture"] = format(req.CurrentUICulture);
                dic["currentculture"] = format(req.CurrentCulture);
                dic["schemaversion"] = format(req.SchemaVersion);
                // The request's own Format value is stored under "format" like any other field.
                dic["format"] = format(req.Format);
                dic["networkinterfacetype"] = format(req.NetworkInterfaceType);
                dic["screenpixelheight"] = format(req.ScreenPixelHeight);
                dic["screenpixelwidth"] = format(req.ScreenPixelWidth);
                dic["statistics"] = format(req.Statistics);
                dic["nocache"] = format(req.NoCache);
                dic["companionapp"] = format(req.CompanionApp);
                dic["previewmode"] = format(req.PreviewMode);
                dic["deviceid"] = format(req.DeviceId);
                dic["region"] = format(req.Region);
                dic["devicetype"] = format(req.DeviceType);
                dic["platformfilter"] = format(req.PlatformFilter);
                dic["clientplatform"] = format(req.ClientPlatform);
                dic["clientappid"] = format(req.ClientAppId);
            }
            string responseFormatString;
            // The same dic object handed to AppendDefaultParameters is the one later passed to
            // GetUrl.
            var defaultParameters = api.AppendDefaultParameters(dic);
            if (defaultParameters.TryGetValue("format", out responseFormatString)) {
                try {
                    var formatString = Enum.Parse(typeof(DataFormat), responseFormatString, true);
                } catch (ArgumentException) {
                    // Unrecognized format
                }
            }
            if (defaultParameters.TryGetValue("compressed", out responseFormatString)) {
                bool compressResponse;
                bool.TryParse(responseFormatString, out compressResponse);
            }
            // The verbatim path literal is joined with dic by api.GetUrl; for a null req this is
            // GetUrl("User/Register", empty Query).
            return api.GetUrl(@"User/Register", dic);
        }

        #endregion

        #region RegisterAnonymous

        /// <summary>
        /// Sends the anonymous-registration request; a null req is passed straight through to the
        /// URL builder, which then sends no request-specific parameters.
        /// </summary>
        public async Task<RegisterResultV3> RegisterAnonymous(PersonalizedRequest req = null)
        {
            // The URL is built synchronously before the awaited call starts, so an exception from
            // the builder surfaces from this awaited task.
            return await api.GetDataAndErrorsObjectAsync<RegisterResultV3>(GetUrlForRegisterAnonymous(req));
        }

        #endregion

        #region GetUrlRegisterAnonymous

        /// <summary>
        /// Builds the User/RegisterAnonymous URL from a PersonalizedRequest, which supplies only
        /// the common client and device fields.
        /// </summary>
        public string GetUrlForRegisterAnonymous(PersonalizedRequest req = null)
        {
            var dic = new Query();
            // The null check guards every property read below; a null req gives an empty Query.
            if (req != null)
            {
                // This block, from token to clientappid, is the common parameter set that every
                // builder in this file writes.
                dic["token"] = format(req.Token);
                dic["uniqueid"] = format(req.UniqueId);
                dic["countrycode"] = format(req.CountryCode);
                dic["osversion"] = format(req.OsVersion);
                dic["clientversion"] = format(req.ClientVersion);
                dic["currentuiculture"] = format(req.CurrentUICulture);
                dic["currentculture"] = format(req.CurrentCulture);
                dic["schemaversion"] = format(req.SchemaVersion);
                dic["format"] = format(req.Format);
                dic["networkinterfacetype"] = format(req.NetworkInterfaceType);
                dic["screenpixelheight"] = format(req.ScreenPixelHeight);
                dic["screenpixelwidth"] = format(req.ScreenPixelWidth);
                dic["statistics"] = format(req.Statistics);
                dic["nocache"] = format(req.NoCache);
                dic["companionapp"] = format(req.CompanionApp);
                dic["previewmode"] = format(req.PreviewMode);
                dic["deviceid"] = format(req.DeviceId);
                dic["region"] = format(req.Region);
                dic["devicetype"] = format(req.DeviceType);
                dic["platformfilter"] = format(req.PlatformFilter);
                dic["clientplatform"] = format(req.ClientPlatform);
                dic["clientappid"] = format(req.ClientAppId);
            }
            string responseFormatString;
            // Same order as the other builders: request fields are copied first, then
            // AppendDefaultParameters sees the filled Query.
            var defaultParameters = api.AppendDefaultParameters(dic);
            if (defaultParameters.TryGetValue("format", out responseFormatString)) {
                try {
                    var formatString = Enum.Parse(typeof(DataFormat), responseFormatString, true);
                } catch (ArgumentException) {
                    // Unrecognized format
                }
            }
            if (defaultParameters.TryGetValue("compressed", out responseFormatString)) {
                bool compressResponse;
                bool.TryParse(responseFormatString, out compressResponse);
            }
            // Only the endpoint path differs from the other builders once the Query is filled.
            return api.GetUrl(@"User/RegisterAnonymous", dic);
        }

        #endregion

        #region RegisterWithFacebook

        /// <summary>
        /// Sends the Facebook registration request and returns the parsed RegisterResultV3.
        /// </summary>
        public async Task<RegisterResultV3> RegisterWithFacebook(RegisterWithFacebookRequest req = null)
        {
            // GetDataAndErrorsObjectAsync takes only the finished URL, so everything the server
            // receives from req must already be in the Query built by
            // GetUrlForRegisterWithFacebook.
            return await api.GetDataAndErrorsObjectAsync<RegisterResultV3>(GetUrlForRegisterWithFacebook(req));
        }

        #endregion

        #region GetUrlRegisterWithFacebook

        /// <summary>
        /// Builds the User/RegisterWithFacebook URL; besides the common fields it carries a
        /// Facebook token, username, password hash and paging values.
        /// </summary>
        public string GetUrlForRegisterWithFacebook(RegisterWithFacebookRequest req = null)
        {
            var dic = new Query();
            if (req != null)
            {
                // These first three keys are specific to this endpoint.
                dic["facebooktoken"] = format(req.FacebookToken);
                dic["username"] = format(req.Username);
                dic["passwordhash"] = format(req.PasswordHash);
                // Paging values for followers and followed users are sent as separate size and
                // index pairs, each passed through format like the other fields.
                dic["followerspagesize"] = format(req.FollowersPageSize);
                dic["followerspageindex"] = format(req.FollowersPageIndex);
                dic["followeduserspagesize"] = format(req.FollowedUsersPageSize);
                dic["followeduserspageindex"] = format(req.FollowedUsersPageIndex);
                // From here on the keys are the common set shared with GetUrlForRegisterAnonymous.
                dic["token"] = format(req.Token);
                dic["uniqueid"] = format(req.UniqueId);
                dic["countrycode"] = format(req.CountryCode);
                dic["osversion"] = format(req.OsVersion);
                dic["clientversion"] = format(req.ClientVersion);
                dic["currentuiculture"] = format(req.CurrentUICulture);
                dic["currentculture"] = format(req.CurrentCulture);
                dic["schemaversion"] = format(req.SchemaVersion);
                dic["format"] = format(req.Format);
                dic["networkinterfacetype"] = format(req.NetworkInterfaceType);
                dic["screenpixelheight"] = format(req.ScreenPixelHeight);
                dic["screenpixelwidth"] = format(req.ScreenPixelWidth);
                dic["statistics"] = format(req.Statistics);
                dic["nocache"] = format(req.NoCache);
                dic["companionapp"] = format(req.CompanionApp);
                dic["previewmode"] = format(req.PreviewMode);
                dic["deviceid"] = format(req.DeviceId);
                dic["region"] = format(req.Region);
                dic["devicetype"] = format(req.DeviceType);
                dic["platformfilter"] = format(req.PlatformFilter);
                dic["clientplatform"] = format(req.ClientPlatform);
                dic["clientappid"] = format(req.ClientAppId);
            }
            string responseFormatString;
            // AppendDefaultParameters runs after all request fields are in place, as in the other
            // builders.
            var defaultParameters = api.AppendDefaultParameters(dic);
            if (defaultParameters.TryGetValue("format", out responseFormatString)) {
                try {
                    var formatString = Enum.Parse(typeof(DataFormat), responseFormatString, true);
                } catch (ArgumentException) {
                    // Unrecognized format
                }
            }
            if (defaultParameters.TryGetValue("compressed", out responseFormatString)) {
                bool compressResponse;
                bool.TryParse(responseFormatString, out compressResponse);
            }
            // Path literal for this builder; the Query is the same object filled above.
            return api.GetUrl(@"User/RegisterWithFacebook", dic);
        }

        #endregion

        #region RegisterWithNoA

        /// <summary>
        /// Sends the NoA registration request and awaits the RegisterResultV3 built from the
        /// response.
        /// </summary>
        public async Task<RegisterResultV3> RegisterWithNoA(RegisterWithNoARequest req = null)
        {
            // The URL comes from GetUrlForRegisterWithNoA with the same req, so both methods
            // accept a null request.
            return await api.GetDataAndErrorsObjectAsync<RegisterResultV3>(GetUrlForRegisterWithNoA(req));
        }

        #endregion

        #region GetUrlRegisterWithNoA

        /// <summary>
        /// Builds the User/RegisterWithNoA URL from the largest request type here, which combines
        /// NoA account fields, paging, the RegisterRequest profile fields and the common set.
        /// </summary>
        public string GetUrlForRegisterWithNoA(RegisterWithNoARequest req = null)
        {
            var dic = new Query();
            if (req != null)
            {
                // The noa-prefixed keys come first and appear in no other builder in this file.
                dic["noaaccountid"] = format(req.NoAAccountId);
                dic["noaemailaddress"] = format(req.NoAEmailAddress);
                dic["noatoken"] = format(req.NoAToken);
                dic["noafirstname"] = format(req.NoAFirstName);
                dic["noalastname"] = format(req.NoALastName);
                dic["noalanguage"] = format(req.NoALanguage);
                dic["noacountry"] = format(req.NoACountry);
                dic["noagender"] = format(req.NoAGender);
                dic["noasignedinusername"] = format(req.NoASignedInUserName);
                dic["noasecondarytoken"] = format(req.NoASecondaryToken);
                // Followers and followed-users paging use the same keys as the Facebook builder,
                // and this builder adds a user-feed pair.
                dic["followerspagesize"] = format(req.FollowersPageSize);
                dic["followerspageindex"] = format(req.FollowersPageIndex);
                dic["followeduserspagesize"] = format(req.FollowedUsersPageSize);
                dic["followeduserspageindex"] = format(req.FollowedUsersPageIndex);
                dic["userfeedpageindex"] = format(req.UserFeedPageIndex);
                dic["userfeedpagesize"] = format(req.UserFeedPageSize);
                // From email to skipdefaultlists the keys repeat those in GetUrlForRegister.
                dic["email"] = format(req.Email);
                dic["passwordhash"] = format(req.PasswordHash);
                dic["username"] = format(req.Username);
                dic["displayname"] = format(req.DisplayName);
                dic["birthdate"] = format(req.BirthDate);
                dic["gender"] = format(req.Gender);
                dic["description"] = format(req.Description);
                dic["skipdefaultlists"] = format(req.SkipDefaultLists);
                // The common parameter set follows, unchanged from the other builders.
                dic["token"] = format(req.Token);
                dic["uniqueid"] = format(req.UniqueId);
                dic["countrycode"] = format(req.CountryCode);
                dic["osversion"] = format(req.OsVersion);
                dic["clientversion"] = format(req.ClientVersion);
                dic["currentuiculture"] = format(req.CurrentUICulture);
                dic["currentculture"] = format(req.CurrentCulture);
                dic["schemaversion"] = format(req.SchemaVersion);
                dic["format"] = format(req.Format);
                dic["networkinterfacetype"] = format(req.NetworkInterfaceType);
                dic["screenpixelheight"] = format(req.ScreenPixelHeight);
                dic["screenpixelwidth"] = format(req.ScreenPixelWidth);
                dic["statistics"] = format(req.Statistics);
                dic["nocache"] = format(req.NoCache);
                dic["companionapp"] = format(req.CompanionApp);
                dic["previewmode"] = format(req.PreviewMode);
                dic["deviceid"] = format(req.DeviceId);
                dic["region"] = format(req.Region);
                dic["devicetype"] = format(req.DeviceType);
                dic["platformfilter"] = format(req.PlatformFilter);
                dic["clientplatform"] = format(req.ClientPlatform);
                dic["clientappid"] = format(req.ClientAppId);
            }
            string responseFormatString;
            // The filled Query is handed to AppendDefaultParameters before GetUrl, the same as in
            // each builder above.
            var defaultParameters = api.AppendDefaultParameters(dic);
            if (defaultParameters.TryGetValue("format", out responseFormatString)) {
                try {
                    var formatString = Enum.Parse(typeof(DataFormat), responseFormatString, true);
                } catch (ArgumentException) {
                    // Unrecognized format
                }
            }
            if (defaultParameters.TryGetValue("compressed", out responseFormatString)) {
                bool compressResponse;
                bool.TryParse(responseFormatString, out compressResponse);
            }
            // Returns the URL for the NoA endpoint with all fields copied above.
            return api.GetUrl(@"User/RegisterWithNoA", dic);
        }

        #endregion

        #region RegisterWithTwitter

        /// <summary>
        /// Sends the Twitter registration request, following the same pattern as the other Register
        /// methods.
        /// </summary>
        public async Task<RegisterResultV3> RegisterWithTwitter(RegisterWithTwitterRequest req = null)
        {
            // The URL is produced by GetUrlForRegisterWithTwitter from the same req and passed
            // unchanged to GetDataAndErrorsObjectAsync.
            return await api.GetDataAndErrorsObjectAsync<RegisterResultV3>(GetUrlForRegisterWithTwitter(req));
        }

        #endregion
    }
}
