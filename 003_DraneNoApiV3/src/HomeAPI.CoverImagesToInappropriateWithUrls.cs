/*
 * Builds request URLs for the service's Home endpoints and calls them. Each endpoint has a pair of
 * methods. The GetUrlFor method copies the request object's properties into a fresh Query under
 * fixed lowercase keys, passes it to api.AppendDefaultParameters, and has api.GetUrl join it with
 * the endpoint's relative path. The matching async method gets its URL from that builder first and
 * then awaits a task that runs the blocking api.Get call. The pairs share no state except the api
 * instance held by the base class, so calls need no particular order.
 */
#pragma warning disable 162
using System; 
using System.Threading.Tasks;
using System.Net.Sockets;
using Raldavan.Common.REST;
using DraneNo.WindowsPhone8.Model.REST;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
using DataFormatHelper = DraneNo.WindowsPhone8.Model.REST.DataFormatHelper;

namespace DraneNo.ApiV3
{
    public partial class HomeAPI : DraneNoAPIV3Base
    {

        /// <summary>
        /// The api passed here goes to the base class, and every method below reaches it as the api
        /// member. It supplies the default parameters, the URL building and the HTTP GET, so all
        /// requests from this class go through the same instance.
        /// </summary>
        public HomeAPI(Raldavan.Common.REST.IApi api) : base(api)
        {
        }



        /// <summary>
        /// Invokes Home/CoverImagesWP8
        ///</summary>
        
        public async Task<DraneNo.WindowsPhone8.Model.Models.EntityResultV3<DraneNo.WindowsPhone8.Model.Models.CoverImagesV4>> CoverImagesWP8(DraneNo.WindowsPhone8.Model.Models.Requests.CoverImageRequest req = null)
        {
            // The URL is built before any task starts. Because this is an async method, an
            // exception thrown while building it faults the returned task instead of being thrown
            // directly, and no request is sent.
            var url = GetUrlForCoverImagesWP8(req: req);

            // api.Get is synchronous, so it is wrapped in Task.Factory.StartNew and the caller can
            // await it rather than block. StartNew schedules on TaskScheduler.Current, so the task
            // goes to the thread pool only when no other scheduler is current.
            var result = Task.Factory.StartNew(() =>
            {
                var rr = api.Get<DraneNo.WindowsPhone8.Model.Models.EntityResultV3<DraneNo.WindowsPhone8.Model.Models.CoverImagesV4>>(url);
                return rr;
            });
            // Awaiting the task passes on the deserialized result, or rethrows any exception
            // raised inside api.Get, such as a network failure.
            return await result;
        }

        /// <summary>
        /// Returns the url for invoking Home/CoverImagesWP8  without executing it
        /// </summary>
#pragma warning disable 672
        public string GetUrlForCoverImagesWP8(DraneNo.WindowsPhone8.Model.Models.Requests.CoverImageRequest req = null)
        {
            // A new Query is created on every call, so keys from one call can never carry over
            // into the URL of another.
            var parms = new Query();
 
            // Add the parameters themselves
            if (req != null)
            {
 
                // Keys are set only when req is not null. With a null req the Query reaches the
                // defaults step empty. Each value goes through the base class's format helper
                // before it is stored under its lowercase key.
                parms["countrycode"] = format(req.CountryCode);
 
                parms["osversion"] = format(req.OsVersion);
 
                parms["clientversion"] = format(req.ClientVersion);
 
                parms["currentuiculture"] = format(req.CurrentUICulture);
 
                parms["currentculture"] = format(req.CurrentCulture);
 
                parms["schemaversion"] = format(req.SchemaVersion);
 
                // The "format" key written here comes from the request. The same key name is
                // looked up again further down in the object returned by AppendDefaultParameters.
                parms["format"] = format(req.Format);
 
                parms["networkinterfacetype"] = format(req.NetworkInterfaceType);
 
                parms["screenpixelheight"] = format(req.ScreenPixelHeight);
 
                parms["screenpixelwidth"] = format(req.ScreenPixelWidth);
 
                parms["statistics"] = format(req.Statistics);
 
                parms["nocache"] = format(req.NoCache);
 
                parms["companionapp"] = format(req.CompanionApp);
 
                parms["previewmode"] = format(req.PreviewMode);
 
                parms["deviceid"] = format(req.DeviceId);
 
                parms["region"] = format(req.Region);
 
                parms["devicetype"] = format(req.DeviceType);
 
                parms["platformfilter"] = format(req.PlatformFilter);
 
                parms["clientplatform"] = format(req.ClientPlatform);
 
                parms["clientappid"] = format(req.ClientAppId);
 
            }
			
            // AppendDefaultParameters is given the Query built so far. The object it returns is
            // what the two lookups below check for "format" and "compressed".
            var pvDefaults = api.AppendDefaultParameters(parms);
            string pvFormat;
            // When a "format" entry exists, its text is parsed into DataFormat with ignoreCase set
            // to true, so a value that differs from a member name only in letter case still
            // parses. Enum.Parse throws ArgumentException for text that names no member, and
            // catching it here lets URL building go on.
            if (pvDefaults.TryGetValue("format", out pvFormat))
            {
                try
                {
                    var format = (DataFormat)Enum.Parse(typeof(DataFormat), pvFormat, true);
                }
                catch (ArgumentException ae)
                {
                }
            }
            string pvCompressed;
            // bool.TryParse never throws. It accepts "true" or "false" in any letter case, with
            // surrounding whitespace allowed, and returns false for any other text, including
            // null.
            if (pvDefaults.TryGetValue("compressed", out pvCompressed))
            {
                bool pvcompressed;
                bool.TryParse(pvCompressed, out pvcompressed);
            }

            // api.GetUrl joins the relative path with parms. Only the URL string is returned;
            // nothing is sent, which lets a caller inspect or reuse the address.
            return api.GetUrl("Home/CoverImagesWP8", parms);
        }

