/*
 * Builds request URLs for the AppLists endpoints of the REST API, and for some of them sends a
 * POST. The endpoints cover removing an app from a list, reordering a list's items, reordering the
 * lists themselves, thanking for a list and undoing a dislike on a list item. Every method follows
 * the same path: copy the request's fields into a new Query under lowercase parameter names, pass
 * that Query to api.AppendDefaultParameters, check the returned collection for format and
 * compressed entries, then give the Query and an endpoint path to api.GetUrl. The GetUrlFor
 * methods return that URL string, while the others await api.Post with it and return the typed
 * result. No state is kept between calls, so methods can be called in any order.
 */
using System;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;

using Raldavan.Common.REST;

using DraneNo.WindowsPhone8.Model.REST;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;

namespace DraneNo.ApiV3
{
    /// <summary>
    /// This class contains all API calls for the RESTApi category called AppLists
    /// </summary>
    public partial class AppListsAPI : DraneNoAPIV3Base
    {
        /// <summary>
        /// Returns the URL for AppLists/RemoveApp without sending anything; the query names both
        /// the list item (applistitemid) and the list that holds it (applistid).
        /// </summary>
        public string GetUrlForRemoveApp(DraneNo.WindowsPhone8.Model.Models.Requests.RemoveAppRequest req = null)
        {
            // A fresh Query on each call, so parameters from an earlier call never carry over into
            // this URL.
            Query qsc = new Query();

            // All request fields are skipped together when req is null, leaving qsc with no
            // entries from the request; there is no per-field check, so a null or default property
            // is written in whatever form format() gives it.
            if (req != null)
            {
                // The endpoint-specific identifiers come first, followed by the block of client,
                // device and culture fields that every method in this class copies in the same
                // order.
                qsc["applistitemid"] = format(req.AppListItemId);
                qsc["applistid"] = format(req.AppListId);

                // Token and uniqueid are copied as they stand; nothing here checks that they are
                // present before the URL is built.
                qsc["token"] = format(req.Token);

                qsc["uniqueid"] = format(req.UniqueId);

                qsc["countrycode"] = format(req.CountryCode);

                qsc["osversion"] = format(req.OsVersion);

                qsc["clientversion"] = format(req.ClientVersion);

                qsc["currentuiculture"] = format(req.CurrentUICulture);

                qsc["currentculture"] = format(req.CurrentCulture);

                qsc["schemaversion"] = format(req.SchemaVersion);

                qsc["format"] = format(req.Format);

                qsc["networkinterfacetype"] = format(req.NetworkInterfaceType);

                qsc["screenpixelheight"] = format(req.ScreenPixelHeight);

                qsc["screenpixelwidth"] = format(req.ScreenPixelWidth);

                qsc["statistics"] = format(req.Statistics);

                qsc["nocache"] = format(req.NoCache);

                qsc["companionapp"] = format(req.CompanionApp);

                qsc["previewmode"] = format(req.PreviewMode);

                qsc["deviceid"] = format(req.DeviceId);

                qsc["region"] = format(req.Region);

                qsc["devicetype"] = format(req.DeviceType);

                qsc["platformfilter"] = format(req.PlatformFilter);

                qsc["clientplatform"] = format(req.ClientPlatform);

                qsc["clientappid"] = format(req.ClientAppId);
            }

            string _format;
            // The collection returned by AppendDefaultParameters is kept as qs, and only qs is
            // searched below, while qsc is what goes on to GetUrl.
            var qs = api.AppendDefaultParameters(qsc);

            if (qs.TryGetValue("format", out _format))
            {
                try
                {
                    // Enum.Parse with ignoreCase set to true accepts a value that differs only in
                    // letter case from a DataFormat member name. A value naming no member throws
                    // ArgumentException, which is caught so URL building continues.
                    var dataformat = (DataFormat)Enum.Parse(typeof(DataFormat), _format, true);
                }
                catch (ArgumentException) { }
            }

            string _compressed;
            if (qs.TryGetValue("compressed", out _compressed))
            {
                bool dataCompressed;
                // bool.TryParse never throws; any value other than true or false, in any casing,
                // leaves dataCompressed false.
                bool.TryParse(_compressed, out dataCompressed);
            }

            // The URL comes from the endpoint path and qsc alone; no request is sent by this
            // method.
            return api.GetUrl("AppLists/RemoveApp", qsc);
        }

