/*
 * Builds requests for AppLists endpoints from request objects. Each method copies the request's
 * properties into a fresh Query under lowercase keys, passes that query to
 * api.AppendDefaultParameters, and reads the returned lookup for format and compressed values. It
 * then either returns an address from api.GetUrl or awaits api.ExecuteForJson and returns the
 * typed JSON result. Unfollow, UnlikeAppListItem and Unthank each have an executing form and a
 * GetUrlFor form that fill the query with the same keys. GetUrlForUndoDislikeAppListItem only
 * builds an address, and UploadListImage only executes and is the one method that attaches file
 * data and a chunk timeout.
 */
namespace DraneNo.ApiV3
{
    using DraneNo.WindowsPhone8.Model;
    using DraneNo.WindowsPhone8.Model.Models;
    using DraneNo.WindowsPhone8.Model.Models.Requests;
    using DraneNo.WindowsPhone8.Model.REST;
    using Raldavan.Common;
    using Raldavan.Common.REST;
    using System;
    using System.Threading.Tasks;

    public partial class AppListsAPI : DraneNoAPIV3Base
    {
        /// <summary>
        /// Returns the address for AppLists/UndoDislikeAppListItem without sending anything. The
        /// query carries the list, publisher and item identifiers, then the token-to-clientappid
        /// block that every method in this class sends.
        /// </summary>
        public string GetUrlForUndoDislikeAppListItem(AppListItemRequest req = null)
        {
            // Each method creates its own Query, so nothing written here carries over into another
            // call.
            var query = new Query();

            // With a null request this block is skipped, and the query reaches
            // AppendDefaultParameters with no keys from the caller.
            if (req != null)
            {
                // Every value goes through the inherited format helper before it is stored. No key
                // is written twice in this block, so the order of these assignments does not
                // decide any value.
                query["applistid"] = format(req.AppListId);
                query["publisherid"] = format(req.PublisherId);
                query["applistitemid"] = format(req.AppListItemId);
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

            // format_param stays null unless TryGetValue finds a "format" entry in the lookup
            // returned below.
            string format_param = null;
            // The checks that follow read the lookup returned here rather than query, so they see
            // the values as they stand after defaults are appended. The address at the end is
            // still built from query itself.
            var apiparameters = api.AppendDefaultParameters(query);
            
            // Without a "format" entry in the lookup the parse is skipped entirely.
            if (apiparameters.TryGetValue("format", out format_param))
            {

                try
                {
                    // Enum.Parse with ignoreCase true accepts a member name in any letter case,
                    // and it also accepts a numeric string even when no member has that value. Any
                    // other text throws ArgumentException, which the catch absorbs so address
                    // building goes on.
                    var format = (DataFormat)(Enum.Parse(typeof(DataFormat), format_param, true));
                }
                catch (ArgumentException)
                {
                    // Not part of the enum - fail silently.
                }
            }
            // Handled like format: the block runs only when the lookup holds a "compressed" entry.
            string compressed_param = null;
            if (apiparameters.TryGetValue("compressed", out compressed_param))
            {

                bool compressed;
                // Boolean.TryParse never throws. It accepts "true" or "false" in any letter case
                // with surrounding whitespace, and leaves compressed false for any other text,
                // such as "1" or "yes".
                Boolean.TryParse(compressed_param, out compressed);

            }

            // GetUrl receives the route and query, and its return value is handed straight back to
            // the caller.
            return api.GetUrl("AppLists/UndoDislikeAppListItem", query);
        }

        /// <summary>
        /// Sends AppLists/Unfollow and awaits the response as ActivityResultV3. A MultiListRequest
        /// lets several list ids travel in one call.
        /// </summary>
        public async Task<ActivityResultV3> Unfollow(MultiListRequest req = null)
        {
            var query = new Query();

            // Both the request and its AppListIds must be non-null. An empty AppListIds list adds
            // no keys.
            if (req != null && req.AppListIds != null)
            {
                for (int i = 0; i < req.AppListIds.Count; i++)
                {
                    // Each id is stored under a key indexed by its position. For AppListIds
                    // holding 12 and 40, the query gets applistids[0] = format(12) and
                    // applistids[1] = format(40).
                    query[String.Format("applistids[{0}]", i)] = format(req.AppListIds[i]);
                }
            }

            // This is tested again on its own because the earlier test also required AppListIds. A
            // request whose AppListIds is null still sends every field below.
            if (req != null)
            {
                // Only the two Unfollow methods put a debug key into the query.
                query["debug"] = format(req.Debug);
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

            string format_param = null;
            // The ids and fields above are already in query when the defaults are appended, so the
            // lookup read next reflects both.
            var apiparameters = api.AppendDefaultParameters(query);
            

            if (apiparameters.TryGetValue("format", out format_param))
            {

                try
                {
                    // A format text that is no DataFormat member ends in the catch below, and the
                    // request is still executed.
                    var format = (DataFormat)(Enum.Parse(typeof(DataFormat), format_param, true));
                }
                catch (ArgumentException)
                {
                    // Not part of the enum - fail silently.
                }
            }
            string compressed_param = null;
            if (apiparameters.TryGetValue("compressed", out compressed_param))
            {

                bool compressed;
                // When the text does not parse, compressed keeps the value false.
                Boolean.TryParse(compressed_param, out compressed);

            }

            // The awaited result is typed as ActivityResultV3, the same type Unthank returns.
            // UnlikeAppListItem returns BaseResultV3 instead.
            return await api.ExecuteForJson<ActivityResultV3>("AppLists/Unfollow", query);
        }

        /// <summary>
        /// Fills the same keys as Unfollow, including the indexed applistids and debug, but returns
        /// the address from api.GetUrl instead of executing the call.
        /// </summary>
        public string GetUrlForUnfollow(MultiListRequest req = null)
        {
            var query = new Query();

            // Ids are written before the other fields. Their keys all carry an index, so none of
            // them clashes with a key set later.
            if (req != null && req.AppListIds != null)
            {
                for (int i = 0; i < req.AppListIds.Count; i++)
                {
                    // Indexes start at 0 and rise by one per element, so three ids produce
                    // applistids[0] through applistids[2].
                    query[String.Format("applistids[{0}]", i)] = format(req.AppListIds[i]);
                }
            }

            if (req != null)
            {
                // From here the keys match those in Unfollow one for one.
                query["debug"] = format(req.Debug);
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

            string format_param = null;
            // Only "format" and "compressed" are read from the returned lookup below.
            var apiparameters = api.AppendDefaultParameters(query);
            

            if (apiparameters.TryGetValue("format", out format_param))
            {

                try
                {
                    // Case is ignored, so a value that differs from a member name only in letter
                    // case still parses.
                    var format = (DataFormat)(Enum.Parse(typeof(DataFormat), format_param, true));
                }
                catch (ArgumentException)
                {
                    // Not part of the enum - fail silently.
                }
            }
            string compressed_param = null;
            if (apiparameters.TryGetValue("compressed", out compressed_param))
            {

                bool compressed;
                // The same check as in Unfollow. The outcome does not reach the GetUrl call below.
                Boolean.TryParse(compressed_param, out compressed);

            }

            // The route matches the one Unfollow executes, so both methods address the same
            // endpoint.
            return api.GetUrl("AppLists/Unfollow", query);
        }

        /// <summary>
        /// Sends AppLists/UnlikeAppListItem and awaits a BaseResultV3. The query keys are the same
        /// as in GetUrlForUndoDislikeAppListItem.
        /// </summary>
        public async Task<BaseResultV3> UnlikeAppListItem(AppListItemRequest req = null)
        {
            var query = new Query();

            if (req != null)
            {
                // The list, publisher and item ids come first. Because each key is distinct,
                // moving these lines would not change the query contents.
                query["applistid"] = format(req.AppListId);
                query["publisherid"] = format(req.PublisherId);
                query["applistitemid"] = format(req.AppListItemId);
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

            string format_param = null;
            // A null request reaches this call with an empty query, exactly as in the methods
            // above.
            var apiparameters = api.AppendDefaultParameters(query);
            

            if (apiparameters.TryGetValue("format", out format_param))
            {

                try
                {
                    // A parse failure does not stop the request, because the ArgumentException is
                    // caught right here.
                    var format = (DataFormat)(Enum.Parse(typeof(DataFormat), format_param, true));
                }
                catch (ArgumentException)
                {
                    // Not part of the enum - fail silently.
                }
            }
            string compressed_param = null;
            if (apiparameters.TryGetValue("compressed", out compressed_param))
            {

                bool compressed;
                // TryParse tolerates a missing or odd value, so no exception comes from this step.
                Boolean.TryParse(compressed_param, out compressed);

            }

            // ExecuteForJson is awaited, so the calling code receives the parsed BaseResultV3 once
            // the call completes.
            return await api.ExecuteForJson<BaseResultV3>("AppLists/UnlikeAppListItem", query);
        }

        /// <summary>
        /// Builds the same query as UnlikeAppListItem and returns only the address for
        /// AppLists/UnlikeAppListItem.
        /// </summary>
        public string GetUrlForUnlikeAppListItem(AppListItemRequest req = null)
        {
            var query = new Query();

            if (req != null)
            {
                // These three identifiers are the keys that set the item methods apart from the
                // list-level methods such as Unthank.
                query["applistid"] = format(req.AppListId);
                query["publisherid"] = format(req.PublisherId);
                query["applistitemid"] = format(req.AppListItemId);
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

            string format_param = null;
            // The defaults are appended only after every request field is in place, so the lookup
            // read next reflects both.
            var apiparameters = api.AppendDefaultParameters(query);
            

            if (apiparameters.TryGetValue("format", out format_param))
            {

                try
                {
                    // Parsing is case-insensitive here, as in the other methods.
                    var format = (DataFormat)(Enum.Parse(typeof(DataFormat), format_param, true));
                }
                catch (ArgumentException)
                {
                    // Not part of the enum - fail silently.
                }
            }
            string compressed_param = null;
            if (apiparameters.TryGetValue("compressed", out compressed_param))
            {

                bool compressed;
                Boolean.TryParse(compressed_param, out compressed);

            }

            // The address comes from query plus the route, and no request is sent.
            return api.GetUrl("AppLists/UnlikeAppListItem", query);
        }

        /// <summary>
        /// Sends AppLists/Unthank for a single list and awaits an ActivityResultV3. A ListRequest
        /// adds only applistid ahead of the shared client fields, with no publisher or item keys.
        /// </summary>
        public async Task<ActivityResultV3> Unthank(ListRequest req = null)
        {
            var query = new Query();

            if (req != null)
            {
                // applistid is the only target key. Unlike Unfollow, there is no indexed list of
                // ids here.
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

            string format_param = null;
            // A null ListRequest leaves query empty before this call.
            var apiparameters = api.AppendDefaultParameters(query);
            

            if (apiparameters.TryGetValue("format", out format_param))
            {

                try
                {
                    // An unknown format name raises ArgumentException, which the catch absorbs.
                    var format = (DataFormat)(Enum.Parse(typeof(DataFormat), format_param, true));
                }
                catch (ArgumentException)
                {
                    // Not part of the enum - fail silently.
                }
            }
            string compressed_param = null;
            if (apiparameters.TryGetValue("compressed", out compressed_param))
            {

                bool compressed;
                // Text other than "true" or "false" leaves compressed at false.
                Boolean.TryParse(compressed_param, out compressed);

            }

            // The route and result type match Unthank's GetUrl partner below, which builds the
            // same query.
            return await api.ExecuteForJson<ActivityResultV3>("AppLists/Unthank", query);
        }

        /// <summary>
        /// Returns the address for AppLists/Unthank, built from the same keys as Unthank, without
        /// executing it.
        /// </summary>
        public string GetUrlForUnthank(ListRequest req = null)
        {
            var query = new Query();

            if (req != null)
            {
                // The same single applistid key as in Unthank.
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

            string format_param = null;
            // Called at the same point as in Unthank, after all request fields are set.
            var apiparameters = api.AppendDefaultParameters(query);
            

            if (apiparameters.TryGetValue("format", out format_param))
            {

                try
                {
                    // The catch keeps an unrecognized format from stopping address building.
                    var format = (DataFormat)(Enum.Parse(typeof(DataFormat), format_param, true));
                }
                catch (ArgumentException)
                {
                    // Not part of the enum - fail silently.
                }
            }
            string compressed_param = null;
            if (apiparameters.TryGetValue("compressed", out compressed_param))
            {

                bool compressed;
                Boolean.TryParse(compressed_param, out compressed);

            }

            // Only the address is returned, and nothing is sent to the endpoint.
            return api.GetUrl("AppLists/Unthank", query);
        }

        /// <summary>
        /// Uploads a list image and awaits an EntityChangedResultV3 wrapping AppListV3.
        /// notifyAfterBytes and notification are handed to the Upload as its NotificationInterval
        /// and Notify callback, and chunkTimeout goes to the query's ChunkRequestTimeout.
        /// </summary>
        public async Task<EntityChangedResultV3<AppListV3>> UploadListImage(UploadListImageRequest req = null, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 2000)
        {
            var query = new Query();

            // Both the indexed applistids keys and the single applistid key below are sent when
            // the request sets both.
            if (req != null && req.AppListIds != null)
            {
                for (int i = 0; i < req.AppListIds.Count; i++)
                {
                    // The index comes from the list position, so for ids 5, 8 and 13 the keys run
                    // from applistids[0] to applistids[2].
                    query[String.Format("applistids[{0}]", i)] = format(req.AppListIds[i]);
                }
            }

            if (req != null)
            {
                query["applistid"] = format(req.AppListId);
                // bgimagefilename, bgimageexists and deleteimage are sent as query values, apart
                // from the file data attached further down.
                query["bgimagefilename"] = format(req.BgImageFileName);
                query["bgimageexists"] = format(req.BgImageExists);
                query["deleteimage"] = format(req.DeleteImage);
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
                
                // The image bytes and file name are attached under "bgimagedata", along with the
                // progress settings from the caller. Each call builds a fresh Query, so this Add
                // runs at most once per query.
                query.Files.Add("bgimagedata", new Upload(req.BgImageData, req.FileName) { NotificationInterval = notifyAfterBytes, Notify = notification });
                // This is set only inside the non-null branch, so a null request leaves
                // ChunkRequestTimeout at whatever Query holds by default.
                query.ChunkRequestTimeout = chunkTimeout;
                
            }

            string format_param = null;
            // The attached file and timeout are already on query when the defaults are appended.
            var apiparameters = api.AppendDefaultParameters(query);
            

            if (apiparameters.TryGetValue("format", out format_param))
            {

                try
                {
                    // The same case-insensitive check as the other methods. A failure is caught
                    // and the upload continues.
                    var format = (DataFormat)(Enum.Parse(typeof(DataFormat), format_param, true));
                }
                catch (ArgumentException)
                {
                    // Not part of the enum - fail silently.
                }
            }
            string compressed_param = null;
            if (apiparameters.TryGetValue("compressed", out compressed_param))
            {

                bool compressed;
                // TryParse leaves compressed false for anything other than "true" or "false".
                Boolean.TryParse(compressed_param, out compressed);

            }

            // ExecuteForJson receives query with its Files entry and the chunk timeout, and the
            // awaited response is parsed as EntityChangedResultV3 of AppListV3.
            return await api.ExecuteForJson<EntityChangedResultV3<AppListV3>>("AppLists/UploadListImage", query);
        }
    }
}
