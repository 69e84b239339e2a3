/*
 * Handles the Share/AddSharedApp endpoint of a REST service: AddSharedApp sends the call and
 * GetUrlForAddSharedApp only builds its URL. Both copy the request's fields into a Query under
 * fixed lowercase keys. AddSharedApp then reads "format" and "compressed" from the dictionary
 * returned by AppendDefaultParameters. It uses them to choose a text path (GetAsync with string
 * deserialization) or a byte path (GetDataAsync with stream deserialization). Failures of the
 * request and result codes other than Success both leave the method as an APIException that
 * carries a typed result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Raldavan.Common;
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;
using DraneNo.WindowsPhone8.Model.REST;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
using DataFormatHelper = DraneNo.WindowsPhone8.Model.REST.DataFormatHelper;

namespace DraneNo.ApiV3 {
    /// <summary>
    /// Each public method builds its own Query, so calls share no per-request state beyond the api
    /// object passed to the base constructor.
    /// </summary>
    public class ShareAPI : DraneNoAPIV3Base {

        public ShareAPI(IApi api)
            : base(api) {
        }

        /// <summary>
        /// This call increases the Sharing counter of the supplied application.
        /// </summary>
        public async Task<BaseResultV3> AddSharedApp(AddSharedAppRequest req = null) {
            // With req null the query stays empty, and only what AppendDefaultParameters adds can
            // set the format or compression. The key list must match the one in
            // GetUrlForAddSharedApp, or the URL it reports will differ from the call made here.
            Query query = new Query();
            if (req != null) {
                query["appid"] = format(req.AppId);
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

            // decide which request to make based on the format
            DraneNo.WindowsPhone8.Model.REST.DataFormat dataFormat = default(DraneNo.WindowsPhone8.Model.REST.DataFormat);
            bool compressed = false;
            // Format and compression are looked up in the returned dictionary rather than in
            // query, so defaults supplied by the api count even when req is null or leaves those
            // fields unset.
            Dictionary<string, string> parameters = this.api.AppendDefaultParameters(query);
            string formatResult;
            if (parameters.TryGetValue("format", out formatResult)) {
                try {
                    // Parsing ignores case, so "binary" and "BINARY" both give DataFormat.Binary.
                    // An unknown name throws ArgumentException, which is swallowed, and dataFormat
                    // keeps the enum's default value.
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), formatResult, true);
                } catch (ArgumentException) {
                }
            }
            if (parameters.TryGetValue("compressed", out formatResult)) {
                bool result;
                // bool.TryParse accepts "true" in any letter case. Anything else, such as "yes" or
                // "1", fails and leaves result false, so the request is treated as uncompressed.
                bool.TryParse(formatResult, out result);
                compressed = result;
            }

            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Content-Type", DataFormatHelper.ConvertToContentType(dataFormat));
            headers.Add("Content-Encoding", compressed ? "gzip" : dataFormat == DataFormat.Binary ? "binary" : "UTF-8");

            // Only an uncompressed, non-binary format takes the text path. Binary, or any format
            // with compressed set to true, is read as bytes in the else branch.
            if (dataFormat != DataFormat.Binary && compressed == false) {
                string result = string.Empty;
                try {
                    // The request is sent with query itself; the parameters dictionary only
                    // decides the format and compression used to read the reply.
                    result = await this.api.GetAsync("Share/AddSharedApp", query);
                    var response = SerializationHelper.Deserialize<BaseResultV3>(result, dataFormat);
                    // The WebException clause does not take this throw. The bare catch below does:
                    // it deserializes the same text again and throws a new APIException with
                    // status 0. A non-Success code therefore reaches the caller as an exception,
                    // not as a return value.
                    if (response.ResultCode != EnumResultCode.Success) {
                        throw new APIException<BaseResultV3>(SerializationHelper.Deserialize<BaseResultV3>(result, dataFormat), 0);
                    }
                    return response;
                } catch (WebException we) {
                    // webResult is declared outside the inner try so that the fallback clause can
                    // still attach whatever body text was read before a failure.
                    string webResult = null;
                    try {
                        BaseResultV3 response = null;
                        if (we.Response != null) {
                            var stream = we.Response.GetResponseStream();
                            // Error bodies are decompressed only when the response's
                            // Content-Encoding header says gzip, whatever the compressed parameter
                            // was. They are always decoded as UTF-8.
                            if (we.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip") {
                                stream = new GZipStream(stream, CompressionMode.Decompress);
                            }
                            using (var reader = new StreamReader(stream,Encoding.UTF8)) {
                                webResult = reader.ReadToEnd();
                            }
                            response = SerializationHelper.Deserialize<BaseResultV3>(webResult, dataFormat);
                            // A body that does not deserialize still yields a typed result. A 404
                            // becomes NetworkError. Any other status becomes UnknownError and
                            // carries the raw text in DebugInfo.
                            if (response == null) {
                                var r = we.Response as HttpWebResponse;
                                if (r != null && r.StatusCode == HttpStatusCode.NotFound) {
                                    response = new BaseResultV3() { ResultCode = EnumResultCode.NetworkError };
                                }
                                else {
                                    response = new BaseResultV3() { ResultCode = EnumResultCode.UnknownError, DebugInfo = webResult };
                                }
                            }
                        }
                        else {
                            // A WebException with no response has no body to read, so it is
                            // reported as NetworkError.
                            response = new BaseResultV3() { ResultCode = EnumResultCode.NetworkError };
                        }
                        // This exception carries the WebExceptionStatus of the failure, while the
                        // other throws in this method pass 0.
                        throw new APIException<BaseResultV3>(response, we.Status);
                    } catch (APIException) {
                        // Rethrowing keeps the typed result built above from being replaced by the
                        // generic UnknownError of the next clause.
                        throw;
                    } catch {
                        // Reached when reading or deserializing the error body throws. DebugInfo
                        // then holds the body text if it was fully read, otherwise null.
                        throw new APIException<BaseResultV3>(new BaseResultV3() { ResultCode = EnumResultCode.UnknownError, DebugInfo = webResult }, we.Status);
                    }
                } catch {
                    // If GetAsync itself threw, result is still the empty string. The parse then
                    // fails and the error falls through to the UnknownError branch.
                    try {
                        BaseResultV3 response = SerializationHelper.Deserialize<BaseResultV3>(result, dataFormat);
                        throw new APIException<BaseResultV3>(response, 0);
                    } catch (APIException) {
                        throw;
                    } catch {
                        // This fallback wraps an ErrorResultV3 rather than a BaseResultV3, so a
                        // caller that catches only APIException<BaseResultV3> will not catch it.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3() { ResultCode = EnumResultCode.UnknownError, DebugInfo = result }, 0);
                    }
                }
            }
            else {
                byte[] data = null;
                try {
                    data = await this.api.GetDataAsync("Share/AddSharedApp", query);
                    // The compressed flag is passed to the deserializer, so on this path
                    // decompression follows the parameter, not a response header.
                    var binaryResult = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(data), dataFormat, compressed);
                    if (binaryResult.ResultCode != EnumResultCode.Success) {
                        // As on the text path, the bare catch below takes this throw, deserializes
                        // data again and rethrows with status 0.
                        throw new APIException<BaseResultV3>(binaryResult, 0);
                    }
                    return binaryResult;
                } catch (WebException we) {
                    byte[] webResult = null;
                    try {
                        BaseResultV3 response = null;
                        if (we.Response != null) {
                            // The error body is read as raw bytes and deserialized with the same
                            // format and compressed settings as a successful reply.
                            webResult = StreamHelper.ReadToEnd(we.Response.GetResponseStream(), false);
                            response = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(webResult), dataFormat, compressed);
                        }
                        // When the WebException has no response, response stays null and the
                        // thrown exception carries no result object.
                        throw new APIException<BaseResultV3>(response, we.Status);
                    } catch (APIException) {
                        throw;
                    } catch {
                        // Any failure while reading or deserializing the error body becomes
                        // UnknownError with status 0, and the WebException status is dropped.
                        throw new APIException<BaseResultV3>(new BaseResultV3() { ResultCode = EnumResultCode.UnknownError }, 0);
                    }
                } catch {
                    try {
                        // If GetDataAsync threw, data is null. Building the stream then fails, and
                        // the error is reported as UnknownError.
                        var res = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(data), dataFormat, compressed);
                        throw new APIException<BaseResultV3>(res, 0);
                    } catch (APIException) {
                        throw;
                    } catch {
                        throw new APIException<BaseResultV3>(new BaseResultV3() { ResultCode = EnumResultCode.UnknownError }, 0);
                    }
                }

            }
        }

        /// <summary>
        /// Builds the same query as AddSharedApp and returns a URL for it without sending a
        /// request.
        /// </summary>
        public string GetUrlForAddSharedApp(AddSharedAppRequest req = null) {
            Query query = new Query();
            if (req != null) {
                query["appid"] = format(req.AppId);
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

            DraneNo.WindowsPhone8.Model.REST.DataFormat dataFormat = default(DraneNo.WindowsPhone8.Model.REST.DataFormat);
            bool compressed = false;

            Dictionary<string, string> parameters = this.api.AppendDefaultParameters(query);
            string formatResult;
            if (parameters.TryGetValue("format", out formatResult)) {
                try {
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), formatResult, true);
                } catch (ArgumentException) {
                }
            }
            if (parameters.TryGetValue("compressed", out formatResult)) {
                bool result;
                bool.TryParse(formatResult, out result);
                compressed = result;
            }

            // query is passed here, not the dictionary from AppendDefaultParameters, so whether
            // default parameters appear in the URL depends on GetUrl.
            return api.GetUrl("Share/AddSharedApp", query);
        }
    }
}