        /// <summary>
        /// Posts a new item order for one app list to AppLists/ReorderItems and returns the awaited
        /// result typed as EntityResultV3&lt;AppListV3&gt;.
        /// </summary>
        public async Task<EntityResultV3<AppListV3>> ReorderItems(DraneNo.WindowsPhone8.Model.Models.Requests.ReorderListRequest req = null, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 2000)
        {
            Query qsc = new Query();

            // Item ids become indexed keys, so their order travels in the index: ItemIds [7, 3, 9]
            // gives itemids[0]=7, itemids[1]=3 and itemids[2]=9. A null req, a null ItemIds or an
            // empty list adds no itemids keys.
            if (req != null && req.ItemIds != null)
                for (int i = 0; i < req.ItemIds.Count; i++)
					qsc[string.Format("itemids[{0}]",i)] = format(req.ItemIds[i]);

            // This block runs even when ItemIds was null, so a request with no items still sends
            // the list id and client fields.
            if (req != null)
            {
                // The list is named once through applistid, and its items only through the indexed
                // keys above.
                qsc["applistid"] = format(req.AppListId);

                qsc["token"] = format(req.Token);

                qsc["uniqueid"] = format(req.UniqueId);

                qsc["countrycode"] = format(req.CountryCode);

                qsc["osversion"] = format(req.OsVersion);

                qsc["clientversion"] = format(req.ClientVersion);

                qsc["currentuiculture"] = format(req.CurrentUICulture);

                qsc["currentculture"] = format(req.CurrentCulture);

                qsc["schemaversion"] = format(req.SchemaVersion);

                qsc["format"] = format(req.Format);

                qsc["networkinterfacetype"] = format(req.NetworkInterfaceType);

                qsc["screenpixelheight"] = format(req.ScreenPixelHeight);

                qsc["screenpixelwidth"] = format(req.ScreenPixelWidth);

                qsc["statistics"] = format(req.Statistics);

                qsc["nocache"] = format(req.NoCache);

                qsc["companionapp"] = format(req.CompanionApp);

                qsc["previewmode"] = format(req.PreviewMode);

                qsc["deviceid"] = format(req.DeviceId);

                qsc["region"] = format(req.Region);

                qsc["devicetype"] = format(req.DeviceType);

                qsc["platformfilter"] = format(req.PlatformFilter);

                qsc["clientplatform"] = format(req.ClientPlatform);

                qsc["clientappid"] = format(req.ClientAppId);
            }

            string _format;
            // Defaults are appended after all request fields have been set, so the lookups below
            // see both the request values and whatever AppendDefaultParameters returns.
            var qs = api.AppendDefaultParameters(qsc);

            if (qs.TryGetValue("format", out _format))
            {
                try
                {
                    // A format value that matches no DataFormat name is swallowed here and does
                    // not stop the post.
                    var dataformat = (DataFormat)Enum.Parse(typeof(DataFormat), _format, true);
                }
                catch (ArgumentException) { }
            }

            string _compressed;
            if (qs.TryGetValue("compressed", out _compressed))
            {
                bool dataCompressed;
                bool.TryParse(_compressed, out dataCompressed);
            }

            // Post is given only the URL, so the item order and every other field travel in the
            // query string; the awaited result is returned unchanged.
            return await api.Post<EntityResultV3<AppListV3>>(  api.GetUrl("AppLists/ReorderItems", qsc) );
        }
        /// <summary>
        /// Builds the same query as ReorderItems, key for key, and returns the URL instead of
        /// posting it, so for the same req it yields the URL ReorderItems would post.
        /// </summary>
        public string GetUrlForReorderItems(DraneNo.WindowsPhone8.Model.Models.Requests.ReorderListRequest req = null, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 2000)
        {
            Query qsc = new Query();

            // Indexing is identical to ReorderItems; keeping the two loops alike is what keeps the
            // pair's URLs in step.
            if (req != null && req.ItemIds != null)
                for (int i = 0; i < req.ItemIds.Count; i++)
					qsc[string.Format("itemids[{0}]",i)] = format(req.ItemIds[i]);

            if (req != null)
            {
                // Same key order as ReorderItems, starting with applistid and then the shared
                // client block.
                qsc["applistid"] = format(req.AppListId);

                qsc["token"] = format(req.Token);

                qsc["uniqueid"] = format(req.UniqueId);

                qsc["countrycode"] = format(req.CountryCode);

                qsc["osversion"] = format(req.OsVersion);

                qsc["clientversion"] = format(req.ClientVersion);

                qsc["currentuiculture"] = format(req.CurrentUICulture);

                qsc["currentculture"] = format(req.CurrentCulture);

                qsc["schemaversion"] = format(req.SchemaVersion);

                qsc["format"] = format(req.Format);

                qsc["networkinterfacetype"] = format(req.NetworkInterfaceType);

                qsc["screenpixelheight"] = format(req.ScreenPixelHeight);

                qsc["screenpixelwidth"] = format(req.ScreenPixelWidth);

                qsc["statistics"] = format(req.Statistics);

                qsc["nocache"] = format(req.NoCache);

                qsc["companionapp"] = format(req.CompanionApp);

                qsc["previewmode"] = format(req.PreviewMode);

                qsc["deviceid"] = format(req.DeviceId);

                qsc["region"] = format(req.Region);

                qsc["devicetype"] = format(req.DeviceType);

                qsc["platformfilter"] = format(req.PlatformFilter);

                qsc["clientplatform"] = format(req.ClientPlatform);

                qsc["clientappid"] = format(req.ClientAppId);
            }

            string _format;
            // AppendDefaultParameters is called here too, so a URL built by this method goes
            // through the same steps as one that ReorderItems posts.
            var qs = api.AppendDefaultParameters(qsc);

            if (qs.TryGetValue("format", out _format))
            {
                try
                {
                    var dataformat = (DataFormat)Enum.Parse(typeof(DataFormat), _format, true);
                }
                catch (ArgumentException) { }
            }

            string _compressed;
            if (qs.TryGetValue("compressed", out _compressed))
            {
                bool dataCompressed;
                bool.TryParse(_compressed, out dataCompressed);
            }

            // Only the URL string is returned; nothing is sent to the server.
            return api.GetUrl("AppLists/ReorderItems", qsc);
        }

