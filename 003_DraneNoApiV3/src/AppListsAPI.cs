/*
 * Builds service URLs and calls the AppLists endpoints: appending an app to a list, cover images,
 * and creating or deleting a list. Each operation is a pair of methods. The GetUrlFor method
 * copies request fields into a Query under lowercase keys, passes the query through
 * api.AppendDefaultParameters, reads the "format" and "compressed" values back, and gives the
 * query to api.GetUrl with the route "AppLists/<Operation>". The async method POSTs to that URL,
 * gets the body as a string and deserializes it into the operation's result type. All four
 * operations share the api object held by the base class and follow the same steps in the same
 * order.
 */
using System;
using System.Threading.Tasks;
using Raldavan.Common;
using Raldavan.Common.REST;
using Raldavan.Common.Service;
using DraneNo.WindowsPhone8.Model;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.REST;
using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
using DataFormatHelper = DraneNo.WindowsPhone8.Model.REST.DataFormatHelper;

namespace DraneNo.ApiV3
{
    /// <summary>This class exposes methods for accessing AppLists services.</summary>
    public partial class AppListsAPI : DraneNoAPIV3Base
    {

        #region Constructor

        /// <summary>Initializes a new instance of the <see cref="AppListsAPI">AppListsAPI</see> class,
        /// using the specified <see cref="IApi">IApi</see> object.</summary>
        /// <param name="api">The system's API object, as provided by the  application
        /// framework.</param>
        public AppListsAPI(IApi api)
            : base(api)
        {
        }

        #endregion

        #region Interface Methods

        /// <summary>Invokes an API service to execute the AppendApp method, using the specified
        /// parameters.</summary>
        /// <param name="req">APIV3 common parameters.</param>
        /// <returns>Result of appending an app to a list.</returns>
        public async Task<EntityChangedResultV3<AppListItemV3>> AppendApp(AppListOperationRequest req = null)
        {
            // The URL is built before the first await, so an exception from GetUrlForAppendApp
            // ends up in the returned Task rather than being thrown at the call site. The request
            // is sent as POST, even though every argument travels in the query string.
            string resultStr = await api.RequestAsString(GetUrlForAppendApp(req), ServiceRequestMethod.POST);
            // The raw response text goes to the base class's DeserializeResult with the
            // REST.ResponseContainer and REST.ResponseItem names. The result is typed as a change
            // result that carries the affected AppListItemV3.
            return DeserializeResult<EntityChangedResultV3<AppListItemV3>>(resultStr, REST.ResponseContainer, REST.ResponseItem);
        }

