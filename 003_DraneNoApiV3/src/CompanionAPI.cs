using Raldavan.Common;
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.REST;
using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
using DataFormatHelper = DraneNo.WindowsPhone8.Model.REST.DataFormatHelper;

namespace DraneNo.ApiV3
{
    /// <summary>
    /// Client for the Companion API actions
    /// </summary>
    public class CompanionAPI : DraneNoAPIV3Base
    {
        /// <summary>
        /// Initializes a new instance of the CompanionAPI class
        /// </summary>
        public CompanionAPI(IApi api) : base(api) { }

        /// <summary>
        /// Creates a new AppList which is a copy of the existing one.
        /// </summary>
        public async Task<EntityResultV3<AppListV3>> CloneAppList(CloneAppListRequest req = null)
        {
            var query = new Query();

            if (req != null)
            {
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

            DataFormat dataFormat = default(DataFormat);
            bool compressed = false;
            var appendedQuery = api.AppendDefaultParameters(query);
            string parseValue;
            if (appendedQuery.TryGetValue("format", out parseValue))
            {
                try
                {
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), parseValue, true);
                }
                catch (ArgumentException) { }
            }
            if (appendedQuery.TryGetValue("compressed", out parseValue))
            {
                bool comp;
                if (bool.TryParse(parseValue, out comp))
                {
                    compressed = comp;
                }
            }

            var headers = new Dictionary<string, string> {
				{"Content-Type", dataFormat.ConvertToContentType()},
				{"Content-Encoding", compressed ? "gzip" : dataFormat == DataFormat.Binary ? "binary" : "UTF-8"},
			};

            if (dataFormat != DataFormat.Binary && !compressed)
            {
                string result = string.Empty;
#if !DEBUG
                try
                {
#endif
                    result = await api.GetAsync("Companion/CloneAppList", query);

                    var deserialized = result.Deserialize<EntityResultV3<AppListV3>>(dataFormat);
                    if (deserialized.ResultCode != EnumResultCode.Success)
                    {
                        var deserializedResult = result.Deserialize<EntityResultV3<AppListV3>>(dataFormat);
                        throw new APIException<EntityResultV3<AppListV3>>(deserializedResult);
                    }
                    else
                    {
                        return deserialized;
                    }
#if !DEBUG
                }
                catch (WebException ex)
                {
                    string content = null;
                    try
                    {
                        EntityResultV3<AppListV3> errresult = null;
                        if (ex.Response != null)
                        {
                            var isGZip = ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip";
                            using (var responseStream = ex.Response.GetResponseStream())
                            using (var stream = isGZip ? new GZipStream(responseStream, CompressionMode.Decompress) : responseStream)
                            using (var reader = new StreamReader(stream, Encoding.UTF8))
                            {
                                content = reader.ReadToEnd();
                            }

                            errresult = content.Deserialize<EntityResultV3<AppListV3>>(dataFormat);
                            if (errresult == null)
                            {
                                var response = ex.Response as HttpWebResponse;
                                if (response != null && response.StatusCode == HttpStatusCode.NotFound)
                                    errresult = new EntityResultV3<AppListV3> { ResultCode = EnumResultCode.ServiceUnavailable };
                                else
                                    errresult = new EntityResultV3<AppListV3> { ResultCode = EnumResultCode.Undefined, DebugInfo = content };
                            }
                        }
                        else
                        {
                            errresult = new EntityResultV3<AppListV3> { ResultCode = EnumResultCode.ServiceUnavailable };
                        }
                        throw new APIException<EntityResultV3<AppListV3>>(errresult, ex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<EntityResultV3<AppListV3>>(new EntityResultV3<AppListV3>
                        {
                            ResultCode = EnumResultCode.Undefined,
                            DebugInfo = content
                        }, ex.Status);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        var deserializedResult = result.Deserialize<EntityResultV3<AppListV3>>(dataFormat);
                        throw new APIException<EntityResultV3<AppListV3>>(deserializedResult);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<ErrorResultV3>(new ErrorResultV3
                        {
                            ResultCode = EnumResultCode.Undefined,
                            DebugInfo = result
                        }, WebExceptionStatus.Success);
                    }
                }
#endif
            }
            else
            {
                byte[] data = null;
#if !DEBUG
                try
                {
#endif

                    data = await api.GetDataAsync("Companion/CloneAppList", query);

                    return (new MemoryStream(data)).DeserializeStream<EntityResultV3<AppListV3>>(dataFormat, compressed);
#if !DEBUG
                }
                catch (WebException ex)
                {
                    try
                    {
                        byte[] responseStreamData = null;
                        EntityResultV3<AppListV3> result = null;
                        if (ex.Response != null)
                        {
                            responseStreamData = ex.Response.GetResponseStream().ReadToEnd();
                            result = (new MemoryStream(responseStreamData)).DeserializeStream<EntityResultV3<AppListV3>>(dataFormat, compressed);
                        }
                        throw new APIException<EntityResultV3<AppListV3>>(result, ex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<EntityResultV3<AppListV3>>(new EntityResultV3<AppListV3>
                        {
                            ResultCode = EnumResultCode.Undefined
                        }, WebExceptionStatus.Success);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        var result = (new MemoryStream(data)).DeserializeStream<EntityResultV3<AppListV3>>(dataFormat, compressed);
                        throw new APIException<EntityResultV3<AppListV3>>(result);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<EntityResultV3<AppListV3>>(new EntityResultV3<AppListV3>
                        {
                            ResultCode = EnumResultCode.Undefined
                        }, WebExceptionStatus.Success);

                    }
                }
#endif
            }
        }

        /// <summary>
        /// Returns the url for CloneAppList
        /// </summary>
        public string GetUrlForCloneAppList(CloneAppListRequest req = null)
        {
            var query = new Query();

            if (req != null)
            {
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

            DataFormat dataFormat = default(DataFormat);
            bool compressed = false;
            var appendedQuery = api.AppendDefaultParameters(query);
            string parseValue;
            if (appendedQuery.TryGetValue("format", out parseValue))
            {
                try
                {
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), parseValue, true);
                }
                catch (ArgumentException) { }
            }
            if (appendedQuery.TryGetValue("compressed", out parseValue))
            {
                bool comp;
                if (bool.TryParse(parseValue, out comp))
                {
                    compressed = comp;
                }
            }

            return api.GetUrl("Companion/CloneAppList", query);
        }

