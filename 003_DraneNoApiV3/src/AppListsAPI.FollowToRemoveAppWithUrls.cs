/*
 * Builds query strings for a group of app-list server endpoints and either posts them to get a
 * typed result or returns the URL that would be called. Each method copies the request object's
 * fields into a new Query under fixed lowercase keys and passes that query to
 * api.AppendDefaultParameters. It then checks the "format" and "compressed" entries in the
 * returned collection and hands the query to api.PostToGetAsync or api.GetUrl with an
 * "AppLists/..." path. Each async method and its GetUrlFor counterpart write the same keys in the
 * same order, so a URL from one matches what the other posts. A null request is allowed everywhere
 * and leaves the query without any request-derived keys.
 */
namespace DraneNo.ApiV3 {
	using DraneNo.WindowsPhone8.Model.Models;
	using DraneNo.WindowsPhone8.Model.Models.Requests;
	using DraneNo.WindowsPhone8.Core.Json;
	using System.Threading.Tasks;
	using System;
	using Raldavan.Common.REST;
	using System.Diagnostics.CodeAnalysis;

  	public partial class AppListsAPI : DraneNoAPIV3Base {

		/// <summary>
		/// Returns the URL for the "AppLists/Follow" endpoint instead of calling it. It is the only
		/// method here that sends a list of ids and the only one that sends "debug".
		/// </summary>
		public string GetUrlForFollow(MultiListRequest req = null) {
			var q = new Query();
			if (req != null && req.AppListIds != null) {
				// Each id gets its own indexed key, so ids [7, 9] become applistids[0]=7 and
				// applistids[1]=9; an empty list adds no keys.
				for (int i = 0; i < req.AppListIds.Count; i++) {
					q[string.Format("applistids[{0}]", i)] = format(req.AppListIds[i]);
				}
			}
			// This null check is separate from the AppListIds check above, so a request whose
			// AppListIds is null still sends all the shared client fields below.
			if (req != null) {
				q["debug"] = format(req.Debug);
				// The fields from token down to clientappid are the same in every method of this
				// class; only the endpoint-specific keys above them differ.
				q["token"] = format(req.Token);
				q["uniqueid"] = format(req.UniqueId);
				q["countrycode"] = format(req.CountryCode);
				q["osversion"] = format(req.OsVersion);
				q["clientversion"] = format(req.ClientVersion);
				q["currentuiculture"] = format(req.CurrentUICulture);
				q["currentculture"] = format(req.CurrentCulture);
				q["schemaversion"] = format(req.SchemaVersion);
				q["format"] = format(req.Format);
				q["networkinterfacetype"] = format(req.NetworkInterfaceType);
				q["screenpixelheight"] = format(req.ScreenPixelHeight);
				q["screenpixelwidth"] = format(req.ScreenPixelWidth);
				q["statistics"] = format(req.Statistics);
				q["nocache"] = format(req.NoCache);
				q["companionapp"] = format(req.CompanionApp);
				q["previewmode"] = format(req.PreviewMode);
				q["deviceid"] = format(req.DeviceId);
				q["region"] = format(req.Region);
				q["devicetype"] = format(req.DeviceType);
				q["platformfilter"] = format(req.PlatformFilter);
				q["clientplatform"] = format(req.ClientPlatform);
				q["clientappid"] = format(req.ClientAppId);
			}

			string v;
			// The validation below reads from p, the collection returned here, while the URL
			// further down is built from q itself.
			var p = api.AppendDefaultParameters(q);
			if (p.TryGetValue("format", out v)) {
				try {
					// The parse ignores case, so "json" and "JSON" match the same DataFormat
					// member. A name that is not in the enum throws ArgumentException, which is
					// caught so the URL is still produced with the value as given.
					Enum.Parse(typeof(DraneNo.WindowsPhone8.Model.REST.DataFormat), v, true);
				} catch (ArgumentException) {
					// do nothing, it just means the user typed in junk
					// for the format param.
				}
			}
			// bool.TryParse never throws; for text such as "yes" it returns false and sets c to
			// false.
			if (p.TryGetValue("compressed", out v)) {
				bool c;
				bool.TryParse(v, out c);
			}
			// The URL is built from q, which holds the indexed ids and the shared client fields.
			return api.GetUrl("AppLists/Follow", q);
		}

