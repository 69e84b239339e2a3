 /*
  * Wraps the AppLists/Create and AppLists/Delete service calls as two async methods with the same
  * shape. Each copies request properties into a Query, asks api.AppendDefaultParameters for the
  * effective format and compressed values, and uses them to pick either a text request through
  * api.GetAsync or a byte request through api.GetDataAsync. The reply is deserialized into the
  * method's result type and returned only when its ResultCode is Success. Non-success codes,
  * WebExceptions and parse failures inside the request block become APIException instances that
  * carry a result object, often with NetworkError or UnknownError, plus the WebException status
  * where one is passed.
  */
 using System.Threading.Tasks;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.REST;
using Raldavan.Common;
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Collections.Generic;
using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
using DataFormatHelper = DraneNo.WindowsPhone8.Model.REST.DataFormatHelper;

namespace DraneNo.ApiV3
{
    /// <summary>
    /// Easy to use packed API for app lists.
    /// </summary>
    public partial class AppListsAPI : DraneNoAPIV3Base
    {
        #region AppListsAPI(string baseUri = DraneNoAPIV3Base.BaseURIProd)


        #endregion

        #region CreateList(CreateListRequest req)

        /// <summary>
        /// Creates the list.
        /// </summary>
        /// <param name="req">The req.</param>
        /// <returns>Task&lt;CreationResultV3&lt;AppListV3&gt;&gt;.</returns>
        public async Task<CreationResultV3<AppListV3>> CreateList(CreateListRequest req)
        {
            // The query is filled only when req is non-null; a null req sends an empty Query, so
            // format and compressed below can then come only from api.AppendDefaultParameters.
            Query query = new Query();
            if (req != null)
            {
                // Each request property is passed through this.format and stored under its
                // lowercase key, and the query goes to the AppLists/Create call under those keys.
                query["title"] = this.format(req.Title);
                query["description"] = this.format(req.Description);
                query["private"] = this.format(req.Private);
                query["language"] = this.format(req.Language);
                query["location"] = this.format(req.Location);
                query["hashtags"] = this.format(req.HashTags);
                query["platform"] = this.format(req.Platform);
                query["token"] = this.format(req.Token);
                query["uniqueid"] = this.format(req.UniqueId);
                query["countrycode"] = this.format(req.CountryCode);
                query["osversion"] = this.format(req.OsVersion);
                query["clientversion"] = this.format(req.ClientVersion);
                query["currentuiculture"] = this.format(req.CurrentUICulture);
                query["currentculture"] = this.format(req.CurrentCulture);
                query["schemaversion"] = this.format(req.SchemaVersion);
                query["format"] = this.format(req.Format);
                query["networkinterfacetype"] = this.format(req.NetworkInterfaceType);
                query["screenpixelheight"] = this.format(req.ScreenPixelHeight);
                query["screenpixelwidth"] = this.format(req.ScreenPixelWidth);
                query["statistics"] = this.format(req.Statistics);
                query["nocache"] = this.format(req.NoCache);
                query["companionapp"] = this.format(req.CompanionApp);
                query["previewmode"] = this.format(req.PreviewMode);
                query["deviceid"] = this.format(req.DeviceId);
                query["region"] = this.format(req.Region);
                query["devicetype"] = this.format(req.DeviceType);
                query["platformfilter"] = this.format(req.PlatformFilter);
                query["clientplatform"] = this.format(req.ClientPlatform);
                query["clientappid"] = this.format(req.ClientAppId);
            }

            // Json with no compression is the default when neither key yields a usable value, and
            // that default selects the text path below.
            var format = DataFormat.Json;
            var compressed = false;
            // Only the parameters returned here decide format and compressed, while the query
            // itself is what GetAsync and GetDataAsync receive.
            var queryParameters = api.AppendDefaultParameters(query);
            if (queryParameters.TryGetValue("format", out var formatString))
            {
                try
                {
                    // Parsing ignores case, so "json" and "JSON" both give DataFormat.Json; a name
                    // that is no DataFormat member throws ArgumentException, which is swallowed so
                    // format keeps its earlier value.
                    format = (DataFormat)Enum.Parse(typeof(DataFormat), formatString, true);
                }
                catch (ArgumentException) { }
            }
            // bool.TryParse accepts "true" or "False" in any case; anything else, such as "1",
            // leaves compressed false.
            if (queryParameters.TryGetValue("compressed", out var compString) && bool.TryParse(compString, out bool comp))
            {
                compressed = comp;
            }

            var headers = new Dictionary<string, string>();
            headers.Add("Content-Type", DataFormatHelper.ConvertToContentType(format));
            headers.Add("Content-Encoding", compressed ? "gzip" : format == DataFormat.Binary ? "binary" : "UTF-8");

            // Text path only for a non-binary, uncompressed format, e.g. Json with compressed
            // false; Json with compressed true goes to the byte path so DeserializeStream can
            // handle the compression.
            if (format != DataFormat.Binary && !compressed)
            {
                // Holds the reply text once GetAsync returns, so the final handler can parse it
                // again or attach it as DebugInfo.
                var resultString = string.Empty;
                try
                {
                    var response = await api.GetAsync("AppLists/Create", query);
                    resultString = response;
                    var result = SerializationHelper.Deserialize<CreationResultV3<AppListV3>>(resultString, format);
                    // Creation counts as successful only when the service answers
                    // Success. Any other code is raised as an APIException
                    // that carries the parsed result, so callers see it in the catch below rather
                    // than as a return value.
                    if (result.ResultCode != EnumResultCode.Success)
                    {
                        // The reply is parsed a second time for the exception. This exception is
                        // not a WebException, so the general handler below catches it, parses
                        // resultString yet again and throws a fresh APIException with that result.
                        var finalResult = SerializationHelper.Deserialize<CreationResultV3<AppListV3>>(resultString, format);
                        throw new APIException<CreationResultV3<AppListV3>>(finalResult);
                    }
                    return result;
                }
                catch (WebException webex)
                {
                    // Filled once the error body is read, so the fallback at the end of this
                    // handler can attach the text received.
                    string resultStr = null;
                    try
                    {
                        CreationResultV3<AppListV3> result = null;
                        if (webex.Response != null)
                        {
                            // The error body is decompressed only when the response declares gzip
                            // content encoding; either way it is read as UTF-8 text.
                            var gzip = false;
                            if (webex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                gzip = true;
                            }
                            using (var stream = webex.Response.GetResponseStream())
                            using (var s = gzip ? new GZipStream(stream, CompressionMode.Decompress) as Stream : stream)
                            using (var reader = new StreamReader(s, Encoding.UTF8))
                            {
                                resultStr = reader.ReadToEnd();
                            }
                            // A body that deserializes to null is turned into a result: NetworkError
                            // for HTTP 404 and UnknownError otherwise. In the UnknownError case
                            // the raw text is kept in DebugInfo for diagnosis.
                            result = SerializationHelper.Deserialize<CreationResultV3<AppListV3>>(resultStr, format);
                            if (result == null)
                            {
                                if (webex.Response is HttpWebResponse response && response.StatusCode == HttpStatusCode.NotFound)
                                {
                                    result = new CreationResultV3<AppListV3>() { ResultCode = EnumResultCode.NetworkError };
                                }
                                else
                                {
                                    result = new CreationResultV3<AppListV3>() { ResultCode = EnumResultCode.UnknownError, DebugInfo = resultStr };
                                }
                            }
                        }
                        else
                        {
                            // A WebException with no response at all, such as a connection
                            // failure, is reported as NetworkError rather than UnknownError.
                            result = new CreationResultV3<AppListV3>() { ResultCode = EnumResultCode.NetworkError };
                        }
                        // The WebException status travels with the result, so a caller can tell,
                        // for example, a timeout from a protocol error alongside the result code.
                        throw new APIException<CreationResultV3<AppListV3>>(result, webex.Status);

                    }
                    catch (APIException)
                    {
                        // Rethrowing keeps the APIException built above from being replaced by the
                        // generic UnknownError below.
                        throw;
                    }
                    catch (Exception)
                    {
                        // Reached when reading, decompressing or parsing the error body throws;
                        // DebugInfo holds the body text if ReadToEnd finished before the failure,
                        // else null.
                        throw new APIException<CreationResultV3<AppListV3>>(new CreationResultV3<AppListV3>() { ResultCode = EnumResultCode.UnknownError, DebugInfo = resultStr }, webex.Status);
                    }
                }
                catch (Exception)
                {
                    // Catches every other failure, including the APIException raised above for a
                    // non-success code; the reply text is parsed again and raised as APIException
                    // with that result.
                    try
                    {
                        var result = SerializationHelper.Deserialize<CreationResultV3<AppListV3>>(resultString, format);
                        throw new APIException<CreationResultV3<AppListV3>>(result);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // When resultString cannot be parsed, the error is an ErrorResultV3 in an
                        // APIException<ErrorResultV3>, a different type from the other paths, so a
                        // caller catching only APIException<CreationResultV3<AppListV3>> will not
                        // see it.
                        var error = new ErrorResultV3() { ResultCode = EnumResultCode.UnknownError, DebugInfo = resultString };
                        throw new APIException<ErrorResultV3>(error);
                    }
                }
            }
            else
            {
                // This stays null if GetDataAsync itself throws. The MemoryStream constructor in
                // the fallback then fails, and the UnknownError branch handles it.
                byte[] stream = null;
                try
                {
                    // The raw bytes are deserialized with the same format and compressed flag that
                    // chose this path.
                    var response = await api.GetDataAsync("AppLists/Create", query);
                    stream = response;
                    var binaryResult = SerializationHelper.DeserializeStream<CreationResultV3<AppListV3>>(new MemoryStream(stream), format, compressed);
                    // The exception thrown for a non-success code is not a WebException, so the
                    // general handler below catches it and raises a new APIException built from
                    // the same bytes.
                    if (binaryResult.ResultCode != EnumResultCode.Success)
                        throw new APIException<CreationResultV3<AppListV3>>(binaryResult, WebExceptionStatus.Success);
                    return binaryResult;
                }
                catch (WebException webex)
                {
                    byte[] resultStr = null;
                    try
                    {
                        CreationResultV3<AppListV3> result = null;
                        if (webex.Response != null)
                        {
                            // The whole error body is read into memory and its stream closed
                            // before deserializing; unlike the text path, decoding follows the
                            // request's compressed flag, not the response's Content-Encoding
                            // header.
                            resultStr = StreamHelper.ReadToEnd(webex.Response.GetResponseStream(), leaveOpen: false);
                            result = SerializationHelper.DeserializeStream<CreationResultV3<AppListV3>>(new MemoryStream(resultStr), format, compressed);
                        }
                        throw new APIException<CreationResultV3<AppListV3>>(result, webex.Status);

                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // On the binary path the raw bytes are not attached, so a UnknownError
                        // here has no DebugInfo.
                        throw new APIException<CreationResultV3<AppListV3>>(new CreationResultV3<AppListV3>() { ResultCode = EnumResultCode.UnknownError });
                    }
                }
                catch (Exception)
                {
                    // Parses the bytes from GetDataAsync again from position zero in a new
                    // MemoryStream and raises the parsed result as APIException.
                    try
                    {
                        var result = SerializationHelper.DeserializeStream<CreationResultV3<AppListV3>>(new MemoryStream(stream), format, compressed);
                        throw new APIException<CreationResultV3<AppListV3>>(result);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // Unlike the text path, a parse failure here still throws
                        // APIException<CreationResultV3<AppListV3>>, carrying UnknownError.
                        throw new APIException<CreationResultV3<AppListV3>>(new CreationResultV3<AppListV3>() { ResultCode = EnumResultCode.UnknownError });
                    }
                }
            }
        }

