/*
 * Sends two v3 user calls through the api client: User/Unfollow as a GET, and
 * User/UpdateInstalledApps as a POST that carries the request object. Each method copies its
 * request into a Query and lets api.AppendDefaultParameters merge in defaults. It then reads the
 * effective format and compressed values from that merged set to choose how the reply is read.
 * Replies are decoded into BaseResultV3, and a result code other than Success is raised as an
 * APIException with WebExceptionStatus.Success. The try/catch blocks turn transport and decoding
 * failures into an APIException carrying a result object and a status.
 */
using DraneNo.WindowsPhone8.Core.Common;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using Raldavan.Common.Serialization;
using Raldavan.Common.REST;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using BitConverter = System.BitConverter;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Xml;
using Raldavan.Common;
using DraneNo.WindowsPhone8.Model;
using DraneNo.WindowsPhone8.Model.Constants;
using DraneNo.WindowsPhone8.Model.REST;
using MultipartExtensions = DraneNo.WindowsPhone8.Core.Extensions.MultipartExtensions;
using WindowsDispatcher = System.Windows.Threading.Dispatcher;

namespace DraneNo.ApiV3
{
    /// <summary>
    /// Both methods follow the same order: build the query, settle the format from the merged
    /// parameters, make the call, then check the result code.
    /// </summary>
    public class UserAPI : DraneNoAPIV3Base
    {
        /// <summary>
        /// <para>The content of /v3/user/unfollow response depends upon the provide query and the Accept http header.</para>
        /// </summary>
        /// <returns>
        /// The content of /v3/user/unfollow response depends upon the provide query and the Accept http header.
        /// </returns>
        public async Task<BaseResultV3> User_UnfollowAsync(MultiUserRequest q)
        {
            // Request fields travel as query parameters, and list entries are indexed, so two user
            // ids become userids[0] and userids[1].
            Query query = new Query();
            if (q.UserIds != null)
                for (int i = 0; i < q.UserIds.Count; i++)
                    query[string.Format("userids[{0}]", i)] = format(q.UserIds[i]);
            if (q != null)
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
            // Xml is used unless the merged parameters name another format, so a format added by
            // AppendDefaultParameters counts as well as q.Format.
            var dataFormat = DataFormat.Xml;
            var compressed = false;
            var parms = api.AppendDefaultParameters(query);
            string value;
            if (parms.TryGetValue("format", out value))
            {
                try
                {
                    // Parsing ignores case, so json selects DataFormat.Json; an unknown name
                    // throws ArgumentException, which is swallowed so the Xml default stays.
                    dataFormat = (DataFormat) Enum.Parse(typeof (DataFormat), value, true);
                }
                catch (ArgumentException)
                {
                }
            }

            bool status;
            // bool.TryParse accepts true or false in any letter case; a missing or unparsable
            // value leaves compressed false.
            if (parms.TryGetValue("compressed", out value) && bool.TryParse(value, out status ))
            {
                compressed = status;
            }

            // Content-Encoding is gzip when compressed, otherwise binary for the Binary format and
            // UTF-8 for the rest; for example, uncompressed Json gives UTF-8.
            var headers = new Dictionary<string, string>
            {
                {"Content-Type", dataFormat.ConvertToContentType()},
                {
                    "Content-Encoding", compressed ? "gzip" : dataFormat == DataFormat.Binary ? "binary" : "UTF-8"
                }
            };
            string result = string.Empty;
            BaseResultV3 resultObject = null;


            // Binary or compressed replies are read as raw bytes. This branch returns or throws on
            // every path, so the text path below runs only for uncompressed formats other than
            // Binary.
            if (dataFormat == DataFormat.Binary || compressed)
            {
                // data stays null if GetDataAsync throws, and the general handler below depends on
                // that to end in ServerError.
                byte[] data = null;
                try
                    {
                        var resultData = await api.GetDataAsync("User/Unfollow", query);
                        data = resultData;
                        var binaryResult = new MemoryStream(data).DeserializeStream<BaseResultV3>(dataFormat, compressed);
                        // Any code other than Success is raised with WebExceptionStatus.Success:
                        // the transport worked but the API reported a failure.
                        if (binaryResult.ResultCode != EnumResultCode.Success)
                            throw new APIException<DraneNo.WindowsPhone8.Model.Models.BaseResultV3>(binaryResult, WebExceptionStatus.Success);
                        return binaryResult;
                    }
                catch (WebException ex)
                {
                    byte[] errorData = null;
                    try
                    {
                        BaseResultV3 apiResult = null;
                        // Without a response, for example after a timeout, apiResult stays null
                        // and the exception carries only ex.Status.
                        if (ex.Response != null)
                        {
                            // The error body is decoded with the same format and compression
                            // settings as a normal reply.
                            var responseData = ex.Response.GetResponseStream().ReadToEnd(false);
                            errorData = responseData;
                            apiResult = new MemoryStream(errorData).DeserializeStream<BaseResultV3>(dataFormat, compressed);
                        }
                        throw new APIException<DraneNo.WindowsPhone8.Model.Models.BaseResultV3>(apiResult, ex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // Reading or decoding the error body threw, so a bare ServerError result
                        // is reported instead.
                        throw new APIException<DraneNo.WindowsPhone8.Model.Models.BaseResultV3>(new BaseResultV3
                        {
                            ResultCode = EnumResultCode.ServerError
                        }, WebExceptionStatus.Success);
                    }
                }
                catch (Exception)
                {
                    // Other failures decode the downloaded bytes again and raise that result. If
                    // the download itself threw, data is null, new MemoryStream(null) throws
                    // ArgumentNullException, and the handler below reports ServerError.
                    try
                    {
                        var serializeStream = new MemoryStream(data).DeserializeStream<BaseResultV3>(dataFormat, compressed);
                        throw new APIException<DraneNo.WindowsPhone8.Model.Models.BaseResultV3>(serializeStream, WebExceptionStatus.Success);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<DraneNo.WindowsPhone8.Model.Models.BaseResultV3>(new BaseResultV3
                        {
                            ResultCode = EnumResultCode.ServerError
                        }, WebExceptionStatus.Success);
                    }
                }
                
            }
            try
            {
                // Text path: the reply arrives as a string and is decoded with the chosen format.
                var resultDataString = await api.GetAsync("User/Unfollow", query);
                result = resultDataString;

                resultObject = result.Deserialize<BaseResultV3>(dataFormat);
                if (resultObject.ResultCode != EnumResultCode.Success)
                {
                    // The failing reply is decoded a second time into a new object, and that
                    // object is the one raised.
                    var apiResponse = result.Deserialize<BaseResultV3>(dataFormat);
                    throw new APIException<DraneNo.WindowsPhone8.Model.Models.BaseResultV3>(apiResponse, WebExceptionStatus.Success);
                }
            }
            catch (WebException ex)
            {
                string errorBody = null;
                try
                {
                    BaseResultV3 eai = null;
                    if (ex.Response != null)
                    {
                        var isGzip = false;
                        // The response header, not the compressed parameter, decides whether the
                        // error body is decompressed. The == comparison is case-sensitive, so only
                        // the exact value gzip triggers decompression.
                        if (ex.Response.Headers[System.Net.HttpRequestHeader.ContentEncoding] == "gzip")
                        {
                            isGzip = true;
                        }
                        using (var stream = ex.Response.GetResponseStream())
                        {
                            // Disposing the GZipStream also closes the response stream it wraps;
                            // the outer using covers the uncompressed case.
                            using (Stream bodyStream = isGzip
                                ? new GZipStream(stream, CompressionMode.Decompress)
                                : stream)
                            {
                                // The body is read as UTF-8 text before it is decoded, so
                                // DebugInfo can keep it verbatim.
                                using (var reader = new StreamReader(bodyStream, Encoding.UTF8))
                                {
                                    errorBody = reader.ReadToEnd();
                                }
                            }
                        }
                        eai = errorBody.Deserialize<BaseResultV3>(dataFormat);
                        // A body that decodes to null is classed by HTTP status: 404 becomes
                        // NotFound, and anything else becomes ServerError with the raw body in
                        // DebugInfo.
                        if (eai == null)
                        {
                            var response = ex.Response as HttpWebResponse;
                            if (response != null && response.StatusCode == HttpStatusCode.NotFound)
                            {
                                eai = new BaseResultV3{ ResultCode = EnumResultCode.NotFound };
                            }
                            else
                            {
                                eai = new BaseResultV3 { ResultCode = EnumResultCode.ServerError , DebugInfo = errorBody };
                            }
                        }       
                    }
                    else
                    {
                        // No response at all, as with a connection failure, is reported as
                        // NotFound.
                        eai = new BaseResultV3 { ResultCode = EnumResultCode.NotFound };
                    }
                    // ex.Status is passed on so callers can tell transport failures such as
                    // Timeout or ConnectFailure from API errors, which carry Success.
                    throw new APIException<DraneNo.WindowsPhone8.Model.Models.BaseResultV3>(eai, ex.Status);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (Exception)
                {
                    // errorBody holds whatever body was read before the failure, or null if reading
                    // never finished.
                    throw new APIException<DraneNo.WindowsPhone8.Model.Models.BaseResultV3>(new BaseResultV3
                    {
                        ResultCode = EnumResultCode.ServerError,
                        DebugInfo = errorBody
                    }, ex.Status);
                }
            }
            catch (Exception)
            {
                // Other exceptions from the try decode whatever text was received; result still
                // holds its initial value when GetAsync itself threw.
                try
                {
                    var serializeString = result.Deserialize<BaseResultV3>(dataFormat);
                    throw new APIException<DraneNo.WindowsPhone8.Model.Models.BaseResultV3>(serializeString, WebExceptionStatus.Success);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (Exception)
                {
                    // If that decoding also fails, the raw text goes out in DebugInfo. The
                    // exception's type argument is ErrorResultV3 here, not BaseResultV3, which
                    // matters to handlers that catch the generic type.
                    throw new APIException<ErrorResultV3>(new ErrorResultV3
                    {
                        ResultCode = EnumResultCode.ServerError,
                        DebugInfo = result
                    }, WebExceptionStatus.Success);
                }
            }
            // Reached only when the reply decoded with code Success.
            return resultObject;
        }

        /// <summary>
        /// notification is handed to PostAsync and PostDataAsync as their notify argument.
        /// </summary>
        public async Task<BaseResultV3> User_UpdateInstalledAppsAsync(UpdateInstalledAppsRequest req, int notifyAfterBytes,
            Action<long, long> notification, int chunkTimeout)
        {
            // Add and Remove entries are indexed separately: two additions and one removal give
            // add[0], add[1] and remove[0].
            Query query = new Query();
            if (req.Add != null)
            {
                for (int i = 0; i < req.Add.Count; i++)
                {
                    query[string.Format("add[{0}]", i)] = format(req.Add[i]);
                }
            }

            if (req.Remove != null)
            {
                for (int i = 0; i < req.Remove.Count; i++)
                {
                    query[string.Format("remove[{0}]", i)] = format(req.Remove[i]);
                }
            }

            if (req != null)
            {
                // appinfofacetids is the one scalar field that Unfollow does not send.
                query["appinfofacetids"] = format(req.AppInfoFacetIds);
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
            // Unlike Unfollow, Binary is the default when the merged parameters name no format.
            var dataFormat = DataFormat.Binary;
            var compressed = false;
            var parms = api.AppendDefaultParameters(query);
            string value;
            if (parms.TryGetValue("format", out value))
            {
                try
                {
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), value, true);
                }
                catch (ArgumentException)
                {
                }
            }

            bool status;
            if (parms.TryGetValue("compressed", out value) && bool.TryParse(value, out status))
            {
                compressed = status;
            }

            var headers = new Dictionary<string, string>
            {
                {"Content-Type", dataFormat.ConvertToContentType()},
                {
                    "Content-Encoding", compressed ? "gzip" : dataFormat == DataFormat.Binary ? "binary" : "UTF-8"
                }
            };
            // Xml and Json post the request and parse a string reply. This branch has no handlers,
            // so WebExceptions and decoding errors reach the caller unwrapped.
            if (dataFormat == DataFormat.Xml || dataFormat == DataFormat.Json)
            {
                // The request object is sent as the body, along with the query, the headers built
                // above and the progress callback.
                var reqString = await api.PostAsync("User/UpdateInstalledApps", query, req, dataFormat, compressed, headers, notify: notification);
                var result = reqString.Deserialize<BaseResultV3>(dataFormat);
                if (result.ResultCode != EnumResultCode.Success)
                {
                    var apiResult = reqString.Deserialize<BaseResultV3>(dataFormat);
                    throw new APIException<BaseResultV3>(apiResult, WebExceptionStatus.Success);
                }
                return result;
            }

            // Every other format, Binary by default, takes the multipart path. bytesRequet holds
            // the request serialized by MultipartExtensions; it is built before the call and only
            // the last general handler reads it.
            byte[] bytesRequet = null;
            var stRequest = new MemoryStream();
            var msRequest = MultipartExtensions.SerializeObjects(stRequest, dataFormat, compressed, req);
            bytesRequet = msRequest.ToArray();

            try
            {
                // PostDataAsync returns raw bytes, which are decoded asynchronously with the
                // chosen format and compression.
                var reqString = await api.PostDataAsync("User/UpdateInstalledApps", query, req, dataFormat, compressed, headers, notify: notification);
                var bytesResponse = reqString;
                var binaryResult = await MultipartExtensions.DeserializeStream<BaseResultV3>(new MemoryStream(bytesResponse), dataFormat, compressed, true);
                if (binaryResult.ResultCode != EnumResultCode.Success)
                    throw new APIException<BaseResultV3>(binaryResult, WebExceptionStatus.Success);
                return binaryResult;
            }
            catch (APIException)
            {
                throw;
            }
            catch (WebException ex)
            {
                byte[] dataResponseBytes = null;
                try
                {
                    BaseResultV3 errorResult = null;
                    // With no response, errorResult stays null and the exception carries only
                    // ex.Status.
                    if (ex.Response != null)
                    {
                        // The error body is decoded with the request's format and compression
                        // settings, the same way as a normal reply.
                        dataResponseBytes = ex.Response.GetResponseStream().ReadToEnd(true);
                        errorResult = await new MemoryStream(dataResponseBytes).DeserializeStream<BaseResultV3>(dataFormat, compressed, true);
                    }
                    throw new APIException<BaseResultV3>(errorResult, ex.Status);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (Exception)
                {
                    // Reading or decoding the error body threw, so a plain ServerError result goes
                    // out with status Success.
                    throw new APIException<BaseResultV3>(new BaseResultV3
                    {
                        ResultCode = EnumResultCode.ServerError
                    }, WebExceptionStatus.Success);
                }
            }
            catch (Exception)
            {
                try
                {
                    var result = await (new MemoryStream(bytesRequet)).DeserializeStream<BaseResultV3>(dataFormat, compressed, true);
                    throw new APIException<BaseResultV3>(result, WebExceptionStatus.Success);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (Exception)
                {
                    // When that decoding throws, the caller receives a plain ServerError result
                    // with status Success.
                    throw new APIException<BaseResultV3>(new BaseResultV3
                    {
                        ResultCode = EnumResultCode.ServerError
                    }, WebExceptionStatus.Success);
                }
            }
            
        }
    }
}