		/// <summary>
		/// Posts to "AppLists/GetLikesForAppListItem" and awaits a paged list of users. Any
		/// exception from PostToGetAsync reaches the caller through the returned task.
		/// </summary>
		public async Task<ListResultV3<UserV3>> GetLikesForAppListItem(GetLikesForAppListItemRequest req = null) {
			var q = new Query();
			if (req != null) {
				// pageindex and pagesize pick the page of results; the method sends them as
				// formatted without checking their range.
				q["pageindex"] = format(req.PageIndex);
				q["pagesize"] = format(req.PageSize);
				// applistid, publisherid and applistitemid together name the single list item
				// whose likes are fetched.
				q["applistid"] = format(req.AppListId);
				q["publisherid"] = format(req.PublisherId);
				q["applistitemid"] = format(req.AppListItemId);
				q["token"] = format(req.Token);
				q["uniqueid"] = format(req.UniqueId);
				q["countrycode"] = format(req.CountryCode);
				q["osversion"] = format(req.OsVersion);
				q["clientversion"] = format(req.ClientVersion);
				q["currentuiculture"] = format(req.CurrentUICulture);
				q["currentculture"] = format(req.CurrentCulture);
				q["schemaversion"] = format(req.SchemaVersion);
				q["format"] = format(req.Format);
				q["networkinterfacetype"] = format(req.NetworkInterfaceType);
				q["screenpixelheight"] = format(req.ScreenPixelHeight);
				q["screenpixelwidth"] = format(req.ScreenPixelWidth);
				q["statistics"] = format(req.Statistics);
				q["nocache"] = format(req.NoCache);
				q["companionapp"] = format(req.CompanionApp);
				q["previewmode"] = format(req.PreviewMode);
				q["deviceid"] = format(req.DeviceId);
				q["region"] = format(req.Region);
				q["devicetype"] = format(req.DeviceType);
				q["platformfilter"] = format(req.PlatformFilter);
				q["clientplatform"] = format(req.ClientPlatform);
				q["clientappid"] = format(req.ClientAppId);
			}

			string v;
			// The same format and compressed checks as in GetUrlForFollow run before every
			// request, so an unknown format name never stops the call.
			var p = api.AppendDefaultParameters(q);
			if (p.TryGetValue("format", out v)) {
				try {
					Enum.Parse(typeof(DraneNo.WindowsPhone8.Model.REST.DataFormat), v, true);
				} catch (ArgumentException) {
					// do nothing, it just means the user typed in junk
					// for the format param.
				}
			}
			if (p.TryGetValue("compressed", out v)) {
				bool c;
				bool.TryParse(v, out c);
			}
			// The query goes out through PostToGetAsync, and the awaited result is returned as
			// ListResultV3<UserV3>.
			return await api.PostToGetAsync("AppLists/GetLikesForAppListItem", q);
		}

		/// <summary>
		/// Builds the same query as GetLikesForAppListItem, using the same keys in the same order,
		/// and returns its URL without sending anything.
		/// </summary>
		public string GetUrlForGetLikesForAppListItem(GetLikesForAppListItemRequest req = null) {
			var q = new Query();
			if (req != null) {
				q["pageindex"] = format(req.PageIndex);
				q["pagesize"] = format(req.PageSize);
				q["applistid"] = format(req.AppListId);
				q["publisherid"] = format(req.PublisherId);
				q["applistitemid"] = format(req.AppListItemId);
				q["token"] = format(req.Token);
				q["uniqueid"] = format(req.UniqueId);
				q["countrycode"] = format(req.CountryCode);
				q["osversion"] = format(req.OsVersion);
				q["clientversion"] = format(req.ClientVersion);
				q["currentuiculture"] = format(req.CurrentUICulture);
				q["currentculture"] = format(req.CurrentCulture);
				q["schemaversion"] = format(req.SchemaVersion);
				q["format"] = format(req.Format);
				q["networkinterfacetype"] = format(req.NetworkInterfaceType);
				q["screenpixelheight"] = format(req.ScreenPixelHeight);
				q["screenpixelwidth"] = format(req.ScreenPixelWidth);
				q["statistics"] = format(req.Statistics);
				q["nocache"] = format(req.NoCache);
				q["companionapp"] = format(req.CompanionApp);
				q["previewmode"] = format(req.PreviewMode);
				q["deviceid"] = format(req.DeviceId);
				q["region"] = format(req.Region);
				q["devicetype"] = format(req.DeviceType);
				q["platformfilter"] = format(req.PlatformFilter);
				q["clientplatform"] = format(req.ClientPlatform);
				q["clientappid"] = format(req.ClientAppId);
			}

			string v;
			var p = api.AppendDefaultParameters(q);
			if (p.TryGetValue("format", out v)) {
				try {
					Enum.Parse(typeof(DraneNo.WindowsPhone8.Model.REST.DataFormat), v, true);
				} catch (ArgumentException) {
					// do nothing, it just means the user typed in junk
					// for the format param.
				}
			}
			if (p.TryGetValue("compressed", out v)) {
				bool c;
				bool.TryParse(v, out c);
			}
			// The path string must stay identical to the one in GetLikesForAppListItem so that the
			// URL points at the endpoint the async method posts to.
			return api.GetUrl("AppLists/GetLikesForAppListItem", q);
		}