        /// <summary>
        /// Returns the global AppLists.
        /// </summary>
        public async Task<GlobalListsResultV3> GlobalLists(PersonalizedRequest req = null)
        {
            var query = new Query();

            if (req != null)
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

            DataFormat dataFormat = default(DataFormat);
            bool compressed = false;
            var appendedQuery = api.AppendDefaultParameters(query);
            string parseValue;
            if (appendedQuery.TryGetValue("format", out parseValue))
            {
                try
                {
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), parseValue, true);
                }
                catch (ArgumentException) { }
            }
            if (appendedQuery.TryGetValue("compressed", out parseValue))
            {
                bool comp;
                if (bool.TryParse(parseValue, out comp))
                {
                    compressed = comp;
                }
            }

            var headers = new Dictionary<string, string> {
				{"Content-Type", dataFormat.ConvertToContentType()},
				{"Content-Encoding", compressed ? "gzip" : dataFormat == DataFormat.Binary ? "binary" : "UTF-8"},
			};

            if (dataFormat != DataFormat.Binary && !compressed)
            {
                string result = string.Empty;
#if !DEBUG
                try
                {
#endif
                    result = await api.GetAsync("Companion/GlobalLists", query);

                    var deserialized = result.Deserialize<GlobalListsResultV3>(dataFormat);
                    if (deserialized.ResultCode != EnumResultCode.Success)
                    {
                        var deserializedResult = result.Deserialize<GlobalListsResultV3>(dataFormat);
                        throw new APIException<GlobalListsResultV3>(deserializedResult);
                    }
                    else
                    {
                        return deserialized;
                    }
#if !DEBUG
                }
                catch (WebException ex)
                {
                    string content = null;
                    try
                    {
                        GlobalListsResultV3 errresult = null;
                        if (ex.Response != null)
                        {
                            var isGZip = ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip";
                            using (var responseStream = ex.Response.GetResponseStream())
                            using (var stream = isGZip ? new GZipStream(responseStream, CompressionMode.Decompress) : responseStream)
                            using (var reader = new StreamReader(stream, Encoding.UTF8))
                            {
                                content = reader.ReadToEnd();
                            }

                            errresult = content.Deserialize<GlobalListsResultV3>(dataFormat);
                            if (errresult == null)
                            {
                                var response = ex.Response as HttpWebResponse;
                                if (response != null && response.StatusCode == HttpStatusCode.NotFound)
                                    errresult = new GlobalListsResultV3 { ResultCode = EnumResultCode.ServiceUnavailable };
                                else
                                    errresult = new GlobalListsResultV3 { ResultCode = EnumResultCode.Undefined, DebugInfo = content };
                            }
                        }
                        else
                        {
                            errresult = new GlobalListsResultV3 { ResultCode = EnumResultCode.ServiceUnavailable };
                        }
                        throw new APIException<GlobalListsResultV3>(errresult, ex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<GlobalListsResultV3>(new GlobalListsResultV3
                        {
                            ResultCode = EnumResultCode.Undefined,
                            DebugInfo = content
                        }, ex.Status);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        var deserializedResult = result.Deserialize<GlobalListsResultV3>(dataFormat);
                        throw new APIException<GlobalListsResultV3>(deserializedResult);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<ErrorResultV3>(new ErrorResultV3
                        {
                            ResultCode = EnumResultCode.Undefined,
                            DebugInfo = result
                        }, WebExceptionStatus.Success);
                    }
                }
#endif
            }
            else
            {
                byte[] data = null;
#if !DEBUG
                try
                {
#endif

                    data = await api.GetDataAsync("Companion/GlobalLists", query);

                    return (new MemoryStream(data)).DeserializeStream<GlobalListsResultV3>(dataFormat, compressed);
#if !DEBUG
                }
                catch (WebException ex)
                {
                    try
                    {
                        byte[] responseStreamData = null;
                        GlobalListsResultV3 result = null;
                        if (ex.Response != null)
                        {
                            responseStreamData = ex.Response.GetResponseStream().ReadToEnd();
                            result = (new MemoryStream(responseStreamData)).DeserializeStream<GlobalListsResultV3>(dataFormat, compressed);
                        }
                        throw new APIException<GlobalListsResultV3>(result, ex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<GlobalListsResultV3>(new GlobalListsResultV3
                        {
                            ResultCode = EnumResultCode.Undefined
                        }, WebExceptionStatus.Success);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        var result = (new MemoryStream(data)).DeserializeStream<GlobalListsResultV3>(dataFormat, compressed);
                        throw new APIException<GlobalListsResultV3>(result);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<GlobalListsResultV3>(new GlobalListsResultV3
                        {
                            ResultCode = EnumResultCode.Undefined
                        }, WebExceptionStatus.Success);

                    }
                }
#endif
            }
        }

        /// <summary>
        /// Returns the url for GlobalLists
        /// </summary>
        public string GetUrlForGlobalLists(PersonalizedRequest req = null)
        {
            var query = new Query();

            if (req != null)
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

            DataFormat dataFormat = default(DataFormat);
            bool compressed = false;
            var appendedQuery = api.AppendDefaultParameters(query);
            string parseValue;
            if (appendedQuery.TryGetValue("format", out parseValue))
            {
                try
                {
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), parseValue, true);
                }
                catch (ArgumentException) { }
            }
            if (appendedQuery.TryGetValue("compressed", out parseValue))
            {
                bool comp;
                if (bool.TryParse(parseValue, out comp))
                {
                    compressed = comp;
                }
            }

