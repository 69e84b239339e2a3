/*
 * Requests a user's details from User/Details as a GET, or returns the address for the same call,
 * yielding an EntityResultV3<UserV3>. Both methods copy the UserDetailsRequest fields into a Query
 * through format: the user id, four include flags, six page size and index pairs, and the shared
 * client and device fields. They then run the Query through api.AppendDefaultParameters. Details
 * awaits api.InvokeRemoteMethod and maps the status code to a result or an exception;
 * GetUrlForDetails passes the Query to api.GetUrl.
 */
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using Raldavan.Common.REST;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
 
namespace DraneNo.ApiV3
{
    public partial class UserAPI
    {
        /// <summary>
        /// Returns the details for a user
        /// </summary>
        public async Task<EntityResultV3<UserV3>> Details(UserDetailsRequest req = null)
        {

            // A null request leaves the Query empty, so the call carries no user id and no paging
            // values of its own.
            Query query = new Query();
            if (req != null)
            {
                query["userid"] = format(req.UserId);
                // Paging comes in size and index pairs for six sections. The followed lists and
                // the activity stream have no include key, while followers, followed users, owned
                // lists and the feed each have one; every pair is copied whatever the flags hold.
                query["followedlistpagesize"] = format(req.FollowedListPageSize);
                query["followedlistpageindex"] = format(req.FollowedListPageIndex);
                query["includefollowers"] = format(req.IncludeFollowers);
                query["followerspagesize"] = format(req.FollowersPageSize);
                query["followerspageindex"] = format(req.FollowersPageIndex);
                query["includefollowedusers"] = format(req.IncludeFollowedUsers);
                query["followeduserspagesize"] = format(req.FollowedUsersPageSize);
                query["followeduserspageindex"] = format(req.FollowedUsersPageIndex);
                query["includeowned"] = format(req.IncludeOwned);
                query["ownedlistpagesize"] = format(req.OwnedListPageSize);
                query["ownedlistpageindex"] = format(req.OwnedListPageIndex);
                query["activitystreampageindex"] = format(req.ActivityStreamPageIndex);
                query["activitystreampagesize"] = format(req.ActivityStreamPageSize);
                query["includefeed"] = format(req.IncludeFeed);
                query["userfeedpageindex"] = format(req.UserFeedPageIndex);
                query["userfeedpagesize"] = format(req.UserFeedPageSize);
                // From token to clientappid the keys match the client and device set sent by the
                // other User calls.
                query["token"] = format(req.Token);
                query["uniqueid"] = format(req.UniqueId);
                query["countrycode"] = format(req.CountryCode);
                query["osversion"] = format(req.OsVersion);
                query["clientversion"] = format(req.ClientVersion);
                query["currentuiculture"] = format(req.CurrentUICulture);
                query["currentculture"] = format(req.CurrentCulture);
                query["schemaversion"] = format(req.SchemaVersion);
                query["format"] = format(req.Format);
                query["networkinterfacetype"] = format(req.NetworkInterfaceType);
                query["screenpixelheight"] = format(req.ScreenPixelHeight);
                query["screenpixelwidth"] = format(req.ScreenPixelWidth);
                query["statistics"] = format(req.Statistics);
                query["nocache"] = format(req.NoCache);
                query["companionapp"] = format(req.CompanionApp);
                query["previewmode"] = format(req.PreviewMode);
                query["deviceid"] = format(req.DeviceId);
                query["region"] = format(req.Region);
                query["devicetype"] = format(req.DeviceType);
                query["platformfilter"] = format(req.PlatformFilter);
                query["clientplatform"] = format(req.ClientPlatform);
                query["clientappid"] = format(req.ClientAppId);
            }
             

            // Only the format and compressed lookups below read this dictionary; the request
            // itself is made with query.
            Dictionary<string, string> parsedQuery = api.AppendDefaultParameters(query);

            string str_format;
            // An unknown format name makes Enum.Parse throw ArgumentException, which is caught
            // here, so a bad value does not stop the call; casing is ignored.
            if (parsedQuery.TryGetValue("format", out str_format))
            {
                try
                {
                    DraneNo.WindowsPhone8.Model.REST.DataFormat eFormat = (DraneNo.WindowsPhone8.Model.REST.DataFormat)
                            Enum.Parse(typeof(DraneNo.WindowsPhone8.Model.REST.DataFormat), str_format, true);
                }
                catch (ArgumentException)
                {
                }
            }

            string str_compressed;
            // Text other than true or false in any casing, for example yes, leaves bCompressed at
            // false.
            if (parsedQuery.TryGetValue("compressed", out str_compressed))
            {
                bool bCompressed = false;
                bool.TryParse(str_compressed, out bCompressed);
            }

            // Sent as GET; a body returned with an accepted status is read as
            // EntityResultV3<UserV3>.
            Raldavan.Common.REST.ApiResult apiResult = await this.api.InvokeRemoteMethod("User/Details", query, "GET");
            // A 401 or 404 reply is deserialised and returned like a 200, so callers must check
            // the result; a 302 or 500 reply is thrown through apiResult.Exception().
            if (
                (apiResult.httpStatusCode >= 100 && apiResult.httpStatusCode < 300)
                ||
                (apiResult.httpStatusCode >= 400 && apiResult.httpStatusCode < 500)
            )
                return apiResult.JsonResult<EntityResultV3<UserV3>>();

            else
                throw apiResult.Exception();
        }