        /// <summary>
        /// Posts a new order of app lists to AppLists/ReorderLists and returns the awaited result
        /// typed as EntityResultV3&lt;BaseResultV3&gt;.
        /// </summary>
        public async Task<EntityResultV3<BaseResultV3>> ReorderLists(DraneNo.WindowsPhone8.Model.Models.Requests.ReorderListsRequest req = null, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 2000)
        {
            Query qsc = new Query();

            // Lists are numbered from zero in the order given: AppListIds [12, 5] becomes
            // applistids[0]=12 and applistids[1]=5. A null req or null AppListIds adds none of
            // these keys.
            if (req != null && req.AppListIds != null)
                for (int i = 0; i < req.AppListIds.Count; i++)
					qsc[string.Format("applistids[{0}]",i)] = format(req.AppListIds[i]);

            if (req != null)
            {
                // The shared block starts directly at token, because this endpoint sends no single
                // applistid or applistitemid; the lists appear only through the applistids keys.
                qsc["token"] = format(req.Token);

                qsc["uniqueid"] = format(req.UniqueId);

                qsc["countrycode"] = format(req.CountryCode);

                qsc["osversion"] = format(req.OsVersion);

                qsc["clientversion"] = format(req.ClientVersion);

                qsc["currentuiculture"] = format(req.CurrentUICulture);

                qsc["currentculture"] = format(req.CurrentCulture);

                qsc["schemaversion"] = format(req.SchemaVersion);

                qsc["format"] = format(req.Format);

                qsc["networkinterfacetype"] = format(req.NetworkInterfaceType);

                qsc["screenpixelheight"] = format(req.ScreenPixelHeight);

                qsc["screenpixelwidth"] = format(req.ScreenPixelWidth);

                qsc["statistics"] = format(req.Statistics);

                qsc["nocache"] = format(req.NoCache);

                qsc["companionapp"] = format(req.CompanionApp);

                qsc["previewmode"] = format(req.PreviewMode);

                qsc["deviceid"] = format(req.DeviceId);

                qsc["region"] = format(req.Region);

                qsc["devicetype"] = format(req.DeviceType);

                qsc["platformfilter"] = format(req.PlatformFilter);

                qsc["clientplatform"] = format(req.ClientPlatform);

                qsc["clientappid"] = format(req.ClientAppId);
            }

            string _format;
            // As in the other methods, qsc is complete before defaults are appended.
            var qs = api.AppendDefaultParameters(qsc);

            if (qs.TryGetValue("format", out _format))
            {
                try
                {
                    var dataformat = (DataFormat)Enum.Parse(typeof(DataFormat), _format, true);
                }
                catch (ArgumentException) { }
            }

            string _compressed;
            if (qs.TryGetValue("compressed", out _compressed))
            {
                bool dataCompressed;
                bool.TryParse(_compressed, out dataCompressed);
            }

            // The whole ordering goes in the query string of the posted URL; no separate body is
            // handed to Post.
            return await api.Post<EntityResultV3<BaseResultV3>>(  api.GetUrl("AppLists/ReorderLists", qsc) );
        }
        /// <summary>
        /// Mirrors ReorderLists key for key and returns the URL instead of posting it.
        /// </summary>
        public string GetUrlForReorderLists(DraneNo.WindowsPhone8.Model.Models.Requests.ReorderListsRequest req = null, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 2000)
        {
            Query qsc = new Query();

            // Same zero-based applistids numbering as ReorderLists, so both methods give the same
            // order for the same list.
            if (req != null && req.AppListIds != null)
                for (int i = 0; i < req.AppListIds.Count; i++)
					qsc[string.Format("applistids[{0}]",i)] = format(req.AppListIds[i]);

            if (req != null)
            {
                // No list or item id precedes the client block here, matching ReorderLists.
                qsc["token"] = format(req.Token);

                qsc["uniqueid"] = format(req.UniqueId);

                qsc["countrycode"] = format(req.CountryCode);

                qsc["osversion"] = format(req.OsVersion);

                qsc["clientversion"] = format(req.ClientVersion);

                qsc["currentuiculture"] = format(req.CurrentUICulture);

                qsc["currentculture"] = format(req.CurrentCulture);

                qsc["schemaversion"] = format(req.SchemaVersion);

                qsc["format"] = format(req.Format);

                qsc["networkinterfacetype"] = format(req.NetworkInterfaceType);

                qsc["screenpixelheight"] = format(req.ScreenPixelHeight);

                qsc["screenpixelwidth"] = format(req.ScreenPixelWidth);

                qsc["statistics"] = format(req.Statistics);

                qsc["nocache"] = format(req.NoCache);

                qsc["companionapp"] = format(req.CompanionApp);

                qsc["previewmode"] = format(req.PreviewMode);

                qsc["deviceid"] = format(req.DeviceId);

                qsc["region"] = format(req.Region);

                qsc["devicetype"] = format(req.DeviceType);

                qsc["platformfilter"] = format(req.PlatformFilter);

                qsc["clientplatform"] = format(req.ClientPlatform);

                qsc["clientappid"] = format(req.ClientAppId);
            }

            string _format;
            var qs = api.AppendDefaultParameters(qsc);

            if (qs.TryGetValue("format", out _format))
            {
                try
                {
                    var dataformat = (DataFormat)Enum.Parse(typeof(DataFormat), _format, true);
                }
                catch (ArgumentException) { }
            }

            string _compressed;
            if (qs.TryGetValue("compressed", out _compressed))
            {
                bool dataCompressed;
                bool.TryParse(_compressed, out dataCompressed);
            }

            // Returns the URL for AppLists/ReorderLists built from qsc.
            return api.GetUrl("AppLists/ReorderLists", qsc);
        }