        /// <summary>
        /// Invokes Home/Empty
        ///</summary>
        
        public async Task Empty()
        {
            // Home/Empty takes no request object, so its URL holds only what the defaults step and
            // api.GetUrl add.
            var url = GetUrlForEmpty();

            // The non-generic api.Get is used here because there is no response body to
            // deserialize. The task therefore only reports whether the call finished or failed.
            var result = Task.Factory.StartNew(() =>
            {
                var rr = api.Get(url);
            });
            // Awaiting still matters even without a result: it is how an exception from api.Get
            // reaches the caller.
            await result;
        }

        /// <summary>
        /// Returns the url for invoking Home/Empty  without executing it
        /// </summary>
#pragma warning disable 672
        public string GetUrlForEmpty()
        {
            // Nothing is added to parms before the defaults step, because this endpoint takes no
            // request fields.
            var parms = new Query();
 
            // Add the parameters themselves
			
            var pvDefaults = api.AppendDefaultParameters(parms);
            string pvFormat;
            if (pvDefaults.TryGetValue("format", out pvFormat))
            {
                try
                {
                    var format = (DataFormat)Enum.Parse(typeof(DataFormat), pvFormat, true);
                }
                catch (ArgumentException ae)
                {
                }
            }
            string pvCompressed;
            if (pvDefaults.TryGetValue("compressed", out pvCompressed))
            {
                bool pvcompressed;
                bool.TryParse(pvCompressed, out pvcompressed);
            }

            // The relative path "Home/Empty" is joined with the parameters, exactly as the other
            // builders do.
            return api.GetUrl("Home/Empty", parms);
        }

        /// <summary>
        /// Invokes Home/FeaturedMetadata
        ///</summary>
        
        public async Task<DraneNo.WindowsPhone8.Model.Models.FeaturedMetadata> FeaturedMetadata(DraneNo.WindowsPhone8.Model.Models.Requests.RequestBaseV3 req = null)
        {
            // FeaturedMetadata takes the base request type RequestBaseV3, so it uses only the
            // twenty shared keys, the same set CoverImagesWP8 sends.
            var url = GetUrlForFeaturedMetadata(req: req);

            var result = Task.Factory.StartNew(() =>
            {
                // The response is deserialized straight into FeaturedMetadata, with no
                // EntityResultV3 wrapper around it, unlike the cover images call.
                var rr = api.Get<DraneNo.WindowsPhone8.Model.Models.FeaturedMetadata>(url);
                return rr;
            });
            return await result;
        }