		/// <summary>
		/// Posts to "AppLists/GetThanks" for one app list and awaits a paged list of users.
		/// </summary>
		public async Task<ListResultV3<UserV3>> GetThanks(SingleAppListDetailsRequest req = null) {
			var q = new Query();
			if (req != null) {
				q["applistid"] = format(req.AppListId);
				// The page fields here are thankspagesize and thankspageindex, not the pagesize
				// and pageindex keys used for likes, so each endpoint keeps its own paging keys.
				q["thankspagesize"] = format(req.ThanksPageSize);
				q["thankspageindex"] = format(req.ThanksPageIndex);
				q["token"] = format(req.Token);
				q["uniqueid"] = format(req.UniqueId);
				q["countrycode"] = format(req.CountryCode);
				q["osversion"] = format(req.OsVersion);
				q["clientversion"] = format(req.ClientVersion);
				q["currentuiculture"] = format(req.CurrentUICulture);
				q["currentculture"] = format(req.CurrentCulture);
				q["schemaversion"] = format(req.SchemaVersion);
				q["format"] = format(req.Format);
				q["networkinterfacetype"] = format(req.NetworkInterfaceType);
				q["screenpixelheight"] = format(req.ScreenPixelHeight);
				q["screenpixelwidth"] = format(req.ScreenPixelWidth);
				q["statistics"] = format(req.Statistics);
				q["nocache"] = format(req.NoCache);
				q["companionapp"] = format(req.CompanionApp);
				q["previewmode"] = format(req.PreviewMode);
				q["deviceid"] = format(req.DeviceId);
				q["region"] = format(req.Region);
				q["devicetype"] = format(req.DeviceType);
				q["platformfilter"] = format(req.PlatformFilter);
				q["clientplatform"] = format(req.ClientPlatform);
				q["clientappid"] = format(req.ClientAppId);
			}

			string v;
			// If the request is null, q holds no keys from it when it is passed to
			// AppendDefaultParameters.
			var p = api.AppendDefaultParameters(q);
			if (p.TryGetValue("format", out v)) {
				try {
					Enum.Parse(typeof(DraneNo.WindowsPhone8.Model.REST.DataFormat), v, true);
				} catch (ArgumentException) {
					// do nothing, it just means the user typed in junk
					// for the format param.
				}
			}
			if (p.TryGetValue("compressed", out v)) {
				bool c;
				bool.TryParse(v, out c);
			}
			// The endpoint path and the key set must stay in step with GetUrlForGetThanks below.
			return await api.PostToGetAsync("AppLists/GetThanks", q);
		}