        /// <summary>
        /// Posts to AppLists/Thank for the list named by AppListId and returns the awaited
        /// ActivityResultV3; it takes no parameters besides req.
        /// </summary>
        public async Task<ActivityResultV3> Thank(DraneNo.WindowsPhone8.Model.Models.Requests.ListRequest req = null)
        {
            Query qsc = new Query();

            if (req != null)
            {
                // applistid is the only endpoint-specific key; everything after it is the shared
                // client block.
                qsc["applistid"] = format(req.AppListId);

                qsc["token"] = format(req.Token);

                qsc["uniqueid"] = format(req.UniqueId);

                qsc["countrycode"] = format(req.CountryCode);

                qsc["osversion"] = format(req.OsVersion);

                qsc["clientversion"] = format(req.ClientVersion);

                qsc["currentuiculture"] = format(req.CurrentUICulture);

                qsc["currentculture"] = format(req.CurrentCulture);

                qsc["schemaversion"] = format(req.SchemaVersion);

                qsc["format"] = format(req.Format);

                qsc["networkinterfacetype"] = format(req.NetworkInterfaceType);

                qsc["screenpixelheight"] = format(req.ScreenPixelHeight);

                qsc["screenpixelwidth"] = format(req.ScreenPixelWidth);

                qsc["statistics"] = format(req.Statistics);

                qsc["nocache"] = format(req.NoCache);

                qsc["companionapp"] = format(req.CompanionApp);

                qsc["previewmode"] = format(req.PreviewMode);

                qsc["deviceid"] = format(req.DeviceId);

                qsc["region"] = format(req.Region);

                qsc["devicetype"] = format(req.DeviceType);

                qsc["platformfilter"] = format(req.PlatformFilter);

                qsc["clientplatform"] = format(req.ClientPlatform);

                qsc["clientappid"] = format(req.ClientAppId);
            }

            string _format;
            // Defaults are appended only after every request field has been copied.
            var qs = api.AppendDefaultParameters(qsc);

            if (qs.TryGetValue("format", out _format))
            {
                try
                {
                    var dataformat = (DataFormat)Enum.Parse(typeof(DataFormat), _format, true);
                }
                catch (ArgumentException) { }
            }

            string _compressed;
            if (qs.TryGetValue("compressed", out _compressed))
            {
                bool dataCompressed;
                bool.TryParse(_compressed, out dataCompressed);
            }

            // The list id and client fields reach the server only through the query string of this
            // posted URL.
            return await api.Post<ActivityResultV3>(  api.GetUrl("AppLists/Thank", qsc) );
        }
        /// <summary>
        /// Builds the same query as Thank and returns the URL without posting it.
        /// </summary>
        public string GetUrlForThank(DraneNo.WindowsPhone8.Model.Models.Requests.ListRequest req = null)
        {
            Query qsc = new Query();

            if (req != null)
            {
                // Same single applistid key as Thank, so the two methods produce matching URLs for
                // the same req.
                qsc["applistid"] = format(req.AppListId);

                qsc["token"] = format(req.Token);

                qsc["uniqueid"] = format(req.UniqueId);

                qsc["countrycode"] = format(req.CountryCode);

                qsc["osversion"] = format(req.OsVersion);

                qsc["clientversion"] = format(req.ClientVersion);

                qsc["currentuiculture"] = format(req.CurrentUICulture);

                qsc["currentculture"] = format(req.CurrentCulture);

                qsc["schemaversion"] = format(req.SchemaVersion);

                qsc["format"] = format(req.Format);

                qsc["networkinterfacetype"] = format(req.NetworkInterfaceType);

                qsc["screenpixelheight"] = format(req.ScreenPixelHeight);

                qsc["screenpixelwidth"] = format(req.ScreenPixelWidth);

                qsc["statistics"] = format(req.Statistics);

                qsc["nocache"] = format(req.NoCache);

                qsc["companionapp"] = format(req.CompanionApp);

                qsc["previewmode"] = format(req.PreviewMode);

                qsc["deviceid"] = format(req.DeviceId);

                qsc["region"] = format(req.Region);

                qsc["devicetype"] = format(req.DeviceType);

                qsc["platformfilter"] = format(req.PlatformFilter);

                qsc["clientplatform"] = format(req.ClientPlatform);

                qsc["clientappid"] = format(req.ClientAppId);
            }

            string _format;
            // Same AppendDefaultParameters step as in Thank, keeping the pair's processing alike.
            var qs = api.AppendDefaultParameters(qsc);

            if (qs.TryGetValue("format", out _format))
            {
                try
                {
                    var dataformat = (DataFormat)Enum.Parse(typeof(DataFormat), _format, true);
                }
                catch (ArgumentException) { }
            }

            string _compressed;
            if (qs.TryGetValue("compressed", out _compressed))
            {
                bool dataCompressed;
                bool.TryParse(_compressed, out dataCompressed);
            }

            // Returns the URL for AppLists/Thank; no request is made.
            return api.GetUrl("AppLists/Thank", qsc);
        }

