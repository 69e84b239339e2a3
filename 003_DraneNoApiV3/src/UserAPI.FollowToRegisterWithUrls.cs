/*
 * Builds request URLs and form parameters for user calls to the server: following users, logging
 * in with a username and password hash, logging in with Facebook or Twitter tokens, and
 * registering. Each GetUrlFor method copies request fields into a Query, passes that Query to
 * api.AppendDefaultParameters, checks the "format" and "compressed" entries of the result, and
 * returns api.GetUrl for a fixed "User/..." path with the Query. Each async method first gets its
 * URL from the matching GetUrlFor method. It then copies a largely different set of fields into a
 * string dictionary and hands both to api.DownloadObject, casting the reply to the expected result
 * type.
 */
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.REST;
using Raldavan.Common.REST;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DraneNo.WindowsPhone8.Model.Models.Requests;

namespace DraneNo.ApiV3
{
	public partial class UserAPI : DraneNoAPIV3Base
	{
		#region Follow
		/// <summary>
		/// Returns the Follow URL without sending anything. A null request gives an empty Query, so
		/// only what AppendDefaultParameters and GetUrl contribute ends up in the URL.
		/// </summary>
		public string GetUrlForFollow(MultiUserRequest q = null)
		{
			Query query = new Query();
			// Both checks are needed: q.UserIds is read only when q itself is non-null. Each id
			// becomes its own indexed key, so UserIds [7, 9] yields userids[0]=format(7) and
			// userids[1]=format(9). A null or empty list adds no userids keys, and the other
			// fields below are still set.
			if(q != null && q.UserIds != null)
				for (int i = 0; i < q.UserIds.Count; i ++)
					query[string.Format("userids[{0}]", i)] = format(q.UserIds[i]);
			// The same client and device fields are written here in the same order as in the other
			// GetUrlFor methods. A key added or renamed in one of them is not picked up by the
			// others.
			if(q != null)
			{
				query["token"] = format(q.Token);
				query["uniqueid"] = format(q.UniqueId);
				query["countrycode"] = format(q.CountryCode);
				query["osversion"] = format(q.OsVersion);
				query["clientversion"] = format(q.ClientVersion);
				query["currentuiculture"] = format(q.CurrentUICulture);
				query["currentculture"] = format(q.CurrentCulture);
				query["schemaversion"] = format(q.SchemaVersion);
				query["format"] = format(q.Format);
				query["networkinterfacetype"] = format(q.NetworkInterfaceType);
				query["screenpixelheight"] = format(q.ScreenPixelHeight);
				query["screenpixelwidth"] = format(q.ScreenPixelWidth);
				query["statistics"] = format(q.Statistics);
				query["nocache"] = format(q.NoCache);
				query["companionapp"] = format(q.CompanionApp);
				query["previewmode"] = format(q.PreviewMode);
				query["deviceid"] = format(q.DeviceId);
				query["region"] = format(q.Region);
				query["devicetype"] = format(q.DeviceType);
				query["platformfilter"] = format(q.PlatformFilter);
				query["clientplatform"] = format(q.ClientPlatform);
				query["clientappid"] = format(q.ClientAppId);
			}
			// finalP is the parameter set after the defaults have been applied to query. The
			// checks below read from finalP, while the URL itself is built from query.
			Dictionary<string, string> finalP = api.AppendDefaultParameters(query);
			string stringV;
			// Enum.Parse is called with ignoreCase true, so "json" and "JSON" both match. A value
			// that names no DataFormat member throws ArgumentException, and the empty catch
			// absorbs it, so URL building goes on.
			if (finalP.TryGetValue("format", out stringV))
			{
				try
				{
					DataFormat val = (DataFormat)Enum.Parse(typeof(DataFormat), stringV, true);
				}
				catch (ArgumentException)
				{
				}
			}
			// bool.TryParse never throws, so an entry such as "yes" simply leaves result false.
			if (finalP.TryGetValue("compressed", out stringV))
			{
				bool.TryParse(stringV, out bool result);
			}
			// The path is fixed for this method. Only the query entries differ from call to call.
			return api.GetUrl("User/Follow", query );
		}
		#endregion
		#region Login
		/// <summary>
		/// Logs in with a username and password hash. The URL carries paging and client fields, and
		/// the credentials travel separately in __param. The reply is cast with "as", so a reply
		/// object of another type gives null rather than an exception.
		/// </summary>
		public async Task<EntityResultV3<UserV3>> Login(LoginRequest req = null)
		{
			// The URL is built before the body parameters, so any exception from GetUrlForLogin
			// occurs before a request is made.
			string url = GetUrlForLogin(req);

			// A null request leaves __param empty, and DownloadObject is still called with the
			// bare URL.
			var __param = new Dictionary<string, string>();
			if(req!=null)
			{
				__param["username"] = format(req.Username);
				__param["passwordhash"] = format(req.PasswordHash);
				// DeviceId, Token, UniqueId, CountryCode, OsVersion and the other string fields
				// are stored as they are, without format, so a null field becomes a null
				// dictionary value.
				__param["deviceid"] = req.DeviceId;
				__param["logonuserid"] = format(req.LogonUserId);
				__param["token"] = req.Token;
				__param["uniqueid"] = req.UniqueId;
				__param["printmedialanguage"] = format(req.PrintMediaLanguage);
				__param["network4magazineid"] = format(req.Network4MagazineId);
				__param["publisherpermalink"] = format(req.PublisherPermalink);
				__param["brand"] = format(req.Brand);
				__param["countrycode"] = req.CountryCode;
				__param["networkinterfacetype"] = format(req.NetworkInterfaceType);
				__param["displayapplication"] = format(req.DisplayApplication);
				__param["osversion"] = req.OsVersion;
				__param["clientversion"] = req.ClientVersion;
				__param["currentuiculture"] = req.CurrentUICulture;
				__param["currentculture"] = req.CurrentCulture;
				__param["schemaversion"] = format(req.SchemaVersion);
				__param["format"] = format(req.Format);
				__param["screenpixelheight"] = format(req.ScreenPixelHeight);
				__param["screenpixelwidth"] = format(req.ScreenPixelWidth);
				__param["statistics"] = format(req.Statistics);
				__param["nocache"] = format(req.NoCache);
				__param["companionapp"] = format(req.CompanionApp);
				__param["previewmode"] = format(req.PreviewMode);
				__param["region"] = format(req.Region);
				__param["devicetype"] = req.DeviceType;
				__param["platformfilter"] = format(req.PlatformFilter);
				__param["clientplatform"] = format(req.ClientPlatform);
				__param["clientappid"] = format(req.ClientAppId);
			}
			// new Uri(url) throws UriFormatException if url is not a valid absolute URI. The same
			// timeout argument, flag and JSON formats are used by every async method here.
			var result = await api.DownloadObject(new Uri(url), 60000, true, __param, DataFormat.JSON, null, DataFormat.JSON) as EntityResultV3<UserV3>;
			
			return result;
		}

