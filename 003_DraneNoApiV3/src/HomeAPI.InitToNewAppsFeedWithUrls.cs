using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DraneNo.ApiV3;
using DraneNo.ApiV3.Base;
using DraneNo.WindowsPhone8.Model;
using DraneNo.WindowsPhone8.Model.Models;
using dc = Raldavan.Common;
using dctypes = Raldavan.Common.Types;
using dcrest = Raldavan.Common.REST;
using System.Diagnostics;
using WPCM = Microsoft.Phone.Info;
using Microsoft.Phone.Net.NetworkInformation;

namespace DraneNo.ApiV3
{
	public partial class HomeAPI : DraneNoAPIV3Base 
	{
		/// <summary>
		/// Returns an URL to be used by this operation. It could be used by a non REST based connector, such as a WebClient.
		/// </summary>
		/// <returns>A fully qualified HTTP Url, including all parameters.</returns>
		public string GetUrlForInit(DraneNo.WindowsPhone8.Model.Models.Requests.PersonalizedRequest req = default(DraneNo.WindowsPhone8.Model.Models.Requests.PersonalizedRequest))
		{
			// The query starts empty, so a null request yields a URL carrying only what the shared
			// base layer adds for this route.
			dcrest.Query inquery = new dcrest.Query();
			// Every field is read inside this check, so a null request never dereferences and
			// simply contributes no parameters.
			if(req != null) 
			{
				// Keys are lower-case parameter names the service matches on; renaming one here
				// changes what the server receives.
				inquery["token"] = format(req.Token);  // Personalized Service Token
				inquery["uniqueid"] = format(req.UniqueId);  // Unique ID of the User
				inquery["countrycode"] = format(req.CountryCode);  // Caller's country code.
				inquery["osversion"] = format(req.OsVersion);  // Caller's OS version.
				inquery["clientversion"] = format(req.ClientVersion);  // Caller's DraneNo client version (versionName for DraneNo Android client).
				inquery["currentuiculture"] = format(req.CurrentUICulture);  // Caller's UI Culture name in language-region format e.g. en-US. This is preferred over CultureCode.
				inquery["currentculture"] = format(req.CurrentCulture);  // Caller's non-UI Culture name in language-region format e.g. en-US. This is preferred over CultureCode.
				inquery["schemaversion"] = format(req.SchemaVersion);  // Schema version requested by client.
				inquery["format"] = format(req.Format);  // Format override. For requests that use the GET http verb, clients may set the format with a query parameter.
				inquery["networkinterfacetype"] = format(req.NetworkInterfaceType);  // Device NetworkInterfaceType enum
				inquery["screenpixelheight"] = format(req.ScreenPixelHeight);  // Device display screen pixel height.
				inquery["screenpixelwidth"] = format(req.ScreenPixelWidth);  // Device display screen pixel width.
				inquery["statistics"] = format(req.Statistics);  // true to see verbose statistics about how the response was composed, false otherwise.
				inquery["nocache"] = format(req.NoCache);  // Disable response caching both by the client and server entirely, when true.
				inquery["companionapp"] = format(req.CompanionApp);  // Caller's companion app type. Must follow the rule {CLIENT_PLATFORM}_{CLIENT_APP_ID}
				inquery["previewmode"] = format(req.PreviewMode);  // Preview mode for stage build.
				inquery["deviceid"] = format(req.DeviceId);  //  string device Id
				inquery["region"] = format(req.Region);  // region
				inquery["devicetype"] = format(req.DeviceType);  // device type
				inquery["platformfilter"] = format(req.PlatformFilter);  // platform filter
				inquery["clientplatform"] = format(req.ClientPlatform);  // client platform
				inquery["clientappid"] = format(req.ClientAppId);  // client application id
			}

			// Adjust per system settings; strings
			Dictionary<string, string> locinquery = api.AppendDefaultParameters(inquery);

			// Reparse enums back for binary request building. Haven't found another better way yet...
			string s;
			// The format value is looked up in the adjusted dictionary, so this sees the value
			// after system defaults are applied, not only what the request set.
			if(locinquery.TryGetValue("format", out s))
			{
				// Parsing ignores case, so "json" and "Json" resolve to the same DataFormat
				// member.
				try { var bout = (DraneNo.WindowsPhone8.Model.REST.DataFormat) Enum.Parse(typeof(DraneNo.WindowsPhone8.Model.REST.DataFormat), s, true); var unused = bout; }
				catch(ArgumentException) { }
			}
			
			// Reparse bools back for binary request building. Haven't found another better way yet...
			if(locinquery.TryGetValue("compressed", out s))
			{
				// bool.TryParse never throws; on text other than "true" or "false" in any casing,
				// the out value is false.
				bool bout;
				bool.TryParse(s, out bout);
			}

			// The route name must match the server operation exactly; this is the same route
			// LeaderboardPaged calls, so a change here must be made in both places.
			return api.GetUrl("Home/Init", inquery);
		}