        /// <summary>
        /// Posts to AppLists/UndoDislikeAppListItem for one list item and returns the awaited
        /// BaseResultV3.
        /// </summary>
        public async Task<BaseResultV3> UndoDislikeAppListItem(DraneNo.WindowsPhone8.Model.Models.Requests.AppListItemRequest req = null)
        {            
            // A new Query per call, as in every other method here.
            Query qsc = new Query();

            if (req != null)
            {
                // The item is identified by applistitemid alone; no applistid is sent, unlike
                // RemoveApp, which sends both.
                qsc["applistitemid"] = format(req.AppListItemId);

                qsc["token"] = format(req.Token);

                qsc["uniqueid"] = format(req.UniqueId);

                qsc["countrycode"] = format(req.CountryCode);

                qsc["osversion"] = format(req.OsVersion);

                qsc["clientversion"] = format(req.ClientVersion);

                qsc["currentuiculture"] = format(req.CurrentUICulture);

                qsc["currentculture"] = format(req.CurrentCulture);

                qsc["schemaversion"] = format(req.SchemaVersion);

                qsc["format"] = format(req.Format);

                qsc["networkinterfacetype"] = format(req.NetworkInterfaceType);

                qsc["screenpixelheight"] = format(req.ScreenPixelHeight);

                qsc["screenpixelwidth"] = format(req.ScreenPixelWidth);

                qsc["statistics"] = format(req.Statistics);

                qsc["nocache"] = format(req.NoCache);

                qsc["companionapp"] = format(req.CompanionApp);

                qsc["previewmode"] = format(req.PreviewMode);

                qsc["deviceid"] = format(req.DeviceId);

                qsc["region"] = format(req.Region);

                qsc["devicetype"] = format(req.DeviceType);

                qsc["platformfilter"] = format(req.PlatformFilter);

                qsc["clientplatform"] = format(req.ClientPlatform);

                qsc["clientappid"] = format(req.ClientAppId);
            }

            string _format;
            // Defaults are appended after the request fields, as in every other method.
            var qs = api.AppendDefaultParameters(qsc);

            if (qs.TryGetValue("format", out _format))
            {
                try
                {
                    var dataformat = (DataFormat)Enum.Parse(typeof(DataFormat), _format, true);
                }
                catch (ArgumentException) { }
            }

            string _compressed;
            if (qs.TryGetValue("compressed", out _compressed))
            {
                bool dataCompressed;
                bool.TryParse(_compressed, out dataCompressed);
            }


            // The item id and client fields go in the query string of the posted URL, and the
            // awaited result is returned as is.
            return await api.Post<BaseResultV3>(  api.GetUrl("AppLists/UndoDislikeAppListItem", qsc) );

        }
    } // class
} // namespace
