/*
 * Builds request URLs for several "Home" endpoints and sends the requests that fetch the new-apps
 * feed (grouped), resource strings, search suggestions and the spotlight, or that update the
 * leaderboard. Each public request method first asks its GetUrlFor… counterpart for a URL, then
 * awaits api.request with it. Each URL builder turns the optional request object into named query
 * parameters, checks the merged defaults for "format" and "compressed", and hands the endpoint
 * path and parameters to api.GetUrl. Some methods also do follow-up work after the response:
 * search suggestions are pushed into the cache state controller, and the language cache strings
 * are refreshed after resource strings arrive.
 */
using System;
using System.Threading.Tasks;
using Raldavan.Common.REST;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Modularization;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.Storage;
using DraneNo.WindowsPhone8.Model.REST;
using DraneNo.WindowsPhone8.Model.DataHelpers;

namespace DraneNo.ApiV3
{
    public partial class HomeAPI : DraneNoAPIV3Base
    {
    }

    /// <summary>
    /// These methods are appended to the partial HomeAPI class
    /// </summary>
    public partial class HomeAPI
    {
        /// <summary>
        /// Gets the Url for <see cref="NewAppsFeed"/>. Generally speaking this
        /// shouldn't be called as you'll want to use the <see cref="NewAppsFeed"/> method directly.
        /// </summary>
        /// <returns>The Url.</returns>
        public String GetUrlForNewAppsFeed(UserFeedRequestV3 req = null)
        {
            // Starts empty, so a null request yields a URL that holds only what
            // AppendDefaultParameters and GetUrl add on their own.
            var parameters = new Query();

            // Every field is copied only when a request object exists, so callers may pass null to
            // fetch the feed with default settings alone.
            if (req != null)
            {
                // Each value goes through format so that numbers, flags, enums and strings all
                // reach the query as text under a fixed lower-case key that the server reads.
                parameters["pageindex"] = format(req.PageIndex);
                parameters["pagesize"] = format(req.PageSize);
                parameters["userid"] = format(req.UserId);
                parameters["querytoken"] = format(req.QueryToken);
                parameters["continuationtoken"] = format(req.ContinuationToken);
                // The grouped feed builder below sends the same key set as this one, so a key
                // added here should be added there as well.
                parameters["pregenerated"] = format(req.Pregenerated);
                parameters["token"] = format(req.Token);
                parameters["uniqueid"] = format(req.UniqueId);
                parameters["countrycode"] = format(req.CountryCode);
                parameters["osversion"] = format(req.OsVersion);
                parameters["clientversion"] = format(req.ClientVersion);
                parameters["currentuiculture"] = format(req.CurrentUICulture);
                parameters["currentculture"] = format(req.CurrentCulture);
                parameters["schemaversion"] = format(req.SchemaVersion);
                parameters["format"] = format(req.Format);
                parameters["networkinterfacetype"] = format(req.NetworkInterfaceType);
                parameters["screenpixelheight"] = format(req.ScreenPixelHeight);
                parameters["screenpixelwidth"] = format(req.ScreenPixelWidth);
                parameters["statistics"] = format(req.Statistics);
                parameters["nocache"] = format(req.NoCache);
                parameters["companionapp"] = format(req.CompanionApp);
                parameters["previewmode"] = format(req.PreviewMode);
                parameters["deviceid"] = format(req.DeviceId);
                parameters["region"] = format(req.Region);
                parameters["devicetype"] = format(req.DeviceType);
                parameters["platformfilter"] = format(req.PlatformFilter);
                parameters["clientplatform"] = format(req.ClientPlatform);
                parameters["clientappid"] = format(req.ClientAppId);
            }

            // Reused as the out target for both TryGetValue probes below.
            String value;
            // The merged view is only read for the "format" and "compressed" checks, while the URL
            // itself is built from parameters.
            var localParameters = api.AppendDefaultParameters(parameters);
            // A format entry is read only if the merged parameters contain one, whether it came
            // from the request or the defaults.
            if (localParameters.TryGetValue("format", out value))
            {
                try
                {
                    // The true flag makes the match case-insensitive, so a name that differs from
                    // a DataFormat member only in letter case still parses; a numeric string is
                    // also accepted by Enum.Parse.
                    DataFormat f = (DataFormat)Enum.Parse(typeof(DataFormat), value, true);
                }
                catch (ArgumentException argument_exception)
                { }
            }
            // Looked up after the format check; the two probes do not depend on each other.
            if (localParameters.TryGetValue("compressed", out value))
            {
                bool compressed;
                // TryParse never throws, and any text other than a case-insensitive "true" or
                // "false" leaves compressed at false.
                bool.TryParse(value, out compressed);
            }
            // The path is relative, so GetUrl supplies the base address and the query string
            // encoding.
            return api.GetUrl("Home/NewAppsFeed", parameters);
        }