        #endregion

        #region DeleteList(DeleteListRequest req)

        /// <summary>
        /// Deletes the list.
        /// </summary>
        /// <param name="req">The req.</param>
        /// <returns>Task&lt;EntityResultV3&lt;AppListV3&gt;&gt;.</returns>
        public async Task<EntityResultV3<AppListV3>> DeleteList(DeleteListRequest req)
        {
            // Only client and device context keys are sent; unlike CreateList there are no title,
            // description or other list fields, and no platformfilter, clientplatform or
            // clientappid keys.
            Query query = new Query();
            if (req != null)
            {
                query["token"] = this.format(req.Token);
                query["uniqueid"] = this.format(req.UniqueId);
                query["countrycode"] = this.format(req.CountryCode);
                query["osversion"] = this.format(req.OsVersion);
                query["clientversion"] = this.format(req.ClientVersion);
                query["currentuiculture"] = this.format(req.CurrentUICulture);
                query["currentculture"] = this.format(req.CurrentCulture);
                query["schemaversion"] = this.format(req.SchemaVersion);
                query["format"] = this.format(req.Format);
                query["networkinterfacetype"] = this.format(req.NetworkInterfaceType);
                query["screenpixelheight"] = this.format(req.ScreenPixelHeight);
                query["screenpixelwidth"] = this.format(req.ScreenPixelWidth);
                query["statistics"] = this.format(req.Statistics);
                query["nocache"] = this.format(req.NoCache);
                query["companionapp"] = this.format(req.CompanionApp);
                query["previewmode"] = this.format(req.PreviewMode);
                query["deviceid"] = this.format(req.DeviceId);
                query["region"] = this.format(req.Region);
                query["devicetype"] = this.format(req.DeviceType);
            }

            // Format and compression are resolved as in CreateList: a case-insensitive DataFormat
            // name, else Json, and a parseable boolean, else false.
            var format = DataFormat.Json;
            var compressed = false;
            var queryParameters = api.AppendDefaultParameters(query);
            if (queryParameters.TryGetValue("format", out var formatString))
            {
                try
                {
                    format = (DataFormat)Enum.Parse(typeof(DataFormat), formatString, true);
                }
                catch (ArgumentException) { }
            }
            if (queryParameters.TryGetValue("compressed", out var compString) && bool.TryParse(compString, out var comp))
            {
                compressed = comp;
            }

            var headers = new Dictionary<string, string>();
            headers.Add("Content-Type", DataFormatHelper.ConvertToContentType(format));
            headers.Add("Content-Encoding", compressed ? "gzip" : format == DataFormat.Binary ? "binary" : "UTF-8");

            // Same split as CreateList: Json uncompressed takes this text path, while Binary or
            // any compressed format uses GetDataAsync.
            if (format != DataFormat.Binary && !compressed)
            {
                // Stays null if GetAsync throws before returning text; the final handler then
                // passes null to Deserialize and, if that throws, records a null DebugInfo.
                string resultString = null;
                try
                {
                    var response = await api.GetAsync("AppLists/Delete", query);
                    resultString = response;
                    // As in CreateList, a code other than Success is raised as an APIException.
                    var result = SerializationHelper.Deserialize<EntityResultV3<AppListV3>>(resultString, format);
                    // That exception is not a WebException, so the final handler rebuilds it from
                    // a second parse of resultString.
                    if (result.ResultCode != EnumResultCode.Success)
                        throw new APIException<EntityResultV3<AppListV3>>(result);
                    return result;
                }
                catch (WebException webex)
                {
                    string resultStr = null;
                    try
                    {
                        if (webex.Response != null)
                        {
                            var gzip = false;
                            // Error bodies marked gzip in Content-Encoding are decompressed before
                            // being read as UTF-8.
                            if (webex.Response.Headers[HttpResponseHeader.ContentEncoding] == "gzip")
                            {
                                gzip = true;
                            }
                            using (var stream = webex.Response.GetResponseStream())
                            using (var s = gzip ? new GZipStream(stream, CompressionMode.Decompress) as Stream : stream)
                            using (var reader = new StreamReader(s, Encoding.UTF8))
                            {
                                resultStr = reader.ReadToEnd();
                            }
                            var result = SerializationHelper.Deserialize<EntityResultV3<AppListV3>>(resultStr, format);
                            // A null parse becomes NetworkError on 404 and UnknownError with the raw
                            // text otherwise, so callers always receive a non-null result.
                            if (result == null)
                            {
                                if (webex.Response is HttpWebResponse response && response.StatusCode == HttpStatusCode.NotFound)
                                {
                                    result = new EntityResultV3<AppListV3>() { ResultCode = EnumResultCode.NetworkError };
                                }
                                else
                                {
                                    result = new EntityResultV3<AppListV3>() { ResultCode = EnumResultCode.UnknownError, DebugInfo = resultStr };
                                }
                            }
                            // The WebException status goes into the exception with the result, as
                            // in CreateList.
                            throw new APIException<EntityResultV3<AppListV3>>(result, webex.Status);
                        }
                        else
                        {
                            resultStr = resultString;
                            var result = SerializationHelper.Deserialize<EntityResultV3<AppListV3>>(resultStr, format);
                            // With no response available, the error is always reported as
                            // NetworkError.
                            result = new EntityResultV3<AppListV3>() { ResultCode = EnumResultCode.NetworkError };
                            throw new APIException<EntityResultV3<AppListV3>>(result, webex.Status);
                        }


                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // Any failure while reading or parsing the error body ends here as
                        // UnknownError, carrying the body text if it was read in full.
                        throw new APIException<EntityResultV3<AppListV3>>(new EntityResultV3<AppListV3>() { ResultCode = EnumResultCode.UnknownError, DebugInfo = resultStr }, webex.Status);
                    }
                }
                catch (Exception)
                {

                    // Catches non-WebException failures, including the non-success APIException
                    // from the try; if resultString cannot be parsed, the result is an
                    // APIException<ErrorResultV3>, which callers must handle apart from
                    // APIException<EntityResultV3<AppListV3>>.
                    try
                    {
                        var result = SerializationHelper.Deserialize<EntityResultV3<AppListV3>>(resultString, format);
                        throw new APIException<EntityResultV3<AppListV3>>(result);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        var error = new ErrorResultV3() { ResultCode = EnumResultCode.UnknownError, DebugInfo = resultString };
                        throw new APIException<ErrorResultV3>(error);
                    }
                }
            }
            else
            {
                // This is null if GetDataAsync throws, which sends the fallback to its
                // UnknownError branch.
                byte[] stream = null;
                try
                {
                    // As in CreateList, the bytes are deserialized with the resolved format and
                    // compressed flag.
                    var response = await api.GetDataAsync("AppLists/Delete", query);
                    stream = response;
                    var binaryResult = SerializationHelper.DeserializeStream<EntityResultV3<AppListV3>>(new MemoryStream(stream), format, compressed);
                    if (binaryResult.ResultCode != EnumResultCode.Success)
                        throw new APIException<EntityResultV3<AppListV3>>(binaryResult, WebExceptionStatus.Success);
                    return binaryResult;
                }
                catch (WebException webex)
                {
                    byte[] resultStr = null;
                    try
                    {
                        EntityResultV3<AppListV3> result = null;
                        if (webex.Response != null)
                        {
                            // The error body is buffered, its stream closed, and decoded with the
                            // request's compressed flag rather than a response header.
                            resultStr = StreamHelper.ReadToEnd(webex.Response.GetResponseStream(), leaveOpen: false);
                            result = SerializationHelper.DeserializeStream<EntityResultV3<AppListV3>>(new MemoryStream(resultStr), format, compressed);
                        }
                        throw new APIException<EntityResultV3<AppListV3>>(result, webex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // Reached when reading the error body throws or it cannot be decoded with
                        // the chosen format and compressed flag.
                        throw new APIException<EntityResultV3<AppListV3>>(new EntityResultV3<AppListV3>() { ResultCode = EnumResultCode.UnknownError });
                    }
                }
                catch (Exception)
                {

                    try
                    {
                        // Also handles the non-success exception from the try, re-deriving the
                        // result from a new MemoryStream over the same bytes.
                        var result = SerializationHelper.DeserializeStream<EntityResultV3<AppListV3>>(new MemoryStream(stream), format, compressed);
                        throw new APIException<EntityResultV3<AppListV3>>(result);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // UnknownError with no payload is the last resort on this path, still
                        // typed as APIException<EntityResultV3<AppListV3>>.
                        throw new APIException<EntityResultV3<AppListV3>>(new EntityResultV3<AppListV3>() { ResultCode = EnumResultCode.UnknownError });
                    }
                }
            }
        }
        #endregion
    }
}