		/// <summary>
		/// URL counterpart of GetThanks; it takes the same request type and writes the same keys.
		/// </summary>
		public string GetUrlForGetThanks(SingleAppListDetailsRequest req = null) {
			var q = new Query();
			if (req != null) {
				q["applistid"] = format(req.AppListId);
				q["thankspagesize"] = format(req.ThanksPageSize);
				q["thankspageindex"] = format(req.ThanksPageIndex);
				q["token"] = format(req.Token);
				q["uniqueid"] = format(req.UniqueId);
				q["countrycode"] = format(req.CountryCode);
				q["osversion"] = format(req.OsVersion);
				q["clientversion"] = format(req.ClientVersion);
				q["currentuiculture"] = format(req.CurrentUICulture);
				q["currentculture"] = format(req.CurrentCulture);
				q["schemaversion"] = format(req.SchemaVersion);
				q["format"] = format(req.Format);
				q["networkinterfacetype"] = format(req.NetworkInterfaceType);
				q["screenpixelheight"] = format(req.ScreenPixelHeight);
				q["screenpixelwidth"] = format(req.ScreenPixelWidth);
				q["statistics"] = format(req.Statistics);
				q["nocache"] = format(req.NoCache);
				q["companionapp"] = format(req.CompanionApp);
				q["previewmode"] = format(req.PreviewMode);
				q["deviceid"] = format(req.DeviceId);
				q["region"] = format(req.Region);
				q["devicetype"] = format(req.DeviceType);
				q["platformfilter"] = format(req.PlatformFilter);
				q["clientplatform"] = format(req.ClientPlatform);
				q["clientappid"] = format(req.ClientAppId);
			}

			string v;
			var p = api.AppendDefaultParameters(q);
			if (p.TryGetValue("format", out v)) {
				try {
					Enum.Parse(typeof(DraneNo.WindowsPhone8.Model.REST.DataFormat), v, true);
				} catch (ArgumentException) {
					// do nothing, it just means the user typed in junk
					// for the format param.
				}
			}
			if (p.TryGetValue("compressed", out v)) {
				bool c;
				bool.TryParse(v, out c);
			}
			return api.GetUrl("AppLists/GetThanks", q);
		}

		/// <summary>
		/// Posts to "AppLists/LikeAppListItem" and awaits a BaseResultV3. The item is named by
		/// applistid, publisherid and applistitemid, the same three keys that
		/// GetLikesForAppListItem sends.
		/// </summary>
		public async Task<BaseResultV3> LikeAppListItem(AppListItemRequest req = null) {
			var q = new Query();
			if (req != null) {
				q["applistid"] = format(req.AppListId);
				q["publisherid"] = format(req.PublisherId);
				q["applistitemid"] = format(req.AppListItemId);
				q["token"] = format(req.Token);
				q["uniqueid"] = format(req.UniqueId);
				q["countrycode"] = format(req.CountryCode);
				q["osversion"] = format(req.OsVersion);
				q["clientversion"] = format(req.ClientVersion);
				q["currentuiculture"] = format(req.CurrentUICulture);
				q["currentculture"] = format(req.CurrentCulture);
				q["schemaversion"] = format(req.SchemaVersion);
				q["format"] = format(req.Format);
				q["networkinterfacetype"] = format(req.NetworkInterfaceType);
				q["screenpixelheight"] = format(req.ScreenPixelHeight);
				q["screenpixelwidth"] = format(req.ScreenPixelWidth);
				q["statistics"] = format(req.Statistics);
				q["nocache"] = format(req.NoCache);
				q["companionapp"] = format(req.CompanionApp);
				q["previewmode"] = format(req.PreviewMode);
				q["deviceid"] = format(req.DeviceId);
				q["region"] = format(req.Region);
				q["devicetype"] = format(req.DeviceType);
				q["platformfilter"] = format(req.PlatformFilter);
				q["clientplatform"] = format(req.ClientPlatform);
				q["clientappid"] = format(req.ClientAppId);
			}

			string v;
			var p = api.AppendDefaultParameters(q);
			if (p.TryGetValue("format", out v)) {
				try {
					Enum.Parse(typeof(DraneNo.WindowsPhone8.Model.REST.DataFormat), v, true);
				} catch (ArgumentException) {
					// do nothing, it just means the user typed in junk
					// for the format param.
				}
			}
			if (p.TryGetValue("compressed", out v)) {
				bool c;
				bool.TryParse(v, out c);
			}
			// Because this is sent through PostToGetAsync, the server call happens here rather
			// than being deferred to the caller.
			return await api.PostToGetAsync("AppLists/LikeAppListItem", q);
		}