        /// <summary>
        /// Asynchronously request that the server deliver a NewAppsFeedV4.
        /// </summary>
        /// <param name="req">The configuration options for the request.</param>
        /// <returns>A Task&lt;Model.Models.NewAppsFeedV4&gt;.</returns>
        public async Task<NewAppsFeedV4> NewAppsFeedGrouped(UserFeedRequestV3 req = null)
        {
            // Builds the URL from the same request fields as the plain feed, only against the
            // grouped endpoint.
            var url = GetUrlForNewAppsFeedGrouped(req);
            // Any exception from the request leaves this await and reaches the caller; nothing
            // here catches it.
            var returnValue = await api.request<NewAppsFeedV4>(url);

            
            // A null response is passed on to the caller as null.
            if (returnValue == null) return null;
            return returnValue;
        }




        /// <summary>
        /// Gets the Url for <see cref="NewAppsFeedGrouped"/>. Generally speaking this
        /// shouldn't be called as you'll want to use the <see cref="NewAppsFeedGrouped"/> method directly.
        /// </summary>
        /// <returns>The Url.</returns>
        public String GetUrlForNewAppsFeedGrouped(UserFeedRequestV3 req = null)
        {
            // A null req leaves this empty, just as in GetUrlForNewAppsFeed.
            var parameters = new Query();

            if (req != null)
            {
                // Same keys and order as in GetUrlForNewAppsFeed; keeping the two lists in step
                // keeps both endpoints fed with the same paging and device data.
                parameters["pageindex"] = format(req.PageIndex);
                parameters["pagesize"] = format(req.PageSize);
                parameters["userid"] = format(req.UserId);
                parameters["querytoken"] = format(req.QueryToken);
                parameters["continuationtoken"] = format(req.ContinuationToken);
                parameters["pregenerated"] = format(req.Pregenerated);
                parameters["token"] = format(req.Token);
                parameters["uniqueid"] = format(req.UniqueId);
                parameters["countrycode"] = format(req.CountryCode);
                parameters["osversion"] = format(req.OsVersion);
                parameters["clientversion"] = format(req.ClientVersion);
                parameters["currentuiculture"] = format(req.CurrentUICulture);
                parameters["currentculture"] = format(req.CurrentCulture);
                parameters["schemaversion"] = format(req.SchemaVersion);
                parameters["format"] = format(req.Format);
                parameters["networkinterfacetype"] = format(req.NetworkInterfaceType);
                parameters["screenpixelheight"] = format(req.ScreenPixelHeight);
                parameters["screenpixelwidth"] = format(req.ScreenPixelWidth);
                parameters["statistics"] = format(req.Statistics);
                parameters["nocache"] = format(req.NoCache);
                parameters["companionapp"] = format(req.CompanionApp);
                parameters["previewmode"] = format(req.PreviewMode);
                parameters["deviceid"] = format(req.DeviceId);
                parameters["region"] = format(req.Region);
                parameters["devicetype"] = format(req.DeviceType);
                parameters["platformfilter"] = format(req.PlatformFilter);
                parameters["clientplatform"] = format(req.ClientPlatform);
                parameters["clientappid"] = format(req.ClientAppId);
            }

            String value;
            // As in the other builders, the merged result is read here only for the two checks
            // below.
            var localParameters = api.AppendDefaultParameters(parameters);
            if (localParameters.TryGetValue("format", out value))
            {
                try
                {
                    // A value that names no DataFormat member throws ArgumentException, and a null
                    // value throws ArgumentNullException, which derives from it, so both are
                    // swallowed and URL building goes on.
                    DataFormat f = (DataFormat)Enum.Parse(typeof(DataFormat), value, true);
                }
                catch (ArgumentException argument_exception)
                { }
            }
            if (localParameters.TryGetValue("compressed", out value))
            {
                bool compressed;
                bool.TryParse(value, out compressed);
            }
            // Only the endpoint path differs from GetUrlForNewAppsFeed.
            return api.GetUrl("Home/NewAppsFeedGrouped", parameters);
        }

        

        /// <summary>
        /// Asynchronously request that the server deliver the resource strings.
        /// </summary>
        /// <returns>A Task.</returns>
        public async Task ResourceStrings(String country = null)
        {
            // With country null the URL carries no country key at all.
            var url = GetUrlForResourceStrings(country);
            // The response body is not read here; the method only waits for the request to finish.
            await api.request(url);
            
            // Runs only after the request completes without throwing; if the await throws, the
            // language cache update is skipped and the exception reaches the caller.
            APIHelpers.UpdateLanguageCacheStrings();
        }