        /// <summary>
        /// Returns the url for invoking Home/FeaturedMetadata  without executing it
        /// </summary>
#pragma warning disable 672
        public string GetUrlForFeaturedMetadata(DraneNo.WindowsPhone8.Model.Models.Requests.RequestBaseV3 req = null)
        {
            var parms = new Query();
 
            // Add the parameters themselves
            if (req != null)
            {
 
                // These twenty assignments come in the same order as in GetUrlForCoverImagesWP8,
                // from countrycode down to clientappid.
                parms["countrycode"] = format(req.CountryCode);
 
                parms["osversion"] = format(req.OsVersion);
 
                parms["clientversion"] = format(req.ClientVersion);
 
                parms["currentuiculture"] = format(req.CurrentUICulture);
 
                parms["currentculture"] = format(req.CurrentCulture);
 
                parms["schemaversion"] = format(req.SchemaVersion);
 
                parms["format"] = format(req.Format);
 
                parms["networkinterfacetype"] = format(req.NetworkInterfaceType);
 
                parms["screenpixelheight"] = format(req.ScreenPixelHeight);
 
                parms["screenpixelwidth"] = format(req.ScreenPixelWidth);
 
                parms["statistics"] = format(req.Statistics);
 
                parms["nocache"] = format(req.NoCache);
 
                parms["companionapp"] = format(req.CompanionApp);
 
                parms["previewmode"] = format(req.PreviewMode);
 
                parms["deviceid"] = format(req.DeviceId);
 
                parms["region"] = format(req.Region);
 
                parms["devicetype"] = format(req.DeviceType);
 
                parms["platformfilter"] = format(req.PlatformFilter);
 
                parms["clientplatform"] = format(req.ClientPlatform);
 
                parms["clientappid"] = format(req.ClientAppId);
 
            }
			
            // The defaults step and both lookups are identical in every builder in this class, so
            // a change to one should be copied to all of them.
            var pvDefaults = api.AppendDefaultParameters(parms);
            string pvFormat;
            if (pvDefaults.TryGetValue("format", out pvFormat))
            {
                try
                {
                    var format = (DataFormat)Enum.Parse(typeof(DataFormat), pvFormat, true);
                }
                catch (ArgumentException ae)
                {
                }
            }
            string pvCompressed;
            if (pvDefaults.TryGetValue("compressed", out pvCompressed))
            {
                bool pvcompressed;
                bool.TryParse(pvCompressed, out pvcompressed);
            }

            // The relative path "Home/FeaturedMetadata" is combined with the parameters, and the
            // URL is returned without being called.
            return api.GetUrl("Home/FeaturedMetadata", parms);
        }

        /// <summary>
        /// Invokes Home/FeaturedWP8
        ///</summary>
        
        public async Task<DraneNo.WindowsPhone8.Model.Models.FeaturedResultV3> FeaturedWP8(DraneNo.WindowsPhone8.Model.Models.Requests.FeaturedRequest req = null)
        {
            // FeaturedWP8 takes a FeaturedRequest, and its builder sends three more keys than the
            // base request does.
            var url = GetUrlForFeaturedWP8(req: req);

            var result = Task.Factory.StartNew(() =>
            {
                // The response type is FeaturedResultV3. Deserializing it is left entirely to
                // api.Get.
                var rr = api.Get<DraneNo.WindowsPhone8.Model.Models.FeaturedResultV3>(url);
                return rr;
            });
            return await result;
        }

