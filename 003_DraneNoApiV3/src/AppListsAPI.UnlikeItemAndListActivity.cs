/*
 * Adds two calls to the partial AppListsAPI client: one sends an unlike for an item in an app
 * list, the other fetches activity for an app list. Each copies its request into a Query, lets
 * api.AppendDefaultParameters add defaults, then reads the format and compressed values it returns
 * to choose a text or a byte transport. A result is returned only when its ResultCode is Success.
 * Failures in the download and parse steps leave as an APIException carrying a result object with
 * a code. The two methods differ only in endpoint, request fields and result type.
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
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.REST;
using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
using DataFormatHelper = DraneNo.WindowsPhone8.Model.REST.DataFormatHelper;

namespace DraneNo.ApiV3
{
    public partial class AppListsAPI : DraneNoAPIV3Base
    {
        /// <summary>
        /// Sends the unlike call for one app list item and returns the parsed result. A null req
        /// sends only what AppendDefaultParameters adds to the empty query.
        /// </summary>
        public async Task<BaseResultV3> UnlikeAppListItemAsync(AppListItemRequest req)
        {
            var q = new Query();
            if (req != null)
            {
                // Every request field is written under a lowercase key whether or not it is set,
                // so what format(...) produces for an unset value decides what the server
                // receives.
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
            // Xml and uncompressed stay in force when the map returned by AppendDefaultParameters
            // has no format or compressed key.
            DataFormat dataFormat = DataFormat.Xml;
            bool compress = false;
            var unmapped = api.AppendDefaultParameters(q);
            string v;
            bool b;

            // Enum.Parse ignores case here, so "binary" and "BINARY" both select
            // DataFormat.Binary; a name not in the enum throws ArgumentException, which is
            // swallowed so Xml stays.
            if (unmapped.TryGetValue("format", out v)) { try { dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), v, true); } catch (ArgumentException) {} }
            // Only strings Boolean.TryParse accepts, such as "true" or "False", change compress;
            // values like "1" or "yes" leave it false.
            if (unmapped.TryGetValue("compressed", out v)) { if (Boolean.TryParse(v, out b)) { compress = b; } }
            var additionalHeaders = new Dictionary<string, string>
            {
                { "Content-Type", DataFormatHelper.ConvertToContentType(dataFormat) },
                { "Content-Encoding", compress ? "gzip" : dataFormat == DataFormat.Binary ? "binary" : "UTF-8" }
            };
            // The text transport runs only for a non-binary, uncompressed format; for example
            // format=Binary, or compressed=true with Xml, both take the byte branch below.
            if (dataFormat != DataFormat.Binary && !compress)
            {
                // rawResult is declared outside the try so the catch blocks can parse it again or
                // attach it as DebugInfo; it stays empty if GetAsync throws.
                string rawResult = string.Empty;
                try
                {
                    rawResult = await api.GetAsync("AppLists/UnlikeAppListItem", q);
                    var result = SerializationHelper.Deserialize<BaseResultV3>(rawResult, dataFormat);
                    // A non-success code is thrown with a second parse of the same body, so the
                    // caller sees the server's own result code inside the APIException.
                    if (result.ResultCode != EnumResultCode.Success) throw new APIException<BaseResultV3>(SerializationHelper.Deserialize<BaseResultV3>(rawResult, dataFormat), WebExceptionStatus.Success);
                    return result;
                }
                catch (WebException ex)
                {
                    string strResult = null;
                    try
                    {
                        BaseResultV3 resError = null;
                        if (ex.Response != null)
                        {
                            // Only an exact "gzip" Content-Encoding value turns on decompression;
                            // any other value, or a missing header, reads the body as is.
                            bool gzipped = ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip";
                            // The nested usings dispose the reader, the decompressor and the
                            // response stream after ReadToEnd; the text is decoded as UTF-8
                            // whatever charset the response declares.
                            using (Stream strmResponse = ex.Response.GetResponseStream())
                            using (Stream strmErrContent = (gzipped ? new GZipStream(strmResponse, CompressionMode.Decompress) : strmResponse))
                            using (StreamReader readerStream = new StreamReader(strmErrContent, Encoding.UTF8))
                            {
                                strResult = readerStream.ReadToEnd();
                            }
                            // The error body is parsed with the same format as a success body, so
                            // a server error sent as a result object keeps its own ResultCode.
                            resError = SerializationHelper.Deserialize<BaseResultV3>(strResult, dataFormat);
                            // A null parse means the body held no result object. A 404 is reported
                            // as Cancelled. Any other status is reported as UnknownError, with
                            // the body kept as DebugInfo.
                            if (resError == null)
                            {
                                var httpResponse = ex.Response as HttpWebResponse;
                                if (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.NotFound)
                                {
                                    // A 404 whose body did not parse yields NetworkError, with no
                                    // DebugInfo.
                                    resError = new BaseResultV3 { ResultCode = EnumResultCode.NetworkError };
                                }
                                else
                                {
                                    resError = new BaseResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = strResult };
                                }
                            }
                        }
                        else
                        {
                            // With no response object there is no body to read, so the code is
                            // NetworkError; the WebException status still travels with the
                            // exception.
                            resError = new BaseResultV3 { ResultCode = EnumResultCode.NetworkError };
                        }
                        // Passing ex.Status lets callers tell, for example, a timeout from a
                        // protocol error even when the result codes match.
                        throw new APIException<BaseResultV3>(resError, ex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // Any failure while reading or parsing the error body becomes
                        // UnknownError; DebugInfo holds the text read so far, which is null if
                        // reading failed before ReadToEnd returned.
                        throw new APIException<BaseResultV3>(new BaseResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = strResult }, ex.Status);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // The body, or the empty string if the download failed, is parsed once
                        // more so a readable result object can still be reported with status
                        // Success.
                        var res = SerializationHelper.Deserialize<BaseResultV3>(rawResult, dataFormat);
                        throw new APIException<BaseResultV3>(res, WebExceptionStatus.Success);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // This fallback is an APIException<ErrorResultV3>, not
                        // APIException<BaseResultV3>, so a caller catching only the latter form
                        // misses it; the raw body goes into DebugInfo.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = rawResult }, WebExceptionStatus.Success);
                    }
                }
            }
            else
            {
                // The byte transport keeps the body raw so DeserializeStream can decode binary
                // data and undo compression according to the compress flag.
                byte[] rawResult = null;
                try
                {
                    rawResult = await api.GetDataAsync("AppLists/UnlikeAppListItem", q);
                    var result = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(rawResult), dataFormat, compress);
                    // Unlike the text branch, the parsed result is thrown as is, without a second
                    // parse.
                    if (result.ResultCode != EnumResultCode.Success) throw new APIException<BaseResultV3>(result, WebExceptionStatus.Success);
                    return result;
                }
                catch (WebException ex)
                {
                    byte[] errResult = null;
                    try
                    {
                        BaseResultV3 resErr = null;
                        if (ex.Response != null)
                        {
                            // The error body is read whole into a byte array and decoded with the
                            // same format and compress settings as a success body;
                            // Content-Encoding is not checked on this path.
                            errResult = Raldavan.Common.StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
                            resErr = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(errResult), dataFormat, compress);
                        }
                        // When there is no response, resErr is still null, so the exception
                        // carries a null result together with ex.Status.
                        throw new APIException<BaseResultV3>(resErr, ex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // This fallback reports WebExceptionStatus.Success instead of ex.Status
                        // and has no DebugInfo, since the body is bytes.
                        throw new APIException<BaseResultV3>(new BaseResultV3 { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
                    }
                }
                catch (Exception)
                {
                    // If GetDataAsync itself threw, rawResult is still null. new
                    // MemoryStream(null) then throws ArgumentNullException, which ends in the
                    // UnknownError fallback below.
                    try
                    {
                        var res = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(rawResult), dataFormat, compress);
                        throw new APIException<BaseResultV3>(res, WebExceptionStatus.Success);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // Neither the status nor the raw bytes reach the caller here; only the
                        // UnknownError code does.
                        throw new APIException<BaseResultV3>(new BaseResultV3 { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
                    }
                }
            }
        }
        /// <summary>
        /// Fetches the activity for one app list. It builds its query like UnlikeAppListItemAsync,
        /// minus publisherid and applistitemid, and shares that method's transport choice and error
        /// handling, with ActivityResultV3 as the result type.
        /// </summary>
        public async Task<ActivityResultV3> GetActivityForAppListAsync(ListRequest req)
        {
            var q = new Query();
            if (req != null)
            {
                // As above, every field is written unconditionally, so a null req leaves only the
                // defaults added by AppendDefaultParameters.
                q["applistid"] = format(req.AppListId);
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
            DataFormat dataFormat = DataFormat.Xml;
            bool compress = false;
            var unmapped = api.AppendDefaultParameters(q);
            string v;
            bool b;

            // The same case-insensitive format parse and strict Boolean parse decide the
            // transport, and Xml stays after an unknown name.
            if (unmapped.TryGetValue("format", out v)) { try { dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), v, true); } catch (ArgumentException) {} }
            if (unmapped.TryGetValue("compressed", out v)) { if (Boolean.TryParse(v, out b)) { compress = b; } }
            var additionalHeaders = new Dictionary<string, string>
            {
                { "Content-Type", DataFormatHelper.ConvertToContentType(dataFormat) },
                { "Content-Encoding", compress ? "gzip" : dataFormat == DataFormat.Binary ? "binary" : "UTF-8" }
            };
            // Text transport only when the format is not Binary and compression is off; any other
            // combination takes the byte branch.
            if (dataFormat != DataFormat.Binary && !compress)
            {
                string rawResult = string.Empty;
                try
                {
                    rawResult = await api.GetAsync("AppLists/GetActivityForAppList", q);
                    var result = SerializationHelper.Deserialize<ActivityResultV3>(rawResult, dataFormat);
                    // The exception carries a fresh parse of rawResult, so its ResultCode matches
                    // the server's reply.
                    if (result.ResultCode != EnumResultCode.Success) throw new APIException<ActivityResultV3>(SerializationHelper.Deserialize<ActivityResultV3>(rawResult, dataFormat), WebExceptionStatus.Success);
                    return result;
                }
                catch (WebException ex)
                {
                    string strResult = null;
                    try
                    {
                        ActivityResultV3 resError = null;
                        if (ex.Response != null)
                        {
                            // Decompression depends on an exact "gzip" Content-Encoding header.
                            bool gzipped = ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip";
                            using (Stream strmResponse = ex.Response.GetResponseStream())
                            using (Stream strmErrContent = (gzipped ? new GZipStream(strmResponse, CompressionMode.Decompress) : strmResponse))
                            using (StreamReader readerStream = new StreamReader(strmErrContent, Encoding.UTF8))
                            {
                                strResult = readerStream.ReadToEnd();
                            }
                            // The error body is parsed with the same format as a success body;
                            // only a null parse falls through to the fixed codes below.
                            resError = SerializationHelper.Deserialize<ActivityResultV3>(strResult, dataFormat);
                            // A null parse with a 404 becomes Cancelled. Any other status becomes
                            // UnknownError, with the body as DebugInfo.
                            if (resError == null)
                            {
                                var httpResponse = ex.Response as HttpWebResponse;
                                if (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.NotFound)
                                {
                                    // A 404 whose body did not parse yields NetworkError here too,
                                    // with no DebugInfo.
                                    resError = new ActivityResultV3 { ResultCode = EnumResultCode.NetworkError };
                                }
                                else
                                {
                                    resError = new ActivityResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = strResult };
                                }
                            }
                        }
                        else
                        {
                            // A WebException without a response gets NetworkError and keeps its
                            // own status.
                            resError = new ActivityResultV3 { ResultCode = EnumResultCode.NetworkError };
                        }
                        throw new APIException<ActivityResultV3>(resError, ex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // Reading or parsing failures of the error body become UnknownError, with
                        // any text read so far kept in DebugInfo.
                        throw new APIException<ActivityResultV3>(new ActivityResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = strResult }, ex.Status);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        var res = SerializationHelper.Deserialize<ActivityResultV3>(rawResult, dataFormat);
                        throw new APIException<ActivityResultV3>(res, WebExceptionStatus.Success);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // As in the unlike call, this fallback is typed
                        // APIException<ErrorResultV3>, and the raw body goes into DebugInfo.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = rawResult }, WebExceptionStatus.Success);
                    }
                }
            }
            else
            {
                byte[] rawResult = null;
                try
                {
                    rawResult = await api.GetDataAsync("AppLists/GetActivityForAppList", q);
                    var result = SerializationHelper.DeserializeStream<ActivityResultV3>(new MemoryStream(rawResult), dataFormat, compress);
                    // A non-success result is thrown directly; no second parse happens on the byte
                    // path.
                    if (result.ResultCode != EnumResultCode.Success) throw new APIException<ActivityResultV3>(result, WebExceptionStatus.Success);
                    return result;
                }
                catch (WebException ex)
                {
                    byte[] errResult = null;
                    try
                    {
                        ActivityResultV3 resErr = null;
                        if (ex.Response != null)
                        {
                            // The error bytes are decoded with the request's format and compress
                            // flag, whatever the response headers say.
                            errResult = Raldavan.Common.StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
                            resErr = SerializationHelper.DeserializeStream<ActivityResultV3>(new MemoryStream(errResult), dataFormat, compress);
                        }
                        // A missing response leaves resErr null, so the exception carries a null
                        // result with ex.Status.
                        throw new APIException<ActivityResultV3>(resErr, ex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // This fallback reports WebExceptionStatus.Success rather than ex.Status,
                        // and has no DebugInfo.
                        throw new APIException<ActivityResultV3>(new ActivityResultV3 { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
                    }
                }
                catch (Exception)
                {
                    // rawResult is null if the download itself threw. Wrapping null in a
                    // MemoryStream throws, which leads to the UnknownError fallback.
                    try
                    {
                        var res = SerializationHelper.DeserializeStream<ActivityResultV3>(new MemoryStream(rawResult), dataFormat, compress);
                        throw new APIException<ActivityResultV3>(res, WebExceptionStatus.Success);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // Only the UnknownError code reaches the caller from this last fallback;
                        // the status and the raw bytes are not kept.
                        throw new APIException<ActivityResultV3>(new ActivityResultV3 { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
                    }
                }
            }
        }
    }
}