            return api.GetUrl("Companion/GlobalLists", query);
        }

        /// <summary>
        /// Logs a user in
        /// </summary>
        public async Task<EntityResultV3<UserV3>> Login(LoginRequest req = null)
        {
            var query = new Query();

            if (req != null)
            {
                query["username"] = format(req.Username);
                query["passwordhash"] = format(req.PasswordHash);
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

            DataFormat dataFormat = default(DataFormat);
            bool compressed = false;
            var appendedQuery = api.AppendDefaultParameters(query);
            string parseValue;
            if (appendedQuery.TryGetValue("format", out parseValue))
            {
                try
                {
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), parseValue, true);
                }
                catch (ArgumentException) { }
            }
            if (appendedQuery.TryGetValue("compressed", out parseValue))
            {
                bool comp;
                if (bool.TryParse(parseValue, out comp))
                {
                    compressed = comp;
                }
            }

            var headers = new Dictionary<string, string> {
				{"Content-Type", dataFormat.ConvertToContentType()},
				{"Content-Encoding", compressed ? "gzip" : dataFormat == DataFormat.Binary ? "binary" : "UTF-8"},
			};

            if (dataFormat != DataFormat.Binary && !compressed)
            {
                string result = string.Empty;
#if !DEBUG
                try
                {
#endif
                    result = await api.GetAsync("Companion/Login", query);

                    var deserialized = result.Deserialize<EntityResultV3<UserV3>>(dataFormat);
                    if (deserialized.ResultCode != EnumResultCode.Success)
                    {
                        var deserializedResult = result.Deserialize<EntityResultV3<UserV3>>(dataFormat);
                        throw new APIException<EntityResultV3<UserV3>>(deserializedResult);
                    }
                    else
                    {
                        return deserialized;
                    }
#if !DEBUG
                }
                catch (WebException ex)
                {
                    string content = null;
                    try
                    {
                        EntityResultV3<UserV3> errresult = null;
                        if (ex.Response != null)
                        {
                            var isGZip = ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip";
                            using (var responseStream = ex.Response.GetResponseStream())
                            using (var stream = isGZip ? new GZipStream(responseStream, CompressionMode.Decompress) : responseStream)
                            using (var reader = new StreamReader(stream, Encoding.UTF8))
                            {
                                content = reader.ReadToEnd();
                            }

                            errresult = content.Deserialize<EntityResultV3<UserV3>>(dataFormat);
                            if (errresult == null)
                            {
                                var response = ex.Response as HttpWebResponse;
                                if (response != null && response.StatusCode == HttpStatusCode.NotFound)
                                    errresult = new EntityResultV3<UserV3> { ResultCode = EnumResultCode.ServiceUnavailable };
                                else
                                    errresult = new EntityResultV3<UserV3> { ResultCode = EnumResultCode.Undefined, DebugInfo = content };
                            }
                        }
                        else
                        {
                            errresult = new EntityResultV3<UserV3> { ResultCode = EnumResultCode.ServiceUnavailable };
                        }
                        throw new APIException<EntityResultV3<UserV3>>(errresult, ex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<EntityResultV3<UserV3>>(new EntityResultV3<UserV3>
                        {
                            ResultCode = EnumResultCode.Undefined,
                            DebugInfo = content
                        }, ex.Status);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        var deserializedResult = result.Deserialize<EntityResultV3<UserV3>>(dataFormat);
                        throw new APIException<EntityResultV3<UserV3>>(deserializedResult);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<ErrorResultV3>(new ErrorResultV3
                        {
                            ResultCode = EnumResultCode.Undefined,
                            DebugInfo = result
                        }, WebExceptionStatus.Success);
                    }
                }
#endif
            }
            else
            {
                byte[] data = null;
#if !DEBUG
                try
                {
#endif

                    data = await api.GetDataAsync("Companion/Login", query);

                    return (new MemoryStream(data)).DeserializeStream<EntityResultV3<UserV3>>(dataFormat, compressed);
#if !DEBUG
                }
                catch (WebException ex)
                {
                    try
                    {
                        byte[] responseStreamData = null;
                        EntityResultV3<UserV3> result = null;
                        if (ex.Response != null)
                        {
                            responseStreamData = ex.Response.GetResponseStream().ReadToEnd();
                            result = (new MemoryStream(responseStreamData)).DeserializeStream<EntityResultV3<UserV3>>(dataFormat, compressed);
                        }
                        throw new APIException<EntityResultV3<UserV3>>(result, ex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<EntityResultV3<UserV3>>(new EntityResultV3<UserV3>
                        {
                            ResultCode = EnumResultCode.Undefined
                        }, WebExceptionStatus.Success);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        var result = (new MemoryStream(data)).DeserializeStream<EntityResultV3<UserV3>>(dataFormat, compressed);
                        throw new APIException<EntityResultV3<UserV3>>(result);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<EntityResultV3<UserV3>>(new EntityResultV3<UserV3>
                        {
                            ResultCode = EnumResultCode.Undefined
                        }, WebExceptionStatus.Success);

                    }
                }
#endif
            }
        }

        /// <summary>
        /// Returns the url for Login
        /// </summary>
        public string GetUrlForLogin(LoginRequest req = null)
        {
            var query = new Query();

            if (req != null)
            {
                query["username"] = format(req.Username);
                query["passwordhash"] = format(req.PasswordHash);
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

            DataFormat dataFormat = default(DataFormat);
            bool compressed = false;
            var appendedQuery = api.AppendDefaultParameters(query);
            string parseValue;
            if (appendedQuery.TryGetValue("format", out parseValue))
            {
                try
                {
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), parseValue, true);
                }
                catch (ArgumentException) { }
            }
            if (appendedQuery.TryGetValue("compressed", out parseValue))
            {
                bool comp;
                if (bool.TryParse(parseValue, out comp))
                {
                    compressed = comp;
                }
            }

            return api.GetUrl("Companion/Login", query);
        }
    }
}
