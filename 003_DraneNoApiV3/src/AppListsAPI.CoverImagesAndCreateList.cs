/*
 * Implements two calls on the app-lists service: GetCoverImages sends a GET to
 * "AppLists/CoverImages" and CreateList a POST to "AppLists". Both follow the same order. First
 * they fill a Query from the request properties. Then they read the effective format and
 * compressed flag from the query with defaults appended. Finally they take either a byte path
 * (binary or compressed) or a string path. Every outcome other than a successful ResultCode ends
 * in an APIException. It carries whatever result object could be deserialized from the body, or a
 * built NetworkError or UnknownServerError result. Both methods rely on the api member and the
 * setValue helper for all transport and query building.
 */
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.ApiV3;
using DraneNo.WindowsPhone8.Model.REST;
using Raldavan.Common;
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace DraneNo.ApiV3
{
    public partial class AppListsAPI : DraneNoAPIV3Base
    {
        /// <summary>
        /// Download the original app list header picture, the proper size picture will be returned
        /// </summary>
        /// <param name="req">Download the original app list header picture request parameters</param>
        public async Task<BaseResultV3> GetCoverImages(PersonalizedRequest req)
        {
            // When req is null the query stays empty, so format and compression below come only
            // from what AppendDefaultParameters supplies.
            var query = new Query();
            if (req != null)
            {
                // Each request property is written through setValue under a fixed lowercase key;
                // these keys are what the server receives.
                this.setValue(query, "token", req.Token);
                this.setValue(query, "uniqueid", req.UniqueId);
                this.setValue(query, "countrycode", req.CountryCode);
                this.setValue(query, "osversion", req.OsVersion);
                this.setValue(query, "clientversion", req.ClientVersion);
                this.setValue(query, "currentuiculture", req.CurrentUICulture);
                this.setValue(query, "currentculture", req.CurrentCulture);
                this.setValue(query, "schemaversion", req.SchemaVersion);
                // This entry is read back after defaults are appended to decide how the response
                // body is parsed.
                this.setValue(query, "format", req.Format);
                this.setValue(query, "networkinterfacetype", req.NetworkInterfaceType);
                this.setValue(query, "screenpixelheight", req.ScreenPixelHeight);
                this.setValue(query, "screenpixelwidth", req.ScreenPixelWidth);
                this.setValue(query, "statistics", req.Statistics);
                this.setValue(query, "nocache", req.NoCache);
                this.setValue(query, "companionapp", req.CompanionApp);
                this.setValue(query, "previewmode", req.PreviewMode);
                this.setValue(query, "deviceid", req.DeviceId);
                this.setValue(query, "region", req.Region);
                this.setValue(query, "devicetype", req.DeviceType);
                this.setValue(query, "platformfilter", req.PlatformFilter);
                this.setValue(query, "clientplatform", req.ClientPlatform);
                this.setValue(query, "clientappid", req.ClientAppId);
            }

            // Here we check to see what is the format request. If the format param is not specified,
            // the default value DataFormat.XML is used.
            DataFormat format = DataFormat.XML;
            // Compression stays off unless a "compressed" entry is found and parses as a boolean.
            bool compressed = false;

            // The result of AppendDefaultParameters is consulted only to decide format and
            // compression; the network call below is given query itself.
            var queryWithDefaults = this.api.AppendDefaultParameters(query);
            string formatString;
            if (queryWithDefaults.TryGetValue("format", out formatString))
            {
                try
                {
                    // The parse ignores case, so "binary" or "BINARY" both give DataFormat.Binary;
                    // an unknown name throws ArgumentException, which is swallowed and leaves XML
                    // in place.
                    format = (DataFormat)Enum.Parse(typeof(DataFormat), formatString, true);
                }
                catch (ArgumentException) { }
            }

            string compressedString;
            bool parsedCompressed;
            // Boolean.TryParse accepts "true" or "False" in any case, but values such as "1" or
            // "yes" fail and leave compressed false.
            if (queryWithDefaults.TryGetValue("compressed", out compressedString) &&
                Boolean.TryParse(compressedString, out parsedCompressed))
            {
                compressed = parsedCompressed;
            }
            var headers = new Dictionary<string, string>();
            headers.Add("Content-Type", DataFormatHelper.ConvertToContentType(format));
            // Content-Encoding is gzip whenever compressed is true, regardless of format;
            // otherwise it is binary for DataFormat.Binary and UTF-8 for any other format. For
            // example, Binary with compressed false gives "binary".
            headers.Add("Content-Encoding", compressed ? "gzip" : format == DataFormat.Binary ? "binary" : "UTF-8");

            // Compressed text formats also take this branch, so the raw bytes and the compressed
            // flag reach DeserializeStream together.
            if (format == DataFormat.Binary || compressed)
            {
                // Here we diverge. If the format is binary we get the response stream
                // and deserialize it progressively.
                byte[] responseBytes = null;
                try
                {
                    var response = await this.api.GetDataAsync("AppLists/CoverImages", query);
                    // responseBytes lives outside the try so the general catch below can parse the
                    // same body again. If the call itself failed it is still null; new
                    // MemoryStream(null) then throws ArgumentNullException, which lands in the
                    // UnknownServerError fallback.
                    responseBytes = response;
                    var binaryResult = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(responseBytes), format, compressed);
                    // A body that parses but reports a non-success code is turned into an
                    // exception tagged WebExceptionStatus.Success, because the transport itself
                    // worked.
                    if (binaryResult.ResultCode != EnumResultCode.Success)
                        throw new APIException<BaseResultV3>(binaryResult, WebExceptionStatus.Success);
                    return binaryResult;
                }
                catch (WebException webError)
                {
                    byte[] bytes = null;
                    try
                    {
                        BaseResultV3 result = null;
                        // When no response object came back, result stays null and the thrown
                        // APIException carries a null result.
                        if (webError.Response != null)
                        {
                            bytes = StreamHelper.ReadToEnd(webError.Response.GetResponseStream(), false);
                            result = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(bytes), format, compressed);
                        }
                        // This throw sits inside the try, so the catch (APIException) clause just
                        // below passes it on unchanged. Only failures while reading or
                        // deserializing the error body reach the UnknownServerError fallback.
                        throw new APIException<BaseResultV3>(result, webError.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // The fallback always uses status 0, losing webError.Status, and has no
                        // DebugInfo because the raw body is held only as bytes.
                        throw new APIException<BaseResultV3>(new BaseResultV3() { ResultCode = EnumResultCode.UnknownServerError }, 0);
                    }
                }
                catch (Exception)
                {
                    // Reached for any exception other than WebException raised in the try,
                    // including the non-success APIException thrown after deserialization. It
                    // re-parses responseBytes and rethrows with status 0.
                    try
                    {
                        BaseResultV3 result = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(responseBytes), format, compressed);
                        throw new APIException<BaseResultV3>(result, 0);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<BaseResultV3>(new BaseResultV3() { ResultCode = EnumResultCode.UnknownServerError }, 0);
                    }
                }
            }
            else
            {
                // The format is not binary, so we get the body as a string and we
                // deserialize it.
                var result = string.Empty;
                try
                {
                    // result is declared outside the try so the general catch can re-parse the
                    // body text; it stays string.Empty if GetAsync throws.
                    result = await this.api.GetAsync("AppLists/CoverImages", query, null, null);
                    var parsedResult = SerializationHelper.Deserialize<BaseResultV3>(result, format);
                    // A non-success code is deserialized a second time from the same string and
                    // thrown with status 0; the general catch below then receives that exception.
                    if (parsedResult.ResultCode != EnumResultCode.Success)
                    {
                        BaseResultV3 resultObj = SerializationHelper.Deserialize<BaseResultV3>(result, format);
                        throw new APIException<BaseResultV3>(resultObj, 0);
                    }
                    return parsedResult;
                }
                catch (WebException webError)
                {
                    string deserializedString = null;
                    try
                    {
                        BaseResultV3 webErrorResult = null;
                        if (webError.Response != null)
                        {
                            // The error body is gunzipped only when the response's
                            // Content-Encoding header is exactly "gzip"; otherwise the stream is
                            // read directly as UTF-8 text.
                            bool gzipped = webError.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip";
                            using (Stream responseStream = webError.Response.GetResponseStream())
                            using (Stream stream = gzipped ? new GZipStream(responseStream, CompressionMode.Decompress) : responseStream)
                            using (var reader = new StreamReader(stream, Encoding.UTF8))
                            {
                                deserializedString = reader.ReadToEnd();
                            }
                            // A body that deserializes to null is classified by HTTP status. For
                            // example, a 404 whose body yields null becomes NetworkError, while a
                            // 500 becomes UnknownServerError with the raw text kept in DebugInfo.
                            webErrorResult = SerializationHelper.Deserialize<BaseResultV3>(deserializedString, format);
                            if (webErrorResult == null)
                            {
                                var httpErrorResponse = webError.Response as HttpWebResponse;
                                if (httpErrorResponse != null && httpErrorResponse.StatusCode == HttpStatusCode.NotFound)
                                {
                                    webErrorResult = new BaseResultV3() { ResultCode = EnumResultCode.NetworkError };
                                }
                                else
                                {
                                    webErrorResult = new BaseResultV3() { ResultCode = EnumResultCode.UnknownServerError, DebugInfo = deserializedString };
                                }
                            }
                        }
                        else
                        {
                            // No response at all, as with a failed connection, is reported as
                            // NetworkError with the original WebException status.
                            webErrorResult = new BaseResultV3() { ResultCode = EnumResultCode.NetworkError };
                        }

                        throw new APIException<BaseResultV3>(webErrorResult, webError.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // deserializedString is still null here if the failure happened before the
                        // body was fully read. When it is set, the raw text is preserved for
                        // diagnosis.
                        throw new APIException<BaseResultV3>(new BaseResultV3() { ResultCode = EnumResultCode.UnknownServerError, DebugInfo = deserializedString }, webError.Status);
                    }
                }
                catch (Exception)
                {
                    // Handles failures other than WebException, such as a deserialization error on
                    // the success path, by re-parsing the body string once more.
                    try
                    {
                        BaseResultV3 errorResult = SerializationHelper.Deserialize<BaseResultV3>(result, format);
                        throw new APIException<BaseResultV3>(errorResult, 0);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // Unlike the other fallbacks, this one carries an ErrorResultV3 rather
                        // than a BaseResultV3, with the raw body text in DebugInfo.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3() { ResultCode = EnumResultCode.UnknownServerError, DebugInfo = result }, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Upload an app list  
        /// </summary>
        /// <param name="req">Upload an app list request parameters</param>
        public async Task<CreationResultV3<AppListV3>> CreateList(CreateListRequest req)
        {
            // Same query-building steps as GetCoverImages; a null req leaves the query empty
            // before defaults are consulted.
            var query = new Query();
            if (req != null)
            {
                this.setValue(query, "token", req.Token);
                this.setValue(query, "uniqueid", req.UniqueId);
                this.setValue(query, "countrycode", req.CountryCode);
                this.setValue(query, "osversion", req.OsVersion);
                this.setValue(query, "clientversion", req.ClientVersion);
                this.setValue(query, "currentuiculture", req.CurrentUICulture);
                this.setValue(query, "currentculture", req.CurrentCulture);
                this.setValue(query, "schemaversion", req.SchemaVersion);
                this.setValue(query, "format", req.Format);
                this.setValue(query, "networkinterfacetype", req.NetworkInterfaceType);
                this.setValue(query, "screenpixelheight", req.ScreenPixelHeight);
                this.setValue(query, "screenpixelwidth", req.ScreenPixelWidth);
                this.setValue(query, "statistics", req.Statistics);
                this.setValue(query, "nocache", req.NoCache);
                this.setValue(query, "companionapp", req.CompanionApp);
                this.setValue(query, "previewmode", req.PreviewMode);
                this.setValue(query, "deviceid", req.DeviceId);
                this.setValue(query, "region", req.Region);
                // "name" is the one key CreateList adds beyond the parameter set of
                // GetCoverImages.
                this.setValue(query, "name", req.Name);
                this.setValue(query, "devicetype", req.DeviceType);
                this.setValue(query, "platformfilter", req.PlatformFilter);
                this.setValue(query, "clientplatform", req.ClientPlatform);
                this.setValue(query, "clientappid", req.ClientAppId);
            }

            // Here we check to see what is the format request. If the format param is not specified,
            // the default value DataFormat.XML is used.
            DataFormat format = DataFormat.XML;
            bool compressed = false;

            // As above, the query with defaults only decides parsing; PostDataAsync and PostAsync
            // receive query itself.
            var queryWithDefaults = this.api.AppendDefaultParameters(query);
            string formatString;
            if (queryWithDefaults.TryGetValue("format", out formatString))
            {
                try
                {
                    format = (DataFormat)Enum.Parse(typeof(DataFormat), formatString, true);
                }
                catch (ArgumentException) { }
            }

            string compressedString;
            bool parsedCompressed;
            if (queryWithDefaults.TryGetValue("compressed", out compressedString) &&
                Boolean.TryParse(compressedString, out parsedCompressed))
            {
                compressed = parsedCompressed;
            }
            var headers = new Dictionary<string, string>();
            headers.Add("Content-Type", DataFormatHelper.ConvertToContentType(format));
            headers.Add("Content-Encoding", compressed ? "gzip" : format == DataFormat.Binary ? "binary" : "UTF-8");

            // The branch rule matches GetCoverImages: binary format or a true compressed flag
            // selects byte handling.
            if (format == DataFormat.Binary || compressed)
            {
                // Here we diverge. If the format is binary we get the response stream
                // and deserialize it progressively.
                byte[] responseBytes = null;
                try
                {
                    // The POST response arrives as bytes and is kept in responseBytes so the
                    // general catch can retry parsing it.
                    var response = await this.api.PostDataAsync("AppLists", query, null, null);
                    responseBytes = response;
                    var binaryResult = SerializationHelper.DeserializeStream<CreationResultV3<AppListV3>>(new MemoryStream(responseBytes), format, compressed);
                    // A non-success CreationResultV3 is thrown with WebExceptionStatus.Success;
                    // being inside the try, it is then handled by the general catch, which
                    // rethrows it with status 0.
                    if (binaryResult.ResultCode != EnumResultCode.Success)
                        throw new APIException<CreationResultV3<AppListV3>>(binaryResult, WebExceptionStatus.Success);
                    return binaryResult;
                }
                catch (WebException webError)
                {
                    byte[] bytes = null;
                    try
                    {
                        CreationResultV3<AppListV3> result = null;
                        if (webError.Response != null)
                        {
                            // The error body is read fully into memory before deserialization,
                            // using the same format and compressed settings as the success path.
                            bytes = StreamHelper.ReadToEnd(webError.Response.GetResponseStream(), false);
                            result = SerializationHelper.DeserializeStream<CreationResultV3<AppListV3>>(new MemoryStream(bytes), format, compressed);
                        }
                        throw new APIException<CreationResultV3<AppListV3>>(result, webError.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<CreationResultV3<AppListV3>>(new CreationResultV3<AppListV3>() { ResultCode = EnumResultCode.UnknownServerError }, 0);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // responseBytes is null when PostDataAsync threw, so this line fails at
                        // once and the fallback UnknownServerError result is thrown.
                        CreationResultV3<AppListV3> result = SerializationHelper.DeserializeStream<CreationResultV3<AppListV3>>(new MemoryStream(responseBytes), format, compressed);
                        throw new APIException<CreationResultV3<AppListV3>>(result, 0);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<CreationResultV3<AppListV3>>(new CreationResultV3<AppListV3>() { ResultCode = EnumResultCode.UnknownServerError }, 0);
                    }
                }
            }
            else
            {
                // The format is not binary, so we get the body as a string and we
                // deserialize it.
                var result = string.Empty;
                try
                {
                    // PostAsync returns the body as text; it is assigned before parsing so later
                    // handlers can reuse it.
                    result = await this.api.PostAsync("AppLists", query, null, null);
                    var parsedResult = SerializationHelper.Deserialize<CreationResultV3<AppListV3>>(result, format);
                    if (parsedResult.ResultCode != EnumResultCode.Success)
                    {
                        CreationResultV3<AppListV3> resultObj = SerializationHelper.Deserialize<CreationResultV3<AppListV3>>(result, format);
                        throw new APIException<CreationResultV3<AppListV3>>(resultObj, 0);
                    }
                    return parsedResult;
                }
                catch (WebException webError)
                {
                    string deserializedString = null;
                    try
                    {
                        CreationResultV3<AppListV3> webErrorResult = null;
                        if (webError.Response != null)
                        {
                            // Only an exact "gzip" Content-Encoding value triggers decompression
                            // of the error body.
                            bool gzipped = webError.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip";
                            using (Stream responseStream = webError.Response.GetResponseStream())
                            using (Stream stream = gzipped ? new GZipStream(responseStream, CompressionMode.Decompress) : responseStream)
                            using (var reader = new StreamReader(stream, Encoding.UTF8))
                            {
                                deserializedString = reader.ReadToEnd();
                            }
                            webErrorResult = SerializationHelper.Deserialize<CreationResultV3<AppListV3>>(deserializedString, format);
                            // A null deserialization falls back on the HTTP status: NotFound maps
                            // to NetworkError and anything else to UnknownServerError with the raw
                            // text kept.
                            if (webErrorResult == null)
                            {
                                var httpErrorResponse = webError.Response as HttpWebResponse;
                                if (httpErrorResponse != null && httpErrorResponse.StatusCode == HttpStatusCode.NotFound)
                                {
                                    webErrorResult = new CreationResultV3<AppListV3>() { ResultCode = EnumResultCode.NetworkError };
                                }
                                else
                                {
                                    webErrorResult = new CreationResultV3<AppListV3>() { ResultCode = EnumResultCode.UnknownServerError, DebugInfo = deserializedString };
                                }
                            }
                        }
                        else
                        {
                            // With no response object, NetworkError is reported together with the
                            // WebException status, such as a name-resolution or connect failure.
                            webErrorResult = new CreationResultV3<AppListV3>() { ResultCode = EnumResultCode.NetworkError };
                        }

                        throw new APIException<CreationResultV3<AppListV3>>(webErrorResult, webError.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<CreationResultV3<AppListV3>>(new CreationResultV3<AppListV3>() { ResultCode = EnumResultCode.UnknownServerError, DebugInfo = deserializedString }, webError.Status);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // Re-parses the body string after a non-web failure; if this parse also
                        // throws, the UnknownServerError fallback below is used.
                        CreationResultV3<AppListV3> errorResult = SerializationHelper.Deserialize<CreationResultV3<AppListV3>>(result, format);
                        throw new APIException<CreationResultV3<AppListV3>>(errorResult, 0);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // The fallback keeps the raw body text in DebugInfo, or string.Empty if
                        // the POST never returned.
                        throw new APIException<CreationResultV3<AppListV3>>(new CreationResultV3<AppListV3>() { ResultCode = EnumResultCode.UnknownServerError, DebugInfo = result }, 0);
                    }
                }
            }
        }
    }
}
