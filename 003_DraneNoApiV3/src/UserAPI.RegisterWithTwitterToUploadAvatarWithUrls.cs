/*
 * Builds request URLs for several User endpoints of the service, and for some of them also sends
 * the request and returns the parsed JSON result. Each method follows the same path. It starts a
 * fresh Query and, when a request object is given, copies that request's fields into lowercase
 * keys. It then passes the query to this.api.AppendDefaultParameters and checks the "format" and
 * "compressed" entries of the dictionary that call returns. Finally it turns the endpoint path and
 * query into a URL with this.api.GetUrl. The async methods then await this.api.expectJson as a
 * form POST, while each GetUrlFor method returns the URL and sends nothing.
 */
namespace DraneNo.ApiV3
{
   using System;
   using System.Collections.Generic;
   using Raldavan.Common.REST;
   using DraneNo.WindowsPhone8.Model.Models.Requests;
   using System.Threading.Tasks;
   using DraneNo.WindowsPhone8.Core.WebClient;
   using DraneNo.WindowsPhone8.Model.REST;
   using DraneNo.WindowsPhone8.Model.Models;
   using DraneNo.WindowsPhone8.Model.Parsers;
   
   public partial class UserAPI: DraneNoAPIV3Base
   {
      /// <summary>
      /// Returns the URL for User/RegisterWithTwitter without sending anything. With a null
      /// request, qs is still empty when it reaches AppendDefaultParameters and GetUrl, so the URL
      /// carries only what those calls contribute.
      /// </summary>
      public string GetUrlForRegisterWithTwitter(RegisterWithTwitterRequest req = null)
      {
         // A new Query per call keeps one call's keys from leaking into another call, since every
         // method in this class builds its own.
         Query qs = new Query();
   
         // Every field below is added only when a request object exists. A null request skips the
         // whole block, not single fields.
         if(req != null)
         {
             // The Twitter token pair and the password hash go in as plain query entries, the same
             // as the client context fields that follow.
             qs["twitteraccesstoken"] = format(req.TwitterAccessToken);
             qs["twitteraccesstokensecret"] = format(req.TwitterAccessTokenSecret);
             qs["passwordhash"] = format(req.PasswordHash);
             // Followers and followed users each get their own page size and index, so the two
             // lists can be paged separately in the same call.
             qs["followerspagesize"] = format(req.FollowersPageSize);
             qs["followerspageindex"] = format(req.FollowersPageIndex);
             qs["followeduserspagesize"] = format(req.FollowedUsersPageSize);
             qs["followeduserspageindex"] = format(req.FollowedUsersPageIndex);
             // From here down to clientappid is the client context block. It repeats unchanged in
             // every method of this file, after the endpoint's own fields.
             qs["token"] = format(req.Token);
             qs["uniqueid"] = format(req.UniqueId);
             qs["countrycode"] = format(req.CountryCode);
             qs["osversion"] = format(req.OsVersion);
             qs["clientversion"] = format(req.ClientVersion);
             qs["currentuiculture"] = format(req.CurrentUICulture);
             qs["currentculture"] = format(req.CurrentCulture);
             qs["schemaversion"] = format(req.SchemaVersion);
             qs["format"] = format(req.Format);
             qs["networkinterfacetype"] = format(req.NetworkInterfaceType);
             qs["screenpixelheight"] = format(req.ScreenPixelHeight);
             qs["screenpixelwidth"] = format(req.ScreenPixelWidth);
             qs["statistics"] = format(req.Statistics);
             qs["nocache"] = format(req.NoCache);
             qs["companionapp"] = format(req.CompanionApp);
             qs["previewmode"] = format(req.PreviewMode);
             qs["deviceid"] = format(req.DeviceId);
             qs["region"] = format(req.Region);
             qs["devicetype"] = format(req.DeviceType);
             qs["platformfilter"] = format(req.PlatformFilter);
             qs["clientplatform"] = format(req.ClientPlatform);
             qs["clientappid"] = format(req.ClientAppId);
         }

         // strfmt is reused as the out target for both lookups below, so after the second
         // TryGetValue it holds the "compressed" value, not the format.
         string strfmt;
         // AppendDefaultParameters gets qs only after all request fields are set, so it sees the
         // filled query.
         Dictionary<string, string> appendParams = this.api.AppendDefaultParameters(qs);
         // The format check reads the dictionary returned by AppendDefaultParameters, not qs.
         if(appendParams.TryGetValue("format", out strfmt)) 
         {
            try
            {
               // Enum.Parse with ignoreCase true matches member names in any letter case. A string
               // that names no DataFormat member throws ArgumentException, and the empty catch
               // lets the method go on. A numeric string such as "1" parses without error even if
               // no member has that value.
               var parsedFormat = (DataFormat) Enum.Parse(typeof(DataFormat), strfmt, true);
            } 
            catch(ArgumentException)
            {
            }
         }
         // When the "compressed" key is absent, this step is skipped entirely.
         if(appendParams.TryGetValue("compressed", out strfmt)) 
         {
            bool compressed;
            // Boolean.TryParse accepts "true" or "false" in any case and never throws. A value
            // like "1" or "yes" fails and leaves compressed false.
            Boolean.TryParse(strfmt, out compressed);
         }
         // The endpoint path is fixed here. GetUrl combines it with qs to make the returned
         // string.
         return this.api.GetUrl("User/RegisterWithTwitter", qs);
      }
      /// <summary>
      /// Sends the installed apps count to User/SetInstalledAppsCount as a form POST and returns
      /// the parsed BaseResultV3. The query is built exactly as in GetUrlForSetInstalledAppsCount,
      /// so both produce the same URL for the same request.
      /// </summary>
      public async Task<BaseResultV3> SetInstalledAppsCount(SetInstalledAppsCountRequest req = null)
      {
         Query qs = new Query();
   
         if(req != null)
         {
             // The count is the only field specific to this endpoint. Everything after it is the
             // shared client context.
             qs["installedappscount"] = format(req.InstalledAppsCount);
             qs["token"] = format(req.Token);
             qs["uniqueid"] = format(req.UniqueId);
             qs["countrycode"] = format(req.CountryCode);
             qs["osversion"] = format(req.OsVersion);
             qs["clientversion"] = format(req.ClientVersion);
             qs["currentuiculture"] = format(req.CurrentUICulture);
             qs["currentculture"] = format(req.CurrentCulture);
             qs["schemaversion"] = format(req.SchemaVersion);
             qs["format"] = format(req.Format);
             qs["networkinterfacetype"] = format(req.NetworkInterfaceType);
             qs["screenpixelheight"] = format(req.ScreenPixelHeight);
             qs["screenpixelwidth"] = format(req.ScreenPixelWidth);
             qs["statistics"] = format(req.Statistics);
             qs["nocache"] = format(req.NoCache);
             qs["companionapp"] = format(req.CompanionApp);
             qs["previewmode"] = format(req.PreviewMode);
             qs["deviceid"] = format(req.DeviceId);
             qs["region"] = format(req.Region);
             qs["devicetype"] = format(req.DeviceType);
             qs["platformfilter"] = format(req.PlatformFilter);
             qs["clientplatform"] = format(req.ClientPlatform);
             qs["clientappid"] = format(req.ClientAppId);
         }

         string strfmt;
         Dictionary<string, string> appendParams = this.api.AppendDefaultParameters(qs);
         if(appendParams.TryGetValue("format", out strfmt)) 
         {
            try
            {
               var parsedFormat = (DataFormat) Enum.Parse(typeof(DataFormat), strfmt, true);
            } 
            catch(ArgumentException)
            {
            }
         }
         if(appendParams.TryGetValue("compressed", out strfmt)) 
         {
            bool compressed;
            Boolean.TryParse(strfmt, out compressed);
         }

         // The same url is passed to expectJson and captured by the builder lambda, so the request
         // target and the built query share one string.
         string url = this.api.GetUrl("User/SetInstalledAppsCount", qs);
         
         // The lambda q => q.Build(url, qs) is handed to expectJson, which decides when to call
         // it. DefaultJsonParser<BaseResultV3> is the parser given for the response body.
         var rslt = await this.api.expectJson<BaseResultV3>(url, QueryBuilder.Method.POST, QueryBuilder.Type.FORM, q => q.Build(url, qs), new DefaultJsonParser<BaseResultV3>());
         return rslt;
      }
      /// <summary>
      /// Builds the same URL as SetInstalledAppsCount but returns it instead of posting. Any change
      /// to the fields must be made in both methods to keep them matching.
      /// </summary>
      public string GetUrlForSetInstalledAppsCount(SetInstalledAppsCountRequest req = null)
      {
         Query qs = new Query();
   
         if(req != null)
         {
             qs["installedappscount"] = format(req.InstalledAppsCount);
             qs["token"] = format(req.Token);
             qs["uniqueid"] = format(req.UniqueId);
             qs["countrycode"] = format(req.CountryCode);
             qs["osversion"] = format(req.OsVersion);
             qs["clientversion"] = format(req.ClientVersion);
             qs["currentuiculture"] = format(req.CurrentUICulture);
             qs["currentculture"] = format(req.CurrentCulture);
             qs["schemaversion"] = format(req.SchemaVersion);
             qs["format"] = format(req.Format);
             qs["networkinterfacetype"] = format(req.NetworkInterfaceType);
             qs["screenpixelheight"] = format(req.ScreenPixelHeight);
             qs["screenpixelwidth"] = format(req.ScreenPixelWidth);
             qs["statistics"] = format(req.Statistics);
             qs["nocache"] = format(req.NoCache);
             qs["companionapp"] = format(req.CompanionApp);
             qs["previewmode"] = format(req.PreviewMode);
             qs["deviceid"] = format(req.DeviceId);
             qs["region"] = format(req.Region);
             qs["devicetype"] = format(req.DeviceType);
             qs["platformfilter"] = format(req.PlatformFilter);
             qs["clientplatform"] = format(req.ClientPlatform);
             qs["clientappid"] = format(req.ClientAppId);
         }

         string strfmt;
         Dictionary<string, string> appendParams = this.api.AppendDefaultParameters(qs);
         if(appendParams.TryGetValue("format", out strfmt)) 
         {
            try
            {
               var parsedFormat = (DataFormat) Enum.Parse(typeof(DataFormat), strfmt, true);
            } 
            catch(ArgumentException)
            {
            }
         }
         if(appendParams.TryGetValue("compressed", out strfmt)) 
         {
            bool compressed;
            Boolean.TryParse(strfmt, out compressed);
         }
         return this.api.GetUrl("User/SetInstalledAppsCount", qs);
      }
      /// <summary>
      /// Posts a list of user ids to User/Unfollow and returns the parsed BaseResultV3.
      /// </summary>
      public async Task<BaseResultV3> Unfollow(MultiUserRequest q = null)
      {
         Query qs = new Query();
   
         // Both the request and its UserIds list are checked. A request with a null list still
         // gets its context fields below, just no id entries.
         if (q != null && q.UserIds!= null)
         {
            for(int i=0;i<q.UserIds.Count;i++)
            {
              // Each id gets an indexed key. For example, three ids produce userids[0], userids[1]
              // and userids[2], and an empty list adds none.
              qs[$"userids[{i}]"] = format(q.UserIds[i]);
            }
         }
   
         // The id loop and the context fields sit in separate null checks. Ids come first, but the
         // keys are distinct, so neither block overwrites the other.
         if(q != null)
         {
             qs["token"] = format(q.Token);
             qs["uniqueid"] = format(q.UniqueId);
             qs["countrycode"] = format(q.CountryCode);
             qs["osversion"] = format(q.OsVersion);
             qs["clientversion"] = format(q.ClientVersion);
             qs["currentuiculture"] = format(q.CurrentUICulture);
             qs["currentculture"] = format(q.CurrentCulture);
             qs["schemaversion"] = format(q.SchemaVersion);
             qs["format"] = format(q.Format);
             qs["networkinterfacetype"] = format(q.NetworkInterfaceType);
             qs["screenpixelheight"] = format(q.ScreenPixelHeight);
             qs["screenpixelwidth"] = format(q.ScreenPixelWidth);
             qs["statistics"] = format(q.Statistics);
             qs["nocache"] = format(q.NoCache);
             qs["companionapp"] = format(q.CompanionApp);
             qs["previewmode"] = format(q.PreviewMode);
             qs["deviceid"] = format(q.DeviceId);
             qs["region"] = format(q.Region);
             qs["devicetype"] = format(q.DeviceType);
             qs["platformfilter"] = format(q.PlatformFilter);
             qs["clientplatform"] = format(q.ClientPlatform);
             qs["clientappid"] = format(q.ClientAppId);
         }

         string strfmt;
         Dictionary<string, string> appendParams = this.api.AppendDefaultParameters(qs);
         if(appendParams.TryGetValue("format", out strfmt)) 
         {
            try
            {
               var parsedFormat = (DataFormat) Enum.Parse(typeof(DataFormat), strfmt, true);
            } 
            catch(ArgumentException)
            {
            }
         }
         if(appendParams.TryGetValue("compressed", out strfmt)) 
         {
            bool compressed;
            Boolean.TryParse(strfmt, out compressed);
         }

         // At this point qs holds the indexed id keys plus the context fields, and GetUrl turns
         // them into the Unfollow URL.
         string url = this.api.GetUrl("User/Unfollow", qs);
         
         // The builder lambda names its parameter r to keep it apart from the method parameter q,
         // which already holds the request.
         var rslt = await this.api.expectJson<BaseResultV3>(url, QueryBuilder.Method.POST, QueryBuilder.Type.FORM, r => r.Build(url, qs), new DefaultJsonParser<BaseResultV3>());
         return rslt;
      }
      /// <summary>
      /// Returns the Unfollow URL built from the same indexed user id keys and context fields as
      /// Unfollow, without sending it.
      /// </summary>
      public string GetUrlForUnfollow(MultiUserRequest q = null)
      {
         Query qs = new Query();
   
         if (q != null && q.UserIds!= null)
         {
            for(int i=0;i<q.UserIds.Count;i++)
            {
              qs[$"userids[{i}]"] = format(q.UserIds[i]);
            }
         }
   
         if(q != null)
         {
             qs["token"] = format(q.Token);
             qs["uniqueid"] = format(q.UniqueId);
             qs["countrycode"] = format(q.CountryCode);
             qs["osversion"] = format(q.OsVersion);
             qs["clientversion"] = format(q.ClientVersion);
             qs["currentuiculture"] = format(q.CurrentUICulture);
             qs["currentculture"] = format(q.CurrentCulture);
             qs["schemaversion"] = format(q.SchemaVersion);
             qs["format"] = format(q.Format);
             qs["networkinterfacetype"] = format(q.NetworkInterfaceType);
             qs["screenpixelheight"] = format(q.ScreenPixelHeight);
             qs["screenpixelwidth"] = format(q.ScreenPixelWidth);
             qs["statistics"] = format(q.Statistics);
             qs["nocache"] = format(q.NoCache);
             qs["companionapp"] = format(q.CompanionApp);
             qs["previewmode"] = format(q.PreviewMode);
             qs["deviceid"] = format(q.DeviceId);
             qs["region"] = format(q.Region);
             qs["devicetype"] = format(q.DeviceType);
             qs["platformfilter"] = format(q.PlatformFilter);
             qs["clientplatform"] = format(q.ClientPlatform);
             qs["clientappid"] = format(q.ClientAppId);
         }

         string strfmt;
         Dictionary<string, string> appendParams = this.api.AppendDefaultParameters(qs);
         if(appendParams.TryGetValue("format", out strfmt)) 
         {
            try
            {
               var parsedFormat = (DataFormat) Enum.Parse(typeof(DataFormat), strfmt, true);
            } 
            catch(ArgumentException)
            {
            }
         }
         if(appendParams.TryGetValue("compressed", out strfmt)) 
         {
            bool compressed;
            Boolean.TryParse(strfmt, out compressed);
         }
         return this.api.GetUrl("User/Unfollow", qs);
      }
      /// <summary>
      /// Posts the request body to User/UpdateInstalledApps. Unlike the plain POSTs above, it
      /// forwards notifyAfterBytes, notification and chunkTimeout to expectJson. Their defaults are
      /// 0, null and 2000.
      /// </summary>
      public async Task<BaseResultV3> UpdateInstalledApps(UpdateInstalledAppsRequest req = null, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 2000)
      {
         Query qs = new Query();
   
         if(req != null)
         {
             // The body travels as one formatted form entry named "body", alongside the context
             // fields.
             qs["body"] = format(req.Body);
             qs["token"] = format(req.Token);
             qs["uniqueid"] = format(req.UniqueId);
             qs["countrycode"] = format(req.CountryCode);
             qs["osversion"] = format(req.OsVersion);
             qs["clientversion"] = format(req.ClientVersion);
             qs["currentuiculture"] = format(req.CurrentUICulture);
             qs["currentculture"] = format(req.CurrentCulture);
             qs["schemaversion"] = format(req.SchemaVersion);
             qs["format"] = format(req.Format);
             qs["networkinterfacetype"] = format(req.NetworkInterfaceType);
             qs["screenpixelheight"] = format(req.ScreenPixelHeight);
             qs["screenpixelwidth"] = format(req.ScreenPixelWidth);
             qs["statistics"] = format(req.Statistics);
             qs["nocache"] = format(req.NoCache);
             qs["companionapp"] = format(req.CompanionApp);
             qs["previewmode"] = format(req.PreviewMode);
             qs["deviceid"] = format(req.DeviceId);
             qs["region"] = format(req.Region);
             qs["devicetype"] = format(req.DeviceType);
             qs["platformfilter"] = format(req.PlatformFilter);
             qs["clientplatform"] = format(req.ClientPlatform);
             qs["clientappid"] = format(req.ClientAppId);
         }

         string strfmt;
         Dictionary<string, string> appendParams = this.api.AppendDefaultParameters(qs);
         if(appendParams.TryGetValue("format", out strfmt)) 
         {
            try
            {
               var parsedFormat = (DataFormat) Enum.Parse(typeof(DataFormat), strfmt, true);
            } 
            catch(ArgumentException)
            {
            }
         }
         if(appendParams.TryGetValue("compressed", out strfmt)) 
         {
            bool compressed;
            Boolean.TryParse(strfmt, out compressed);
         }

         string url = this.api.GetUrl("User/UpdateInstalledApps", qs);
         
         // The three progress arguments go to expectJson after the parser, in the same order they
         // arrive here.
         var rslt = await this.api.expectJson<BaseResultV3>(url, QueryBuilder.Method.POST, QueryBuilder.Type.FORM, q => q.Build(url, qs), new DefaultJsonParser<BaseResultV3>(),notifyAfterBytes,notification,chunkTimeout);
         return rslt;
      }
      /// <summary>
      /// Returns the UpdateInstalledApps URL. It accepts the same progress parameters as
      /// UpdateInstalledApps, but the URL comes only from req and the default parameters.
      /// </summary>
      public string GetUrlForUpdateInstalledApps(UpdateInstalledAppsRequest req = null, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 2000)
      {
         Query qs = new Query();

         if(req != null)
         {
             qs["body"] = format(req.Body);
             qs["token"] = format(req.Token);
             qs["uniqueid"] = format(req.UniqueId);
             qs["countrycode"] = format(req.CountryCode);
             qs["osversion"] = format(req.OsVersion);
             qs["clientversion"] = format(req.ClientVersion);
             qs["currentuiculture"] = format(req.CurrentUICulture);
             qs["currentculture"] = format(req.CurrentCulture);
             qs["schemaversion"] = format(req.SchemaVersion);
             qs["format"] = format(req.Format);
             qs["networkinterfacetype"] = format(req.NetworkInterfaceType);
             qs["screenpixelheight"] = format(req.ScreenPixelHeight);
             qs["screenpixelwidth"] = format(req.ScreenPixelWidth);
             qs["statistics"] = format(req.Statistics);
             qs["nocache"] = format(req.NoCache);
             qs["companionapp"] = format(req.CompanionApp);
             qs["previewmode"] = format(req.PreviewMode);
             qs["deviceid"] = format(req.DeviceId);
             qs["region"] = format(req.Region);
             qs["devicetype"] = format(req.DeviceType);
             qs["platformfilter"] = format(req.PlatformFilter);
             qs["clientplatform"] = format(req.ClientPlatform);
             qs["clientappid"] = format(req.ClientAppId);
         }

         string strfmt;
         Dictionary<string, string> appendParams = this.api.AppendDefaultParameters(qs);
         if(appendParams.TryGetValue("format", out strfmt)) 
         {
            try
            {
               var parsedFormat = (DataFormat) Enum.Parse(typeof(DataFormat), strfmt, true);
            } 
            catch(ArgumentException)
            {
            }
         }
         if(appendParams.TryGetValue("compressed", out strfmt)) 
         {
            bool compressed;
            Boolean.TryParse(strfmt, out compressed);
         }
         return this.api.GetUrl("User/UpdateInstalledApps", qs);
      }
      /// <summary>
      /// Uploads an avatar image to User/UploadAvatar and returns an
      /// EntityChangedResultV3&lt;UserV3&gt; instead of the plain BaseResultV3 used by the other
      /// sending methods.
      /// </summary>
      public async Task<EntityChangedResultV3<UserV3>> UploadAvatar(UploadImageRequest req = null, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 2000)
      {
         Query qs = new Query();
   
         if(req != null)
         {
             // The image is added as the "image" form entry. How format turns it into a string is
             // up to the base class helper.
             qs["image"] = format(req.Image);
             qs["token"] = format(req.Token);
             qs["uniqueid"] = format(req.UniqueId);
             qs["countrycode"] = format(req.CountryCode);
             qs["osversion"] = format(req.OsVersion);
             qs["clientversion"] = format(req.ClientVersion);
             qs["currentuiculture"] = format(req.CurrentUICulture);
             qs["currentculture"] = format(req.CurrentCulture);
             qs["schemaversion"] = format(req.SchemaVersion);
             qs["format"] = format(req.Format);
             qs["networkinterfacetype"] = format(req.NetworkInterfaceType);
             qs["screenpixelheight"] = format(req.ScreenPixelHeight);
             qs["screenpixelwidth"] = format(req.ScreenPixelWidth);
             qs["statistics"] = format(req.Statistics);
             qs["nocache"] = format(req.NoCache);
             qs["companionapp"] = format(req.CompanionApp);
             qs["previewmode"] = format(req.PreviewMode);
             qs["deviceid"] = format(req.DeviceId);
             qs["region"] = format(req.Region);
             qs["devicetype"] = format(req.DeviceType);
             qs["platformfilter"] = format(req.PlatformFilter);
             qs["clientplatform"] = format(req.ClientPlatform);
             qs["clientappid"] = format(req.ClientAppId);
         }

         string strfmt;
         Dictionary<string, string> appendParams = this.api.AppendDefaultParameters(qs);
         if(appendParams.TryGetValue("format", out strfmt)) 
         {
            try
            {
               var parsedFormat = (DataFormat) Enum.Parse(typeof(DataFormat), strfmt, true);
            } 
            catch(ArgumentException)
            {
            }
         }
         if(appendParams.TryGetValue("compressed", out strfmt)) 
         {
            bool compressed;
            Boolean.TryParse(strfmt, out compressed);
         }

         // Like every method here, the URL is computed before sending, and the same qs supplies
         // both the URL and the form data built in the lambda.
         string url = this.api.GetUrl("User/UploadAvatar", qs);
         
         // The response is parsed with DefaultJsonParser<EntityChangedResultV3<UserV3>>. The
         // progress arguments are passed on just as in UpdateInstalledApps.
         var rslt = await this.api.expectJson<EntityChangedResultV3<UserV3>>(url, QueryBuilder.Method.POST, QueryBuilder.Type.FORM, q => q.Build(url, qs), new DefaultJsonParser<EntityChangedResultV3<UserV3>>(),notifyAfterBytes,notification,chunkTimeout);
         return rslt;
      }
   }
}