		/// <summary>
		/// Paged leaderboard.
		/// </summary>
		/// <param name="req">Leaderboard request.</param>
		/// <returns>A page of leaderboard results.</returns>
		public async Task<DraneNo.WindowsPhone8.Model.Models.LeaderBoardResultV4> LeaderboardPaged(DraneNo.WindowsPhone8.Model.Models.Requests.LeaderBoardRequestV3 req = default(DraneNo.WindowsPhone8.Model.Models.Requests.LeaderBoardRequestV3))
		{
			// The call is awaited with public security, and no exception is caught here, so
			// network or deserialization failures surface to the caller through the returned task.
			var res = await api.GetForEntityAsync<DraneNo.WindowsPhone8.Model.Models.LeaderBoardResultV4>("Home/LeaderboardPaged", 
					SecurityType.Public, 
					new dcrest.Query()
					{
					});
			// The deserialized entity is returned as-is; callers must handle whatever value the
			// base layer yields for an empty response.
			return res;
		}

		/// <summary>
		/// Returns an URL to be used by this operation. It could be used by a non REST based connector, such as a WebClient.
		/// </summary>
		/// <returns>A fully qualified HTTP Url, including all parameters.</returns>
		public string GetUrlForLeaderboardPaged(DraneNo.WindowsPhone8.Model.Models.Requests.LeaderBoardRequestV3 req = default(DraneNo.WindowsPhone8.Model.Models.Requests.LeaderBoardRequestV3))
		{
			// A null request leaves this query empty, so the URL then holds only the parameters
			// the shared base layer appends.
			dcrest.Query inquery = new dcrest.Query();
			// Paging fields come first here, but the order of keys is set by the query type, not
			// by the service contract; each key is written once.
			if(req != null) 
			{
				// Page size is sent as formatted text; no range check is made on the client side.
				inquery["pagesize"] = format(req.PageSize);  // Cardinality of items in a result page.
				inquery["leaderboardversion"] = format(req.LeaderBoardVersion);  // The version of leaderboard
				inquery["token"] = format(req.Token);  // Personalized Service Token
				inquery["uniqueid"] = format(req.UniqueId);  // Unique ID of the User
				inquery["countrycode"] = format(req.CountryCode);  // Caller's country code.
				inquery["osversion"] = format(req.OsVersion);  // Caller's OS version.
				inquery["clientversion"] = format(req.ClientVersion);  // Caller's DraneNo client version (versionName for DraneNo Android client).
				inquery["currentuiculture"] = format(req.CurrentUICulture);  // Caller's UI Culture name in language-region format e.g. en-US. This is preferred over CultureCode.
				inquery["currentculture"] = format(req.CurrentCulture);  // Caller's non-UI Culture name in language-region format e.g. en-US. This is preferred over CultureCode.
				inquery["schemaversion"] = format(req.SchemaVersion);  // Schema version requested by client.
				inquery["format"] = format(req.Format);  // Format override. For requests that use the GET http verb, clients may set the format with a query parameter.
				inquery["networkinterfacetype"] = format(req.NetworkInterfaceType);  // Device NetworkInterfaceType enum
				inquery["screenpixelheight"] = format(req.ScreenPixelHeight);  // Device display screen pixel height.
				inquery["screenpixelwidth"] = format(req.ScreenPixelWidth);  // Device display screen pixel width.
				inquery["statistics"] = format(req.Statistics);  // true to see verbose statistics about how the response was composed, false otherwise.
				inquery["nocache"] = format(req.NoCache);  // Disable response caching both by the client and server entirely, when true.
				inquery["companionapp"] = format(req.CompanionApp);  // Caller's companion app type. Must follow the rule {CLIENT_PLATFORM}_{CLIENT_APP_ID}
				inquery["previewmode"] = format(req.PreviewMode);  // Preview mode for stage build.
				inquery["deviceid"] = format(req.DeviceId);  //  string device Id
				inquery["region"] = format(req.Region);  // region
				inquery["devicetype"] = format(req.DeviceType);  // device type
				inquery["platformfilter"] = format(req.PlatformFilter);  // platform filter
				inquery["clientplatform"] = format(req.ClientPlatform);  // client platform
				inquery["clientappid"] = format(req.ClientAppId);  // client application id
			}

			// Adjust per system settings; strings
			Dictionary<string, string> locinquery = api.AppendDefaultParameters(inquery);

			// Reparse enums back for binary request building. Haven't found another better way yet...
			string s;
			// The value comes from the dictionary after system defaults are merged, so a default
			// format still passes through this check.
			if(locinquery.TryGetValue("format", out s))
			{
				// A format string that names no DataFormat member throws ArgumentException, which
				// is caught so URL building still completes.
				try { var bout = (DraneNo.WindowsPhone8.Model.REST.DataFormat) Enum.Parse(typeof(DraneNo.WindowsPhone8.Model.REST.DataFormat), s, true); var unused = bout; }
				catch(ArgumentException) { }
			}
			
			// Reparse bools back for binary request building. Haven't found another better way yet...
			if(locinquery.TryGetValue("compressed", out s))
			{
				// TryParse leaves false on any unparseable text, including an empty string, and
				// never throws.
				bool bout;
				bool.TryParse(s, out bout);
			}

			// This route must stay identical to the one LeaderboardPaged requests, or the built
			// URL and the fetched data will point at different operations.
			return api.GetUrl("Home/LeaderboardPaged", inquery);
		}