        /// <summary>
        /// Returns the url for invoking Home/FeaturedWP8  without executing it
        /// </summary>
#pragma warning disable 672
        public string GetUrlForFeaturedWP8(DraneNo.WindowsPhone8.Model.Models.Requests.FeaturedRequest req = null)
        {
            var parms = new Query();
 
            // Add the parameters themselves
            if (req != null)
            {
 
                // entityid, token and uniqueid are set first, ahead of the twenty shared keys, and
                // are the extra fields that FeaturedRequest carries.
                parms["entityid"] = format(req.EntityId);
 
                parms["token"] = format(req.Token);
 
                parms["uniqueid"] = format(req.UniqueId);
 
                parms["countrycode"] = format(req.CountryCode);
 
                parms["osversion"] = format(req.OsVersion);
 
                parms["clientversion"] = format(req.ClientVersion);
 
                parms["currentuiculture"] = format(req.CurrentUICulture);
 
                parms["currentculture"] = format(req.CurrentCulture);
 
                parms["schemaversion"] = format(req.SchemaVersion);
 
                parms["format"] = format(req.Format);
 
                parms["networkinterfacetype"] = format(req.NetworkInterfaceType);
 
                parms["screenpixelheight"] = format(req.ScreenPixelHeight);
 
                parms["screenpixelwidth"] = format(req.ScreenPixelWidth);
 
                parms["statistics"] = format(req.Statistics);
 
                parms["nocache"] = format(req.NoCache);
 
                parms["companionapp"] = format(req.CompanionApp);
 
                parms["previewmode"] = format(req.PreviewMode);
 
                parms["deviceid"] = format(req.DeviceId);
 
                parms["region"] = format(req.Region);
 
                parms["devicetype"] = format(req.DeviceType);
 
                parms["platformfilter"] = format(req.PlatformFilter);
 
                parms["clientplatform"] = format(req.ClientPlatform);
 
                parms["clientappid"] = format(req.ClientAppId);
 
            }
			
            // The defaults object is read only after every request key has been written to parms.
            var pvDefaults = api.AppendDefaultParameters(parms);
            string pvFormat;
            if (pvDefaults.TryGetValue("format", out pvFormat))
            {
                try
                {
                    var format = (DataFormat)Enum.Parse(typeof(DataFormat), pvFormat, true);
                }
                catch (ArgumentException ae)
                {
                }
            }
            string pvCompressed;
            if (pvDefaults.TryGetValue("compressed", out pvCompressed))
            {
                bool pvcompressed;
                bool.TryParse(pvCompressed, out pvcompressed);
            }

            // The relative path "Home/FeaturedWP8" is combined with the parameters built above.
            return api.GetUrl("Home/FeaturedWP8", parms);
        }

        /// <summary>
        /// Invokes Home/GetAppCategories
        ///</summary>
        
        public async Task<DraneNo.WindowsPhone8.Model.Models.GetAppCategoriesResultV3> GetAppCategories(DraneNo.WindowsPhone8.Model.Models.Requests.PersonalizedRequest req = null)
        {
            // GetAppCategories takes a PersonalizedRequest, and the result comes back as
            // GetAppCategoriesResultV3.
            var url = GetUrlForGetAppCategories(req: req);

            var result = Task.Factory.StartNew(() =>
            {
                var rr = api.Get<DraneNo.WindowsPhone8.Model.Models.GetAppCategoriesResultV3>(url);
                return rr;
            });
            return await result;
        }

        /// <summary>
        /// Returns the url for invoking Home/GetAppCategories  without executing it
        /// </summary>
#pragma warning disable 672
        public string GetUrlForGetAppCategories(DraneNo.WindowsPhone8.Model.Models.Requests.PersonalizedRequest req = null)
        {
            var parms = new Query();
 
            // Add the parameters themselves
            if (req != null)
            {
 
                // PersonalizedRequest adds token and uniqueid to the shared keys, but not the
                // entityid that FeaturedRequest has.
                parms["token"] = format(req.Token);
 
                parms["uniqueid"] = format(req.UniqueId);
 
                parms["countrycode"] = format(req.CountryCode);
 
                parms["osversion"] = format(req.OsVersion);
 
                parms["clientversion"] = format(req.ClientVersion);
 
                parms["currentuiculture"] = format(req.CurrentUICulture);
 
                parms["currentculture"] = format(req.CurrentCulture);
 
                parms["schemaversion"] = format(req.SchemaVersion);
 
                parms["format"] = format(req.Format);
 
                parms["networkinterfacetype"] = format(req.NetworkInterfaceType);
 
                parms["screenpixelheight"] = format(req.ScreenPixelHeight);
 
                parms["screenpixelwidth"] = format(req.ScreenPixelWidth);
 
                parms["statistics"] = format(req.Statistics);
 
                parms["nocache"] = format(req.NoCache);
 
                parms["companionapp"] = format(req.CompanionApp);
 
                parms["previewmode"] = format(req.PreviewMode);
 
                parms["deviceid"] = format(req.DeviceId);
 
                parms["region"] = format(req.Region);
 
                parms["devicetype"] = format(req.DeviceType);
 
                parms["platformfilter"] = format(req.PlatformFilter);
 
                parms["clientplatform"] = format(req.ClientPlatform);
 
                parms["clientappid"] = format(req.ClientAppId);
 
            }
			
            // Even with a null req, this step still runs and its result is still checked for
            // "format" and "compressed".
            var pvDefaults = api.AppendDefaultParameters(parms);
            string pvFormat;
            if (pvDefaults.TryGetValue("format", out pvFormat))
            {
                try
                {
                    var format = (DataFormat)Enum.Parse(typeof(DataFormat), pvFormat, true);
                }
                catch (ArgumentException ae)
                {
                }
            }
            string pvCompressed;
            if (pvDefaults.TryGetValue("compressed", out pvCompressed))
            {
                bool pvcompressed;
                bool.TryParse(pvCompressed, out pvcompressed);
            }

            // The relative path "Home/GetAppCategories" is combined with the parameters built
            // above.
            return api.GetUrl("Home/GetAppCategories", parms);
        }