		/// <summary>
		/// Login needs its own URL builder because it adds four paging fields that the other
		/// builders do not have. The credentials are kept out of the query string and sent only in
		/// the body.
		/// </summary>
		public string GetUrlForLogin(LoginRequest req = null)
		{
			Query query = new Query();
			if(req!=null)
			{
				// The followers and followed-users page sizes and indexes are passed through
				// format like every other field. This is their only route to the server, since
				// Login does not put them in __param.
				query["followerspagesize"] = format(req.FollowersPageSize);
				query["followerspageindex"] = format(req.FollowersPageIndex);
				query["followeduserspagesize"] = format(req.FollowedUsersPageSize);
				query["followeduserspageindex"] = format(req.FollowedUsersPageIndex);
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
			
			// As in each builder, the defaults are merged into a separate dictionary, while the
			// Query passed to GetUrl is the one filled above.
			Dictionary<string, string> finalP = api.AppendDefaultParameters(query);
			
			string stringV;
			if (finalP.TryGetValue("format", out stringV))
			{
				try
				{
					DataFormat val = (DataFormat)Enum.Parse(typeof(DataFormat), stringV, true);
				}
				catch (ArgumentException)
				{
				}
			}
			if (finalP.TryGetValue("compressed", out stringV))
			{
				bool.TryParse(stringV, out bool result);
			}
			// Because the returned URL is computed from query, calling this twice with the same
			// request gives URLs with the same query keys.
			return api.GetUrl("User/Login", query );
		}
		#endregion
		#region LoginWithFacebook
		/// <summary>
		/// Logs in with a Facebook token. The result type is RegisterResultV3 rather than
		/// EntityResultV3&lt;UserV3&gt;, so callers handle this path like Register rather than like
		/// Login.
		/// </summary>
		public async Task<RegisterResultV3> LoginWithFacebook(LoginWithFacebookRequest req = null)
		{
			string url = GetUrlForLoginWithFacebook(req);

			var __param = new Dictionary<string, string>();
			if(req!=null)
			{
				__param["deviceid"] = req.DeviceId;
				__param["uniqueid"] = req.UniqueId;
				// The Facebook token is sent only in the body. GetUrlForLoginWithFacebook does not
				// put it in the query.
				__param["facebooktoken"] = req.FacebookToken;
				__param["token"] = req.Token;
				__param["printmedialanguage"] = format(req.PrintMediaLanguage);
				__param["network4magazineid"] = format(req.Network4MagazineId);
				__param["publisherpermalink"] = format(req.PublisherPermalink);
				__param["brand"] = format(req.Brand);
				__param["countrycode"] = req.CountryCode;
				__param["networkinterfacetype"] = format(req.NetworkInterfaceType);
				__param["displayapplication"] = format(req.DisplayApplication);
				__param["osversion"] = req.OsVersion;
				__param["clientversion"] = req.ClientVersion;
				__param["currentuiculture"] = req.CurrentUICulture;
				__param["currentculture"] = req.CurrentCulture;
				__param["schemaversion"] = format(req.SchemaVersion);
				__param["format"] = format(req.Format);
				__param["screenpixelheight"] = format(req.ScreenPixelHeight);
				__param["screenpixelwidth"] = format(req.ScreenPixelWidth);
				__param["statistics"] = format(req.Statistics);
				__param["nocache"] = format(req.NoCache);
				__param["companionapp"] = format(req.CompanionApp);
				__param["previewmode"] = format(req.PreviewMode);
				__param["region"] = format(req.Region);
				__param["devicetype"] = req.DeviceType;
				__param["platformfilter"] = format(req.PlatformFilter);
				__param["clientplatform"] = format(req.ClientPlatform);
				__param["clientappid"] = format(req.ClientAppId);
			}
			// If the server reply cannot be cast to RegisterResultV3, the method returns null, so
			// callers must check for null before use.
			var result = await api.DownloadObject(new Uri(url), 60000, true, __param, DataFormat.JSON, null, DataFormat.JSON) as RegisterResultV3;
			
			return result;
		}

		/// <summary>
		/// The field set matches GetUrlForFollow minus the user id list, with Token and UniqueId
		/// written first.
		/// </summary>
		public string GetUrlForLoginWithFacebook(LoginWithFacebookRequest req = null)
		{
			Query query = new Query();
			if(req!=null)
			{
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
			
			Dictionary<string, string> finalP = api.AppendDefaultParameters(query);
			
			string stringV;
			if (finalP.TryGetValue("format", out stringV))
			{
				try
				{
					DataFormat val = (DataFormat)Enum.Parse(typeof(DataFormat), stringV, true);
				}
				catch (ArgumentException)
				{
				}
			}
			if (finalP.TryGetValue("compressed", out stringV))
			{
				bool.TryParse(stringV, out bool result);
			}
			// The path differs from the Follow and Login paths, so a URL from one builder cannot
			// be reused for another method.
			return api.GetUrl("User/LoginWithFacebook", query );
		}
		#endregion
		#region LoginWithTwitter
		/// <summary>
		/// Logs in with a Twitter access token and secret. Apart from those two keys, the body
		/// carries the same fields as LoginWithFacebook.
		/// </summary>
		public async Task<RegisterResultV3> LoginWithTwitter(LoginWithTwitterRequest req = null)
		{
			string url = GetUrlForLoginWithTwitter(req);

			var __param = new Dictionary<string, string>();
			if(req!=null)
			{
				__param["deviceid"] = req.DeviceId;
				__param["uniqueid"] = req.UniqueId;
				// The Twitter token and secret are stored without format. A null value in the
				// request reaches DownloadObject as a null dictionary entry.
				__param["twitteraccesstoken"] = req.TwitterAccessToken;
				__param["twitteraccesstokensecret"] = req.TwitterAccessTokenSecret;
				__param["token"] = req.Token;
				__param["printmedialanguage"] = format(req.PrintMediaLanguage);
				__param["network4magazineid"] = format(req.Network4MagazineId);
				__param["publisherpermalink"] = format(req.PublisherPermalink);
				__param["brand"] = format(req.Brand);
				__param["countrycode"] = req.CountryCode;
				__param["networkinterfacetype"] = format(req.NetworkInterfaceType);
				__param["displayapplication"] = format(req.DisplayApplication);
				__param["osversion"] = req.OsVersion;
				__param["clientversion"] = req.ClientVersion;
				__param["currentuiculture"] = req.CurrentUICulture;
				__param["currentculture"] = req.CurrentCulture;
				__param["schemaversion"] = format(req.SchemaVersion);
				__param["format"] = format(req.Format);
				__param["screenpixelheight"] = format(req.ScreenPixelHeight);
				__param["screenpixelwidth"] = format(req.ScreenPixelWidth);
				__param["statistics"] = format(req.Statistics);
				__param["nocache"] = format(req.NoCache);
				__param["companionapp"] = format(req.CompanionApp);
				__param["previewmode"] = format(req.PreviewMode);
				__param["region"] = format(req.Region);
				__param["devicetype"] = req.DeviceType;
				__param["platformfilter"] = format(req.PlatformFilter);
				__param["clientplatform"] = format(req.ClientPlatform);
				__param["clientappid"] = format(req.ClientAppId);
			}
			// The call shape is the same as in LoginWithFacebook, so both social logins share the
			// RegisterResultV3 reply handling.
			var result = await api.DownloadObject(new Uri(url), 60000, true, __param, DataFormat.JSON, null, DataFormat.JSON) as RegisterResultV3;
			
			return result;
		}

		/// <summary>
		/// The query fields are identical to those of GetUrlForLoginWithFacebook, so the two URLs
		/// differ only in their path.
		/// </summary>
		public string GetUrlForLoginWithTwitter(LoginWithTwitterRequest req = null)
		{
			Query query = new Query();
			if(req!=null)
			{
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
			
			Dictionary<string, string> finalP = api.AppendDefaultParameters(query);
			
			string stringV;
			if (finalP.TryGetValue("format", out stringV))
			{
				try
				{
					DataFormat val = (DataFormat)Enum.Parse(typeof(DataFormat), stringV, true);
				}
				catch (ArgumentException)
				{
				}
			}
			if (finalP.TryGetValue("compressed", out stringV))
			{
				bool.TryParse(stringV, out bool result);
			}
			// Only the path separates this URL from the Facebook one.
			return api.GetUrl("User/LoginWithTwitter", query );
		}
		#endregion
		#region Register
		/// <summary>
		/// Registers a user, sending the username and plain password in the body along with
		/// profile, social login and client fields. GetUrlForRegister supplies the URL, as the
		/// other async methods do with their own builders.
		/// </summary>
		public async Task<RegisterResultV3> Register(RegisterRequest req = null)
		{
			string url = GetUrlForRegister(req);

			var __param = new Dictionary<string, string>();
			if(req!=null)
			{
				// Unlike Login, Register sends "password" rather than "passwordhash". Both the
				// username and password pass through format.
				__param["username"] = format(req.Username);
				__param["password"] = format(req.Password);
				__param["optin"] = format(req.OptIn);
				__param["email"] = format(req.Email);
				__param["verificationidentifier"] = format(req.VerificationIdentifier);
				__param["twittertoken"] = format(req.TwitterToken);
				__param["twittersecretkey"] = format(req.TwitterSecretKey);
				__param["sourcetype"] = format(req.SourceType);
				__param["facebooktoken"] = format(req.FacebookToken);
				__param["issocialregistration"] = format(req.IsSocialRegistration);
				// InterestsIds goes into a single "interestsids" key, so any list is turned into
				// one string by format. Follow instead writes one key per id.
				__param["interestsids"] = format(req.InterestsIds);
				__param["firstname"] = format(req.FirstName);
				__param["lastname"] = format(req.LastName);
				__param["dateofbirth"] = format(req.DateOfBirth);
				__param["gender"] = format(req.Gender);
				__param["uniqueuserid"] = format(req.UniqueUserId);
				__param["networkinterfacetype"] = format(req.NetworkInterfaceType);
				__param["osversion"] = req.OsVersion;
				__param["clientversion"] = req.ClientVersion;
				__param["currentuiculture"] = req.CurrentUICulture;
				__param["currentculture"] = req.CurrentCulture;
				__param["schemaversion"] = format(req.SchemaVersion);
				__param["format"] = format(req.Format);
				__param["screenpixelheight"] = format(req.ScreenPixelHeight);
				__param["screenpixelwidth"] = format(req.ScreenPixelWidth);
				__param["statistics"] = format(req.Statistics);
				__param["nocache"] = format(req.NoCache);
				__param["companionapp"] = format(req.CompanionApp);
				__param["previewmode"] = format(req.PreviewMode);
				__param["deviceid"] = req.DeviceId;
				__param["region"] = format(req.Region);
				__param["devicetype"] = req.DeviceType;
				// "include" appears only in Register's body, among the methods shown here.
				__param["include"] = format(req.Include);
				__param["platformfilter"] = format(req.PlatformFilter);
				__param["clientplatform"] = format(req.ClientPlatform);
				__param["clientappid"] = format(req.ClientAppId);
			}
			// The reply is cast to the same RegisterResultV3 as the Facebook and Twitter logins,
			// so a new account and a social login come back in the same shape.
			var result = await api.DownloadObject(new Uri(url), 60000, true, __param, DataFormat.JSON, null, DataFormat.JSON) as RegisterResultV3;
			
			return result;
		}
		#endregion
	}
}