		/// <summary>
		/// Application model that takes into account previous leaderboard more request. This leaderboard takes into account duplicate history and current client state to generate the appropriate set of items to display.
		/// </summary>
		/// <param name="req">LeaderBoard more request.</param>
		/// <returns>Application model that takes into account previous leaderboard more request. This leaderboard takes into account duplicate history and current client state to generate the appropriate set of items to display.</returns>
		public async Task<DraneNo.WindowsPhone8.Model.Models.LeaderBoardResultV4> LeaderboardPagedMore(DraneNo.WindowsPhone8.Model.Models.Requests.LeaderBoardMoreRequestV3 req = default(DraneNo.WindowsPhone8.Model.Models.Requests.LeaderBoardMoreRequestV3))
		{
			// This is the follow-up page call; it uses its own route, distinct from the first-page
			// leaderboard route.
			dcrest.Query inquery = new dcrest.Query();
			if(req != null) 
			{
				inquery["category"] = format(req.Category);  // The category of the current leaderboard view was coming from.
				inquery["interval"] = format(req.Interval);  // The interval of the current leaderboard view request is.
				inquery["pagesize"] = format(req.PageSize);  // Cardinality of items in a result page.
				inquery["pageindex"] = format(req.PageIndex);  // Index of page of items to get, zero-based.
				inquery["leaderboardversion"] = format(req.LeaderBoardVersion);  // The version of leaderboard
				inquery["token"] = format(req.Token);  // Personalized Service Token
				inquery["uniqueid"] = format(req.UniqueId);  // Unique ID of the User
				inquery["countrycode"] = format(req.CountryCode);  // Caller's country code.
				inquery["osversion"] = format(req.OsVersion);  // Caller's OS version.
				inquery["clientversion"] = format(req.ClientVersion);  // Caller's DraneNo client version (versionName for DraneNo Android client).
				inquery["currentuiculture"] = format(req.CurrentUICulture);  // Caller's UI Culture name in language-region format e.g. en-US. This is preferred over CultureCode.
				inquery["currentculture"] = format(req.CurrentCulture);  // Caller's non-UI Culture name in language-region format e.g. en-US. This is preferred over CultureCode.
				inquery["schemaversion"] = format(req.SchemaVersion);  // Schema version requested by client.
				inquery["format"] = format(req.Format);  // Format override. For requests that use the GET http verb, clients may set the format with a query parameter.
				inquery["networkinterfacetype"] = format(req.NetworkInterfaceType);  // Device NetworkInterfaceType enum
				inquery["screenpixelheight"] = format(req.ScreenPixelHeight);  // Device display screen pixel height.
				inquery["screenpixelwidth"] = format(req.ScreenPixelWidth);  // Device display screen pixel width.
				inquery["statistics"] = format(req.Statistics);  // true to see verbose statistics about how the response was composed, false otherwise.
				inquery["nocache"] = format(req.NoCache);  // Disable response caching both by the client and server entirely, when true.
				inquery["companionapp"] = format(req.CompanionApp);  // Caller's companion app type. Must follow the rule {CLIENT_PLATFORM}_{CLIENT_APP_ID}
				inquery["previewmode"] = format(req.PreviewMode);  // Preview mode for stage build.
				inquery["deviceid"] = format(req.DeviceId);  //  string device Id
				inquery["region"] = format(req.Region);  // region
				inquery["devicetype"] = format(req.DeviceType);  // device type
				inquery["platformfilter"] = format(req.PlatformFilter);  // platform filter
				inquery["clientplatform"] = format(req.ClientPlatform);  // client platform
				inquery["clientappid"] = format(req.ClientAppId);  // client application id
			}
			var res = await api.GetForEntityAsync<DraneNo.WindowsPhone8.Model.Models.LeaderBoardResultV4>("Home/LeaderboardPagedMore", 
					SecurityType.Public, 
					inquery);
			// Failures propagate unchanged through the task; nothing here retries or substitutes a
			// default result.
			return res;
		}