		/// <summary>
		/// Returns the URL that LikeAppListItem would post to, built from the same
		/// AppListItemRequest fields.
		/// </summary>
		public string GetUrlForLikeAppListItem(AppListItemRequest req = null) {
			var q = new Query();
			if (req != null) {
				q["applistid"] = format(req.AppListId);
				q["publisherid"] = format(req.PublisherId);
				q["applistitemid"] = format(req.AppListItemId);
				q["token"] = format(req.Token);
				q["uniqueid"] = format(req.UniqueId);
				q["countrycode"] = format(req.CountryCode);
				q["osversion"] = format(req.OsVersion);
				q["clientversion"] = format(req.ClientVersion);
				q["currentuiculture"] = format(req.CurrentUICulture);
				q["currentculture"] = format(req.CurrentCulture);
				q["schemaversion"] = format(req.SchemaVersion);
				q["format"] = format(req.Format);
				q["networkinterfacetype"] = format(req.NetworkInterfaceType);
				q["screenpixelheight"] = format(req.ScreenPixelHeight);
				q["screenpixelwidth"] = format(req.ScreenPixelWidth);
				q["statistics"] = format(req.Statistics);
				q["nocache"] = format(req.NoCache);
				q["companionapp"] = format(req.CompanionApp);
				q["previewmode"] = format(req.PreviewMode);
				q["deviceid"] = format(req.DeviceId);
				q["region"] = format(req.Region);
				q["devicetype"] = format(req.DeviceType);
				q["platformfilter"] = format(req.PlatformFilter);
				q["clientplatform"] = format(req.ClientPlatform);
				q["clientappid"] = format(req.ClientAppId);
			}

			string v;
			var p = api.AppendDefaultParameters(q);
			if (p.TryGetValue("format", out v)) {
				try {
					Enum.Parse(typeof(DraneNo.WindowsPhone8.Model.REST.DataFormat), v, true);
				} catch (ArgumentException) {
					// do nothing, it just means the user typed in junk
					// for the format param.
				}
			}
			if (p.TryGetValue("compressed", out v)) {
				bool c;
				bool.TryParse(v, out c);
			}
			// The "AppLists/LikeAppListItem" path must match the async method so that both address
			// the same action.
			return api.GetUrl("AppLists/LikeAppListItem", q);
		}

		/// <summary>
		/// Posts to "AppLists/RemoveApp" and awaits an ActivityResultV3. The item is named by the
		/// same three id keys as in LikeAppListItem, but the request type is RemoveAppRequest.
		/// Unlike the other endpoints here, it has no GetUrlFor counterpart in this class.
		/// </summary>
		public async Task<ActivityResultV3> RemoveApp(RemoveAppRequest req = null) {
			var q = new Query();
			if (req != null) {
				q["applistid"] = format(req.AppListId);
				q["publisherid"] = format(req.PublisherId);
				q["applistitemid"] = format(req.AppListItemId);
				q["token"] = format(req.Token);
				q["uniqueid"] = format(req.UniqueId);
				q["countrycode"] = format(req.CountryCode);
				q["osversion"] = format(req.OsVersion);
				q["clientversion"] = format(req.ClientVersion);
				q["currentuiculture"] = format(req.CurrentUICulture);
				q["currentculture"] = format(req.CurrentCulture);
				q["schemaversion"] = format(req.SchemaVersion);
				q["format"] = format(req.Format);
				q["networkinterfacetype"] = format(req.NetworkInterfaceType);
				q["screenpixelheight"] = format(req.ScreenPixelHeight);
				q["screenpixelwidth"] = format(req.ScreenPixelWidth);
				q["statistics"] = format(req.Statistics);
				q["nocache"] = format(req.NoCache);
				q["companionapp"] = format(req.CompanionApp);
				q["previewmode"] = format(req.PreviewMode);
				q["deviceid"] = format(req.DeviceId);
				q["region"] = format(req.Region);
				q["devicetype"] = format(req.DeviceType);
				q["platformfilter"] = format(req.PlatformFilter);
				q["clientplatform"] = format(req.ClientPlatform);
				q["clientappid"] = format(req.ClientAppId);
			}

			string v;
			// As in every method here, the default parameters are applied after all request fields
			// are written, so the checks below see the full set.
			var p = api.AppendDefaultParameters(q);
			if (p.TryGetValue("format", out v)) {
				try {
					Enum.Parse(typeof(DraneNo.WindowsPhone8.Model.REST.DataFormat), v, true);
				} catch (ArgumentException) {
					// do nothing, it just means the user typed in junk
					// for the format param.
				}
			}
			if (p.TryGetValue("compressed", out v)) {
				bool c;
				bool.TryParse(v, out c);
			}
			// The result is awaited and returned as ActivityResultV3; a null request still sends
			// whatever the api adds to the query.
			return await api.PostToGetAsync("AppLists/RemoveApp", q);
		}
	}

}