        /// <summary>
        /// Gets the Url for <see cref="ResourceStrings"/>. Generally speaking this
        /// shouldn't be called as you'll want to use the <see cref="ResourceStrings"/> method directly.
        /// </summary>
        /// <returns>The Url.</returns>
        public String GetUrlForResourceStrings(String country = null)
        {
            var parameters = new Query();

            // A null check only, so an empty string is still sent as a country parameter.
            if (country != null)
            {
                // The single parameter this endpoint takes from the caller.
                parameters["country"] = format(country);
            }

            String value;
            var localParameters = api.AppendDefaultParameters(parameters);
            if (localParameters.TryGetValue("format", out value))
            {
                try
                {
                    DataFormat f = (DataFormat)Enum.Parse(typeof(DataFormat), value, true);
                }
                catch (ArgumentException argument_exception)
                { }
            }
            if (localParameters.TryGetValue("compressed", out value))
            {
                bool compressed;
                bool.TryParse(value, out compressed);
            }
            // Returns the URL without sending anything; ResourceStrings does the request and the
            // cache refresh.
            return api.GetUrl("Home/ResourceStrings", parameters);
        }



        /// <summary>
        /// Asynchronously request that the server deliver an EntityResultV3&lt;SearchSuggestionsV3&gt;.
        /// </summary>
        /// <param name="req">The configuration options for the request.</param>
        /// <returns>A Task&lt;Model.Models.EntityResultV3&lt;Model.Models.SearchSuggestionsV3&gt;&gt;.</returns>
        public async Task<EntityResultV3<SearchSuggestionsV3>> SearchSuggestions(RequestBaseV3 req = null)
        {
            // The request type here is RequestBaseV3, so no paging or user fields are sent, only
            // device and client settings.
            var url = GetUrlForSearchSuggestions(req);
            var returnValue = await api.request<EntityResultV3<SearchSuggestionsV3>>(url);

            // Casting to Object lets the entities go to the state controller's Update without
            // naming their concrete type; a null response gives null here instead of a
            // NullReferenceException.
            var entities = returnValue == null ? null : returnValue.Entities as Object;


            // Skips the cache update when there is no response or the response carries no
            // entities.
            if (entities != null)
            {
                // The cache is updated before the result is returned, so code that reads the state
                // controller after the await sees the new suggestions.
                CacheController.GetStateController().Update(entities);
            }

            

            // The same response object that fed the cache is returned, including when its Entities
            // is null.
            if (returnValue == null) return null;
            return returnValue;
        }




        /// <summary>
        /// Gets the Url for <see cref="SearchSuggestions"/>. Generally speaking this
        /// shouldn't be called as you'll want to use the <see cref="SearchSuggestions"/> method directly.
        /// </summary>
        /// <returns>The Url.</returns>
        public String GetUrlForSearchSuggestions(RequestBaseV3 req = null)
        {
            // Stays empty for a null req, so defaults alone decide the query.
            var parameters = new Query();

            // The keys below are the shared device and client fields found in every builder in
            // this class, without paging, user or token keys.
            if (req != null)
            {
                // The country code comes first; the remaining keys follow in the same order as in
                // the feed builders.
                parameters["countrycode"] = format(req.CountryCode);
                parameters["osversion"] = format(req.OsVersion);
                parameters["clientversion"] = format(req.ClientVersion);
                parameters["currentuiculture"] = format(req.CurrentUICulture);
                parameters["currentculture"] = format(req.CurrentCulture);
                parameters["schemaversion"] = format(req.SchemaVersion);
                parameters["format"] = format(req.Format);
                parameters["networkinterfacetype"] = format(req.NetworkInterfaceType);
                parameters["screenpixelheight"] = format(req.ScreenPixelHeight);
                parameters["screenpixelwidth"] = format(req.ScreenPixelWidth);
                parameters["statistics"] = format(req.Statistics);
                parameters["nocache"] = format(req.NoCache);
                parameters["companionapp"] = format(req.CompanionApp);
                parameters["previewmode"] = format(req.PreviewMode);
                parameters["deviceid"] = format(req.DeviceId);
                parameters["region"] = format(req.Region);
                parameters["devicetype"] = format(req.DeviceType);
                parameters["platformfilter"] = format(req.PlatformFilter);
                parameters["clientplatform"] = format(req.ClientPlatform);
                parameters["clientappid"] = format(req.ClientAppId);
            }

            String value;
            var localParameters = api.AppendDefaultParameters(parameters);
            if (localParameters.TryGetValue("format", out value))
            {
                try
                {
                    DataFormat f = (DataFormat)Enum.Parse(typeof(DataFormat), value, true);
                }
                catch (ArgumentException argument_exception)
                { }
            }
            if (localParameters.TryGetValue("compressed", out value))
            {
                bool compressed;
                bool.TryParse(value, out compressed);
            }
            // Only the endpoint path differs from the other builders.
            return api.GetUrl("Home/SearchSuggestions", parameters);
        }