		/// <summary>
		/// Returns an URL to be used by this operation. It could be used by a non REST based connector, such as a WebClient.
		/// </summary>
		/// <returns>A fully qualified HTTP Url, including all parameters.</returns>
		public string GetUrlForLeaderboardPagedMore(DraneNo.WindowsPhone8.Model.Models.Requests.LeaderBoardMoreRequestV3 req = default(DraneNo.WindowsPhone8.Model.Models.Requests.LeaderBoardMoreRequestV3))
		{
			// With a null request, none of the category, interval or paging fields are set and the
			// URL relies on server defaults.
			dcrest.Query inquery = new dcrest.Query();
			if(req != null) 
			{
				// Category and interval identify which leaderboard view the next page continues,
				// so they must match the values used for the earlier page.
				inquery["category"] = format(req.Category);  // The category of the current leaderboard view was coming from.
				inquery["interval"] = format(req.Interval);  // The interval of the current leaderboard view request is.
				inquery["pagesize"] = format(req.PageSize);  // Cardinality of items in a result page.
				// The page index is zero-based: the first page is 0, so with a page size of 20,
				// index 2 starts at the 41st item.
				inquery["pageindex"] = format(req.PageIndex);  // Index of page of items to get, zero-based.
				inquery["leaderboardversion"] = format(req.LeaderBoardVersion);  // The version of leaderboard
				inquery["token"] = format(req.Token);  // Personalized Service Token
				inquery["uniqueid"] = format(req.UniqueId);  // Unique ID of the User
				inquery["countrycode"] = format(req.CountryCode);  // Caller's country code.
				inquery["osversion"] = format(req.OsVersion);  // Caller's OS version.
				inquery["clientversion"] = format(req.ClientVersion);  // Caller's DraneNo client version (versionName for DraneNo Android client).
				inquery["currentuiculture"] = format(req.CurrentUICulture);  // Caller's UI Culture name in language-region format e.g. en-US. This is preferred over CultureCode.
				inquery["currentculture"] = format(req.CurrentCulture);  // Caller's non-UI Culture name in language-region format e.g. en-US. This is preferred over CultureCode.
				inquery["schemaversion"] = format(req.SchemaVersion);  // Schema version requested by client.
				inquery["format"] = format(req.Format);  // Format override. For requests that use the GET http verb, clients may set the format with a query parameter.
				inquery["networkinterfacetype"] = format(req.NetworkInterfaceType);  // Device NetworkInterfaceType enum
				inquery["screenpixelheight"] = format(req.ScreenPixelHeight);  // Device display screen pixel height.
				inquery["screenpixelwidth"] = format(req.ScreenPixelWidth);  // Device display screen pixel width.
				inquery["statistics"] = format(req.Statistics);  // true to see verbose statistics about how the response was composed, false otherwise.
				inquery["nocache"] = format(req.NoCache);  // Disable response caching both by the client and server entirely, when true.
				inquery["companionapp"] = format(req.CompanionApp);  // Caller's companion app type. Must follow the rule {CLIENT_PLATFORM}_{CLIENT_APP_ID}
				inquery["previewmode"] = format(req.PreviewMode);  // Preview mode for stage build.
				inquery["deviceid"] = format(req.DeviceId);  //  string device Id
				inquery["region"] = format(req.Region);  // region
				inquery["devicetype"] = format(req.DeviceType);  // device type
				inquery["platformfilter"] = format(req.PlatformFilter);  // platform filter
				inquery["clientplatform"] = format(req.ClientPlatform);  // client platform
				inquery["clientappid"] = format(req.ClientAppId);  // client application id
			}

			// Adjust per system settings; strings
			Dictionary<string, string> locinquery = api.AppendDefaultParameters(inquery);

			// Reparse enums back for binary request building. Haven't found another better way yet...
			string s;
			// Reads the merged dictionary, so a format added by system defaults is parsed here
			// too.
			if(locinquery.TryGetValue("format", out s))
			{
				// Case-insensitive parse; unknown names raise ArgumentException, caught below so
				// URL creation never fails on a bad format.
				try { var bout = (DraneNo.WindowsPhone8.Model.REST.DataFormat) Enum.Parse(typeof(DraneNo.WindowsPhone8.Model.REST.DataFormat), s, true); var unused = bout; }
				catch(ArgumentException) { }
			}
			
			// Reparse bools back for binary request building. Haven't found another better way yet...
			if(locinquery.TryGetValue("compressed", out s))
			{
				// Unparseable text leaves false without throwing.
				bool bout;
				bool.TryParse(s, out bout);
			}

			// Must match the route used by LeaderboardPagedMore.
			return api.GetUrl("Home/LeaderboardPagedMore", inquery);
		}