        /// <summary>
        /// Invokes Home/Inappropriate
        ///</summary>
        
        public async Task<DraneNo.WindowsPhone8.Model.Models.BaseResultV3> Inappropriate(DraneNo.WindowsPhone8.Model.Models.Requests.ReportInappropriateContentRequest req = null, int notifyAfterBytes = 0, Action<Int64, Int64> notification = null, int chunkTimeout = 2000)
        {
            // All four arguments are passed by name to the URL builder, so its parameter list must
            // keep these same names.
            var url = GetUrlForInappropriate(req: req, notifyAfterBytes: notifyAfterBytes, notification: notification, chunkTimeout: chunkTimeout);

            var result = Task.Factory.StartNew(() =>
            {
                // The reply is read as BaseResultV3, with no type specific to this endpoint.
                var rr = api.Get<DraneNo.WindowsPhone8.Model.Models.BaseResultV3>(url);
                return rr;
            });
            return await result;
        }

        /// <summary>
        /// Returns the url for invoking Home/Inappropriate  without executing it
        /// </summary>
#pragma warning disable 672
        public string GetUrlForInappropriate(DraneNo.WindowsPhone8.Model.Models.Requests.ReportInappropriateContentRequest req = null, int notifyAfterBytes = 0, Action<Int64, Int64> notification = null, int chunkTimeout = 2000)
        {
            var parms = new Query();
 
            // Add the parameters themselves
            if (req != null)
            {
 
                // entityid and entitytype are both set here. This makes
                // ReportInappropriateContentRequest the only request type in this class that sends
                // entitytype, followed by token, uniqueid and the shared keys.
                parms["entityid"] = format(req.EntityId);
 
                parms["entitytype"] = format(req.EntityType);
 
                parms["token"] = format(req.Token);
 
                parms["uniqueid"] = format(req.UniqueId);
 
                parms["countrycode"] = format(req.CountryCode);
 
                parms["osversion"] = format(req.OsVersion);
 
                parms["clientversion"] = format(req.ClientVersion);
 
                parms["currentuiculture"] = format(req.CurrentUICulture);
 
                parms["currentculture"] = format(req.CurrentCulture);
 
                parms["schemaversion"] = format(req.SchemaVersion);
 
                parms["format"] = format(req.Format);
 
                parms["networkinterfacetype"] = format(req.NetworkInterfaceType);
 
                parms["screenpixelheight"] = format(req.ScreenPixelHeight);
 
                parms["screenpixelwidth"] = format(req.ScreenPixelWidth);
 
                parms["statistics"] = format(req.Statistics);
 
                parms["nocache"] = format(req.NoCache);
 
                parms["companionapp"] = format(req.CompanionApp);
 
                parms["previewmode"] = format(req.PreviewMode);
 
                parms["deviceid"] = format(req.DeviceId);
 
                parms["region"] = format(req.Region);
 
                parms["devicetype"] = format(req.DeviceType);
 
                parms["platformfilter"] = format(req.PlatformFilter);
 
                parms["clientplatform"] = format(req.ClientPlatform);
 
                parms["clientappid"] = format(req.ClientAppId);
 
            }
			
            // The defaults step runs after all twenty-four request keys are set, the most of any
            // builder in this class.
            var pvDefaults = api.AppendDefaultParameters(parms);
            string pvFormat;
            if (pvDefaults.TryGetValue("format", out pvFormat))
            {
                try
                {
                    var format = (DataFormat)Enum.Parse(typeof(DataFormat), pvFormat, true);
                }
                catch (ArgumentException ae)
                {
                }
            }
            string pvCompressed;
            if (pvDefaults.TryGetValue("compressed", out pvCompressed))
            {
                bool pvcompressed;
                bool.TryParse(pvCompressed, out pvcompressed);
            }

            // The relative path "Home/Inappropriate" is combined with the parameters. As with
            // every builder here, the URL is only built and returned, never sent.
            return api.GetUrl("Home/Inappropriate", parms);
        }
    }
}