        /// <summary>Generates an URL from the inputs to the AppendApp method.</summary>
        /// <param name="req">APIV3 common parameters.</param>
        /// <returns>The URL for the specified call parameters.</returns>
        public string GetUrlForAppendApp(AppListOperationRequest req = null)
        {
            // A null req is allowed because it is the default. In that case no request field is
            // copied, and the empty query goes on to AppendDefaultParameters and GetUrl as is.
            var query = new Query();
            if(req != null)
            {
                // The first 8 keys, from applistid through url, belong to the append operation.
                // The remaining 22 keys, from token through clientappid, are the common APIV3
                // parameters, and the other three URL builders copy them with the same names in
                // the same order. Each value goes through the base class's format helper before it
                // is stored.
                query["applistid"] = format(req.AppListId);
                query["appid"] = format(req.AppId);
                query["comment"] = format(req.Comment);
                query["originalapplistitem"] = format(req.OriginalAppListItem);
                query["originalapplistid"] = format(req.OriginalAppListId);
                query["attachedwebreviewurl"] = format(req.AttachedWebReviewUrl);
                query["attachedwebreviewtitle"] = format(req.AttachedWebReviewTitle);
                query["url"] = format(req.Url);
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
            // Defaults are merged only after the request fields are set. The returned collection
            // is used only for the two checks below, and GetUrl still receives query.
            var parameters = api.AppendDefaultParameters(query);
            string parameterValue;
            if(parameters.TryGetValue("format", out parameterValue))
            {
                try
                {
                    // The match ignores case, so "json" and "JSON" parse the same way. A value
                    // that names no DataFormat member makes Enum.Parse throw ArgumentException,
                    // which is caught here, so the URL is still produced.
                    Enum.Parse(typeof(DataFormat), parameterValue, true);
                }
                catch(ArgumentException) 
                {
                    // Skip
                }
            }
            if(parameters.TryGetValue("compressed", out parameterValue))
            {
                bool parameterValueTyped;
                // TryParse never throws, so a "compressed" value that is not "true" or "false"
                // does not stop URL building.
                bool.TryParse(parameterValue, out parameterValueTyped);
            }
            // The route name is the only thing that differs between these URL builders apart from
            // the request-specific keys. Changing it points the call at another service method
            // while every query key stays the same.
            var url = api.GetUrl("AppLists/AppendApp", query);
            return url;
        }
        /// <summary>Invokes an API service to execute the CoverImages method, using the specified
        /// parameters.</summary>
        /// <param name="req">CoverImages API request.</param>
        /// <returns>The default response object.</returns>
        public async Task<BaseResultV3> CoverImages(PersonalizedRequest req = null)
        {
            // This uses the same pattern as AppendApp: the URL is built synchronously, sent by
            // POST, and the body is returned as text for deserialization.
            string resultStr = await api.RequestAsString(GetUrlForCoverImages(req), ServiceRequestMethod.POST);
            // Cover images come back as a plain BaseResultV3 with no entity payload, so callers
            // get only what the common result type carries.
            return DeserializeResult<BaseResultV3>(resultStr, REST.ResponseContainer, REST.ResponseItem);
        }

        /// <summary>Generates an URL from the inputs to the CoverImages method.</summary>
        /// <param name="req">CoverImages API request.</param>
        /// <returns>The URL for the specified call parameters.</returns>
        public string GetUrlForCoverImages(PersonalizedRequest req = null)
        {
            // A PersonalizedRequest carries only the 22 common parameters, so this query has no
            // operation-specific keys. A null request leaves the query empty.
            var query = new Query();
            if(req != null)
            {
                // The keys and their order match the common block in GetUrlForAppendApp. If a
                // common parameter is added or renamed, all four builders need the same change.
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
            // As in the other builders, defaults are merged after the request fields. The format
            // and compressed values are then read back from the merged parameters.
            var parameters = api.AppendDefaultParameters(query);
            string parameterValue;
            if(parameters.TryGetValue("format", out parameterValue))
            {
                try
                {
                    Enum.Parse(typeof(DataFormat), parameterValue, true);
                }
                catch(ArgumentException) 
                {
                    // Skip
                }
            }
            if(parameters.TryGetValue("compressed", out parameterValue))
            {
                bool parameterValueTyped;
                bool.TryParse(parameterValue, out parameterValueTyped);
            }
            // This targets the "AppLists/CoverImages" route.
            var url = api.GetUrl("AppLists/CoverImages", query);
            return url;
        }
        /// <summary>Invokes an API service to execute the Create method, using the specified
        /// parameters.</summary>
        /// <param name="req">AppLists API request.</param>
        /// <returns>The creation result.</returns>
        public async Task<CreationResultV3<AppListV3>> Create(CreateListRequest req = null)
        {
            // Creating a list goes through POST like the other operations. The result is typed as
            // CreationResultV3 over AppListV3.
            string resultStr = await api.RequestAsString(GetUrlForCreate(req), ServiceRequestMethod.POST);
            return DeserializeResult<CreationResultV3<AppListV3>>(resultStr, REST.ResponseContainer, REST.ResponseItem);
        }

        /// <summary>Generates an URL from the inputs to the Create method.</summary>
        /// <param name="req">AppLists API request.</param>
        /// <returns>The URL for the specified call parameters.</returns>
        public string GetUrlForCreate(CreateListRequest req = null)
        {
            // With a null CreateListRequest there is no title or other list data, so the service
            // receives only what the defaults supply.
            var query = new Query();
            if(req != null)
            {
                // The 7 list-description keys come first: title, description, private, language,
                // location, hashtags and platform. The common block follows them.
                query["title"] = format(req.Title);
                query["description"] = format(req.Description);
                // The "private" and "hashtags" keys are fed from the Private and HashTags
                // properties. The key names are lowercase, while the property names are mixed
                // case.
                query["private"] = format(req.Private);
                query["language"] = format(req.Language);
                query["location"] = format(req.Location);
                query["hashtags"] = format(req.HashTags);
                query["platform"] = format(req.Platform);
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
            // Defaults are merged after the list fields. The format and compressed checks below
            // follow the same pattern as in the other builders.
            var parameters = api.AppendDefaultParameters(query);
            string parameterValue;
            if(parameters.TryGetValue("format", out parameterValue))
            {
                try
                {
                    Enum.Parse(typeof(DataFormat), parameterValue, true);
                }
                catch(ArgumentException) 
                {
                    // Skip
                }
            }
            if(parameters.TryGetValue("compressed", out parameterValue))
            {
                bool parameterValueTyped;
                bool.TryParse(parameterValue, out parameterValueTyped);
            }
            // This targets the "AppLists/Create" route.
            var url = api.GetUrl("AppLists/Create", query);
            return url;
        }
        /// <summary>Invokes an API service to execute the Delete method, using the specified
        /// parameters.</summary>
        /// <param name="req">AppLists API request.</param>
        /// <returns>The delete list result.</returns>
        public async Task<EntityResultV3<AppListV3>> Delete(DeleteListRequest req = null)
        {
            // The delete result is typed as EntityResultV3 over AppListV3, not as a change result
            // like AppendApp returns.
            string resultStr = await api.RequestAsString(GetUrlForDelete(req), ServiceRequestMethod.POST);
            return DeserializeResult<EntityResultV3<AppListV3>>(resultStr, REST.ResponseContainer, REST.ResponseItem);
        }

        /// <summary>Generates an URL from the inputs to the Delete method.</summary>
        /// <param name="req">AppLists API request.</param>
        /// <returns>The URL for the specified call parameters.</returns>
        public string GetUrlForDelete(DeleteListRequest req = null)
        {
            // A null DeleteListRequest leaves out applistid as well as the common fields, so the
            // query names no list to delete.
            var query = new Query();
            if(req != null)
            {
                // applistid is the only key specific to deletion and is placed before the common
                // block. AppendApp sends a key with the same name.
                query["applistid"] = format(req.AppListId);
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
            // Defaults are merged after the request fields, as in the three builders above.
            var parameters = api.AppendDefaultParameters(query);
            string parameterValue;
            if(parameters.TryGetValue("format", out parameterValue))
            {
                try
                {
                    Enum.Parse(typeof(DataFormat), parameterValue, true);
                }
                catch(ArgumentException) 
                {
                    // Skip
                }
            }
            if(parameters.TryGetValue("compressed", out parameterValue))
            {
                bool parameterValueTyped;
                bool.TryParse(parameterValue, out parameterValueTyped);
            }
            // This targets the "AppLists/Delete" route. The query is the one filled from the
            // request.
            var url = api.GetUrl("AppLists/Delete", query);
            return url;
        }

        #endregion
    }
}