		/// <summary>
		/// Multi-featured API, gets a realized model for collections based on current service logic.
		/// </summary>
		/// <param name="req">Instance of DraneNo.WindowsPhone8.Model.Models.Requests.RequestBaseV3</param>
		/// <returns>Application model provided as a stream for asynchronous consumption on client.</returns>
		public async Task<DraneNo.WindowsPhone8.Model.Models.MultiFeaturedMetadata> MultiFeaturedMetadata(DraneNo.WindowsPhone8.Model.Models.Requests.RequestBaseV3 req = default(DraneNo.WindowsPhone8.Model.Models.Requests.RequestBaseV3))
		{
			// Featured metadata uses the same public call pattern; the awaited entity is returned
			// without further processing.
			var res = await api.GetForEntityAsync<DraneNo.WindowsPhone8.Model.Models.MultiFeaturedMetadata>("Home/MultiFeaturedMetadata", 
					SecurityType.Public, 
					new dcrest.Query()
					{
					});
			return res;
		}

		/// <summary>
		/// Returns an URL to be used by this operation. It could be used by a non REST based connector, such as a WebClient.
		/// </summary>
		/// <returns>A fully qualified HTTP Url, including all parameters.</returns>
		public string GetUrlForMultiFeaturedMetadata(DraneNo.WindowsPhone8.Model.Models.Requests.RequestBaseV3 req = default(DraneNo.WindowsPhone8.Model.Models.Requests.RequestBaseV3))
		{
			// The base request type carries no token or unique id, so this URL holds only device,
			// culture and client parameters.
			dcrest.Query inquery = new dcrest.Query();
			if(req != null) 
			{
				// A null request skips all of these and the query stays empty before defaults are
				// applied.
				inquery["countrycode"] = format(req.CountryCode);  // Caller's country code.
				inquery["osversion"] = format(req.OsVersion);  // Caller's OS version.
				inquery["clientversion"] = format(req.ClientVersion);  // Caller's DraneNo client version (versionName for DraneNo Android client).
				inquery["currentuiculture"] = format(req.CurrentUICulture);  // Caller's UI Culture name in language-region format e.g. en-US. This is preferred over CultureCode.
				inquery["currentculture"] = format(req.CurrentCulture);  // Caller's non-UI Culture name in language-region format e.g. en-US. This is preferred over CultureCode.
				inquery["schemaversion"] = format(req.SchemaVersion);  // Schema version requested by client.
				inquery["format"] = format(req.Format);  // Format override. For requests that use the GET http verb, clients may set the format with a query parameter.
				inquery["networkinterfacetype"] = format(req.NetworkInterfaceType);  // Device NetworkInterfaceType enum
				inquery["screenpixelheight"] = format(req.ScreenPixelHeight);  // Device display screen pixel height.
				inquery["screenpixelwidth"] = format(req.ScreenPixelWidth);  // Device display screen pixel width.
				inquery["statistics"] = format(req.Statistics);  // true to see verbose statistics about how the response was composed, false otherwise.
				inquery["nocache"] = format(req.NoCache);  // Disable response caching both by the client and server entirely, when true.
				inquery["companionapp"] = format(req.CompanionApp);  // Caller's companion app type. Must follow the rule {CLIENT_PLATFORM}_{CLIENT_APP_ID}
				inquery["previewmode"] = format(req.PreviewMode);  // Preview mode for stage build.
				inquery["deviceid"] = format(req.DeviceId);  //  string device Id
				inquery["region"] = format(req.Region);  // region
				inquery["devicetype"] = format(req.DeviceType);  // device type
				inquery["platformfilter"] = format(req.PlatformFilter);  // platform filter
				inquery["clientplatform"] = format(req.ClientPlatform);  // client platform
				inquery["clientappid"] = format(req.ClientAppId);  // client application id
			}

			// Adjust per system settings; strings
			Dictionary<string, string> locinquery = api.AppendDefaultParameters(inquery);

			// Reparse enums back for binary request building. Haven't found another better way yet...
			string s;
			// The merged dictionary is consulted so system-supplied formats are covered as well as
			// request-supplied ones.
			if(locinquery.TryGetValue("format", out s))
			{
				// An unrecognized name throws ArgumentException, swallowed here; recognized names
				// match regardless of case.
				try { var bout = (DraneNo.WindowsPhone8.Model.REST.DataFormat) Enum.Parse(typeof(DraneNo.WindowsPhone8.Model.REST.DataFormat), s, true); var unused = bout; }
				catch(ArgumentException) { }
			}
			
			// Reparse bools back for binary request building. Haven't found another better way yet...
			if(locinquery.TryGetValue("compressed", out s))
			{
				// bool.TryParse yields false on failure and never throws.
				bool bout;
				bool.TryParse(s, out bout);
			}

			// Route shared with MultiFeaturedMetadata; keep both in step.
			return api.GetUrl("Home/MultiFeaturedMetadata", inquery);
		}