        /// <summary>
        /// Returns the endpoint URL for Details
        /// </summary>
        public string GetUrlForDetails(UserDetailsRequest req = null)
        {

            // This address carries includefollowers, includefollowedusers, includeowned and
            // includefeed, so it carries the paging values together with the include flags.
            Query query = new Query();
            // These keys mirror Details one for one, so a field added to one method has to be
            // added to the other for the address to match the call.
            if (req != null)
            {
                query["userid"] = format(req.UserId);
                query["followedlistpagesize"] = format(req.FollowedListPageSize);
                query["followedlistpageindex"] = format(req.FollowedListPageIndex);
                query["includefollowers"] = format(req.IncludeFollowers);
                query["followerspagesize"] = format(req.FollowersPageSize);
                query["followerspageindex"] = format(req.FollowersPageIndex);
                query["includefollowedusers"] = format(req.IncludeFollowedUsers);
                query["followeduserspagesize"] = format(req.FollowedUsersPageSize);
                query["followeduserspageindex"] = format(req.FollowedUsersPageIndex);
                query["includeowned"] = format(req.IncludeOwned);
                query["ownedlistpagesize"] = format(req.OwnedListPageSize);
                query["ownedlistpageindex"] = format(req.OwnedListPageIndex);
                query["activitystreampageindex"] = format(req.ActivityStreamPageIndex);
                query["activitystreampagesize"] = format(req.ActivityStreamPageSize);
                query["includefeed"] = format(req.IncludeFeed);
                query["userfeedpageindex"] = format(req.UserFeedPageIndex);
                query["userfeedpagesize"] = format(req.UserFeedPageSize);
                query["token"] = format(req.Token);
                query["uniqueid"] = format(req.UniqueId);
                query["countrycode"] = format(req.CountryCode);
                query["osversion"] = format(req.OsVersion);
                query["clientversion"] = format(req.ClientVersion);
                query["currentuiculture"] = format(req.CurrentUICulture);
                query["currentculture"] = format(req.CurrentCulture);
                query["schemaversion"] = format(req.SchemaVersion);
                query["format"] = format(req.Format);
                query["networkinterfacetype"] = format(req.NetworkInterfaceType);
                query["screenpixelheight"] = format(req.ScreenPixelHeight);
                query["screenpixelwidth"] = format(req.ScreenPixelWidth);
                query["statistics"] = format(req.Statistics);
                query["nocache"] = format(req.NoCache);
                query["companionapp"] = format(req.CompanionApp);
                query["previewmode"] = format(req.PreviewMode);
                query["deviceid"] = format(req.DeviceId);
                query["region"] = format(req.Region);
                query["devicetype"] = format(req.DeviceType);
                query["platformfilter"] = format(req.PlatformFilter);
                query["clientplatform"] = format(req.ClientPlatform);
                query["clientappid"] = format(req.ClientAppId);
            }

            // The lookups below read the dictionary but never touch query, so the address depends
            // only on the copied fields and on api.GetUrl.
            Dictionary<string, string> parsedQuery = api.AppendDefaultParameters(query);

            string str_format;
            if (parsedQuery.TryGetValue("format", out str_format))
            {
                try
                {
                    DraneNo.WindowsPhone8.Model.REST.DataFormat eFormat = (DraneNo.WindowsPhone8.Model.REST.DataFormat)
                            Enum.Parse(typeof(DraneNo.WindowsPhone8.Model.REST.DataFormat), str_format, true);
                }
                catch (ArgumentException)
                {
                }
            }

            string str_compressed;
            if (parsedQuery.TryGetValue("compressed", out str_compressed))
            {
                bool bCompressed = false;
                bool.TryParse(str_compressed, out bCompressed);
            }

            // The address uses the same User/Details path that Details invokes; no verb is
            // involved here.
            string url = api.GetUrl("User/Details", query);
            return url;
        }
    }
}
