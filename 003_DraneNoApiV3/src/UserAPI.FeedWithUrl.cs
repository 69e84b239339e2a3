/*
 * Fetches a user's activity feed from User/Feed as a GET and returns a MyFeedResult, or returns
 * the address of that call. Both methods copy UserFeedRequestV3 fields into a Query through
 * format: index paging, two tokens, the pregenerated flag and the shared client and device fields.
 * They then call api.AppendDefaultParameters. Feed awaits api.InvokeRemoteMethod and maps the
 * status code to a parsed result or a thrown exception; GetUrlForFeed passes the Query to
 * api.GetUrl.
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
        /// Returns the activity feed for a user
        /// </summary>
        public async Task<MyFeedResult> Feed(UserFeedRequestV3 req = null)
        {

            // A null request leaves the Query empty, so no page, user or token values are sent.
            Query query = new Query();
            if (req != null)
            {
                // pageindex, pagesize, querytoken, continuationtoken and pregenerated are all
                // copied side by side. This method does not choose between paging by index and by
                // token; it sends whatever the request holds.
                query["pageindex"] = format(req.PageIndex);
                query["pagesize"] = format(req.PageSize);
                query["userid"] = format(req.UserId);
                query["querytoken"] = format(req.QueryToken);
                query["continuationtoken"] = format(req.ContinuationToken);
                query["pregenerated"] = format(req.Pregenerated);
                // From token on, the keys are the same client and device set used by Delete,
                // Details and Edit.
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
             

            // This dictionary feeds only the two lookups below; query is what InvokeRemoteMethod
            // receives.
            Dictionary<string, string> parsedQuery = api.AppendDefaultParameters(query);

            string str_format;
            // Case is ignored when matching a DataFormat name; an unmatched value throws
            // ArgumentException, which is caught so the feed is still requested.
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
            // Any text other than true or false in some casing leaves bCompressed false.
            if (parsedQuery.TryGetValue("compressed", out str_compressed))
            {
                bool bCompressed = false;
                bool.TryParse(str_compressed, out bCompressed);
            }

            // Sent as GET; an accepted reply is read as MyFeedResult.
            Raldavan.Common.REST.ApiResult apiResult = await this.api.InvokeRemoteMethod("User/Feed", query, "GET");
            // A 404 reply, like a 200, is parsed into MyFeedResult and returned, so an empty or
            // error result reaches the caller. A 304 or 500 reply is thrown through
            // apiResult.Exception().
            if (
                (apiResult.httpStatusCode >= 100 && apiResult.httpStatusCode < 300)
                ||
                (apiResult.httpStatusCode >= 400 && apiResult.httpStatusCode < 500)
            )
                return apiResult.JsonResult<MyFeedResult>();

            else
                throw apiResult.Exception();
        }




        /// <summary>
        /// Returns the endpoint URL for Feed
        /// </summary>
        public string GetUrlForFeed(UserFeedRequestV3 req = null)
        {

            Query query = new Query();
            // With a null request the address is built from an empty Query.
            if (req != null)
            {
                // The same keys as Feed, in the same order, so the address matches the call as
                // long as both lists are changed together.
                query["pageindex"] = format(req.PageIndex);
                query["pagesize"] = format(req.PageSize);
                query["userid"] = format(req.UserId);
                query["querytoken"] = format(req.QueryToken);
                query["continuationtoken"] = format(req.ContinuationToken);
                query["pregenerated"] = format(req.Pregenerated);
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

            // api.GetUrl combines the User/Feed path with query; the GET verb that Feed uses is
            // not part of this.
            string url = api.GetUrl("User/Feed", query);
            return url;
        }
    }
}