		/// <summary>
		/// Gets the user's feed, grouped.
		/// </summary>
		/// <param name="req">The user feed request.</param>
		/// <returns>Activity raw streams depending on what the user has in his feed.</returns>
		public async Task<DraneNo.WindowsPhone8.Model.Models.MyFeedResult> MyFeedGrouped(DraneNo.WindowsPhone8.Model.Models.Requests.UserFeedRequestV3 req = default(DraneNo.WindowsPhone8.Model.Models.Requests.UserFeedRequestV3))
		{
			// The grouped feed is fetched with public security; errors reach the caller through
			// the awaited task.
			var res = await api.GetForEntityAsync<DraneNo.WindowsPhone8.Model.Models.MyFeedResult>("Home/MyFeedGrouped", 
					SecurityType.Public, 
					new dcrest.Query()
					{
					});
			return res;
		}

		/// <summary>
		/// Returns an URL to be used by this operation. It could be used by a non REST based connector, such as a WebClient.
		/// </summary>
		/// <returns>A fully qualified HTTP Url, including all parameters.</returns>
		public string GetUrlForMyFeedGrouped(DraneNo.WindowsPhone8.Model.Models.Requests.UserFeedRequestV3 req = default(DraneNo.WindowsPhone8.Model.Models.Requests.UserFeedRequestV3))
		{
			// A null request leaves out the paging and continuation fields, so the server decides
			// which page to return.
			dcrest.Query inquery = new dcrest.Query();
			if(req != null) 
			{
				// Zero-based: index 0 is the first page of activities.
				inquery["pageindex"] = format(req.PageIndex);  // Index of page of items to get, zero-based.
				inquery["pagesize"] = format(req.PageSize);  // Cardinality of activities in a result page.
				inquery["userid"] = format(req.UserId);  // User Id associated with this feed
				// The query token is for stateful paging and the continuation token for stateless
				// paging; both keys are written, so a caller sets the one that fits its mode.
				inquery["querytoken"] = format(req.QueryToken);  // For stateful requests, this is the code for the state previously stored.
				inquery["continuationtoken"] = format(req.ContinuationToken);  // For stateless requests, this is the package previously transfered from a connection.
				// Pregenerated is sent as formatted text like the other flags; its meaning is
				// decided by the server.
				inquery["pregenerated"] = format(req.Pregenerated);  // Indicates whether the client requests data that was returned already with the request.
				inquery["token"] = format(req.Token);  // Personalized Service Token
				inquery["uniqueid"] = format(req.UniqueId);  // Unique ID of the User
				inquery["countrycode"] = format(req.CountryCode);  // Caller's country code.
				inquery["osversion"] = format(req.OsVersion);  // Caller's OS version.
				inquery["clientversion"] = format(req.ClientVersion);  // Caller's DraneNo client version (versionName for DraneNo Android client).
				inquery["currentuiculture"] = format(req.CurrentUICulture);  // Caller's UI Culture name in language-region format e.g. en-US. This is preferred over CultureCode.
				inquery["currentculture"] = format(req.CurrentCulture);  // Caller's non-UI Culture name in language-region format e.g. en-US. This is preferred over CultureCode.
				inquery["schemaversion"] = format(req.SchemaVersion);  // Schema version requested by client.
				inquery["format"] = format(req.Format);  // Format override. For requests that use the GET http verb, clients may set the format with a query parameter.
				inquery["networkinterfacetype"] = format(req.NetworkInterfaceType);  // Device NetworkInterfaceType enum
				inquery["screenpixelheight"] = format(req.ScreenPixelHeight);  // Device display screen pixel height.
				inquery["screenpixelwidth"] = format(req.ScreenPixelWidth);  // Device display screen pixel width.
				inquery["statistics"] = format(req.Statistics);  // true to see verbose statistics about how the response was composed, false otherwise.
				inquery["nocache"] = format(req.NoCache);  // Disable response caching both by the client and server entirely, when true.
				inquery["companionapp"] = format(req.CompanionApp);  // Caller's companion app type. Must follow the rule {CLIENT_PLATFORM}_{CLIENT_APP_ID}
				inquery["previewmode"] = format(req.PreviewMode);  // Preview mode for stage build.
				inquery["deviceid"] = format(req.DeviceId);  //  string device Id
				inquery["region"] = format(req.Region);  // region
				inquery["devicetype"] = format(req.DeviceType);  // device type
				inquery["platformfilter"] = format(req.PlatformFilter);  // platform filter
				inquery["clientplatform"] = format(req.ClientPlatform);  // client platform
				inquery["clientappid"] = format(req.ClientAppId);  // client application id
			}

			// Adjust per system settings; strings
			Dictionary<string, string> locinquery = api.AppendDefaultParameters(inquery);

			// Reparse enums back for binary request building. Haven't found another better way yet...
			string s;
			// Parsed from the merged dictionary so defaults are checked as well.
			if(locinquery.TryGetValue("format", out s))
			{
				// Unknown format names raise ArgumentException, caught so the URL is still
				// produced; matching ignores case.
				try { var bout = (DraneNo.WindowsPhone8.Model.REST.DataFormat) Enum.Parse(typeof(DraneNo.WindowsPhone8.Model.REST.DataFormat), s, true); var unused = bout; }
				catch(ArgumentException) { }
			}
			
			// Reparse bools back for binary request building. Haven't found another better way yet...
			if(locinquery.TryGetValue("compressed", out s))
			{
				// false results on any text that is not a boolean, without an exception.
				bool bout;
				bool.TryParse(s, out bout);
			}

			// Must match the route MyFeedGrouped calls.
			return api.GetUrl("Home/MyFeedGrouped", inquery);
		}

		/// <summary>
		/// Feed of new applications.
		/// </summary>
		/// <param name="req">The user feed request.</param>
		/// <returns>New application cards fot a user's notification area.</returns>
		public async Task<DraneNo.WindowsPhone8.Model.Models.NewAppsFeedV3> NewAppsFeed(DraneNo.WindowsPhone8.Model.Models.Requests.UserFeedRequestV3 req = default(DraneNo.WindowsPhone8.Model.Models.Requests.UserFeedRequestV3))
		{
			// Uses the same request type as the grouped feed but a separate route; the awaited
			// entity is returned unchanged and failures propagate to the caller.
			var res = await api.GetForEntityAsync<DraneNo.WindowsPhone8.Model.Models.NewAppsFeedV3>("Home/NewAppsFeed", 
					SecurityType.Public, 
					new dcrest.Query()
					{
					});
			return res;
		}
	}

}