        /// <summary>
        /// Asynchronously request that the server deliver a SpotLightResultV3.
        /// </summary>
        /// <param name="req">The configuration options for the request.</param>
        /// <param name="notifyAfterBytes">If specified along with `<paramref name="notification"/>` then `<paramref name="notification"/>`
        /// will only be called after the number of bytes specified is downloaded. To track every byte specify -1. For everytime a block
        /// of data is downloaded specify 0.</param>
        /// <param name="notification">The notification callback that should be invoked according the `<paramref name="notifyAfterBytes"/>` rules.</param>
        /// <param name="chunkTimeout">The number of milliseconds to wait until the next chunk of data should
        /// be received. Network transitions can cause timeouts or changes in the data rate.</param>
        /// <returns>A Task&lt;Model.Models.SpotLightResultV3&gt;.</returns>
        public async Task<SpotLightResultV3> SpotLight(SpotlightRequestV3 req = null, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 2 * 1000)
        {
            // The progress settings are passed by name into the URL builder; with the defaults,
            // notifyAfterBytes is 0 and chunkTimeout is 2 * 1000 = 2000 milliseconds.
            var url = GetUrlForSpotLight(req, notifyAfterBytes: notifyAfterBytes, notification: notification,chunkTimeout:chunkTimeout);
            // The request itself is called with the URL alone.
            var returnValue = await api.request<SpotLightResultV3>(url);

            
            if (returnValue == null) return null;
            return returnValue;
        }




        /// <summary>
        /// Gets the Url for <see cref="SpotLight"/>. Generally speaking this
        /// shouldn't be called as you'll want to use the <see cref="SpotLight"/> method directly.
        /// </summary>
        /// <returns>The Url.</returns>
        public String GetUrlForSpotLight(SpotlightRequestV3 req = null, int notifyAfterBytes = 0, Action<long,long> notification = null, int chunkTimeout = 2 * 1000)
        {
            // An empty query for a null req, as in the other builders.
            var parameters = new Query();

            if (req != null)
            {
                // Paging keys come first, as in the feed builders.
                parameters["pageindex"] = format(req.PageIndex);
                parameters["pagesize"] = format(req.PageSize);
                // The request's Body value is sent through format as a query parameter like every
                // other field.
                parameters["body"] = format(req.Body);
                parameters["token"] = format(req.Token);
                parameters["uniqueid"] = format(req.UniqueId);
                parameters["countrycode"] = format(req.CountryCode);
                parameters["osversion"] = format(req.OsVersion);
                parameters["clientversion"] = format(req.ClientVersion);
                parameters["currentuiculture"] = format(req.CurrentUICulture);
                parameters["currentculture"] = format(req.CurrentCulture);
                parameters["schemaversion"] = format(req.SchemaVersion);
                parameters["format"] = format(req.Format);
                parameters["networkinterfacetype"] = format(req.NetworkInterfaceType);
                parameters["screenpixelheight"] = format(req.ScreenPixelHeight);
                parameters["screenpixelwidth"] = format(req.ScreenPixelWidth);
                parameters["statistics"] = format(req.Statistics);
                parameters["nocache"] = format(req.NoCache);
                parameters["companionapp"] = format(req.CompanionApp);
                parameters["previewmode"] = format(req.PreviewMode);
                parameters["deviceid"] = format(req.DeviceId);
                parameters["region"] = format(req.Region);
                parameters["devicetype"] = format(req.DeviceType);
                parameters["platformfilter"] = format(req.PlatformFilter);
                parameters["clientplatform"] = format(req.ClientPlatform);
                parameters["clientappid"] = format(req.ClientAppId);
            }

            String value;
            var localParameters = api.AppendDefaultParameters(parameters);
            if (localParameters.TryGetValue("format", out value))
            {
                try
                {
                    DataFormat f = (DataFormat)Enum.Parse(typeof(DataFormat), value, true);
                }
                catch (ArgumentException argument_exception)
                { }
            }
            if (localParameters.TryGetValue("compressed", out value))
            {
                bool compressed;
                bool.TryParse(value, out compressed);
            }
            // Returns only the URL string; the notifyAfterBytes, notification and chunkTimeout
            // arguments do not appear in what is returned.
            return api.GetUrl("Home/SpotLight", parameters);
        }



        /// <summary>
        /// Asynchronously request that the server update the leaderboard.
        /// </summary>
        /// <param name="req">The configuration options for the request.</param>
        /// <returns>A Task.</returns>
        public async Task UpdateLeaderboard(LeaderBoardRequestV3 req = null)
        {
            // Passes req, which may be null, unchanged to GetUrlForUpdateLeaderboard.
            var url = GetUrlForUpdateLeaderboard(req);
            // No result is read or returned; the task completes when the request completes, and
            // any exception from it reaches the caller.
            await api.request(url);
            
        }
    }
}
