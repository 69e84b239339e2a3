/*
 * Sends two App List calls, EditComment and GetUserLists, as GET requests through the inherited
 * api client and turns each reply into a typed result or an APIException. Each method copies the
 * request's properties into a Query. It then reads format and compressed from that query merged
 * with the client's defaults, and uses them to pick a text path (GetAsync plus Deserialize) or a
 * byte path (GetDataAsync plus DeserializeStream). Only a ResultCode of None counts as success.
 * HTTP errors and parse errors are rethrown as APIException carrying a result whose ResultCode and
 * DebugInfo describe what was read.
 */
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using System.Net;
using DraneNo.WindowsPhone8.Model.REST;
using Raldavan.Common;
using Raldavan.Common.REST;
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace DraneNo.ApiV3
{
    /// <summary>
    /// Application List API
    /// </summary>
    public class AppListsAPI : DraneNoAPIV3Base
    {
        /// <summary>
        /// Edits an Application List item's comment
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public async Task<BaseResultV3> EditComment(EditListItemRequest req)
        {
            // Keys are the lowercase names sent to the endpoint. A null req leaves the query
            // empty, so only the client's defaults can affect format and compression below.
            var query = new Query();
            if (req != null)
            {
                query["applistid"] = format(req.AppListId);
                query["applistitemid"] = format(req.AppListitemId);
                query["comment"] = format(req.Comment);
                query["url"] = format(req.Url);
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

            // JSON text with no compression is the fallback when neither key is present or neither
            // value parses.
            var dataFormat = DataFormat.JSON;
            var compressed = false;

            // The merged query is read only to choose format and compression; the request itself
            // is sent with query.
            var combinedQuery = api.AppendDefaultParameters(query);

            string formatString;
            // Enum.Parse is case-insensitive here, so "binary" or "Binary" both select
            // DataFormat.BINARY. An unknown name throws ArgumentException, which is swallowed so
            // JSON stays selected.
            if (combinedQuery.TryGetValue("format", out formatString))
            {
                try
                {
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), formatString, true);
                }
                catch (ArgumentException ex)
                {
                }
            }

            string compressedString;
            // bool.TryParse accepts "true" or "False" in any letter case. A value like "1" or
            // "yes" fails, and compressed stays false.
            if (combinedQuery.TryGetValue("compressed", out compressedString))
            {
                bool parsedCompressed;
                if (bool.TryParse(compressedString, out parsedCompressed))
                {
                    compressed = parsedCompressed;
                }
            }

            // Content-Encoding example: compressed true gives gzip whatever the format;
            // uncompressed BINARY gives binary; uncompressed JSON gives UTF-8.
            var headers = new Dictionary<string, string>()
            {
                { "Content-Type", DataFormatHelper.ConvertToContentType(dataFormat) },
                { "Content-Encoding", compressed
                        ? "gzip"
                        : dataFormat == DataFormat.BINARY
                            ? "binary"
                            : "UTF-8" }
            };

            // Only uncompressed, non-binary formats take the string path. For example, JSON with
            // compressed=true, or BINARY, goes to the byte path in the else branch.
            if (dataFormat != DataFormat.BINARY && !compressed)
            {
                // Declared outside the try so the general catch below can parse whatever text
                // arrived. If GetAsync throws before returning, it is still empty.
                string responseAsString = string.Empty;

                try
                {
                    responseAsString = await api.GetAsync("AppLists/EditComment", query);

                    var result = SerializationHelper.Deserialize<BaseResultV3>(responseAsString, dataFormat);

                    // The APIException thrown for a non-None code is raised inside this try, so
                    // the catch (Exception) clause below receives it, parses responseAsString
                    // again and rethrows.
                    if (result.ResultCode != EnumResultCode.None)
                    {
                        var err = SerializationHelper.Deserialize<BaseResultV3>(responseAsString, dataFormat);
                        throw new APIException<BaseResultV3>(err, WebExceptionStatus.Success);
                    }

                    return result;
                }
                catch (WebException webEx)
                {
                    // Kept outside the inner try so the last catch can attach whatever error body
                    // was read as DebugInfo.
                    string content = null;

                    try
                    {
                        BaseResultV3 errorResult = null;

                        // Without a response, such as when the connection fails, there is no body
                        // to read, so the result is a bare Error.
                        if (webEx.Response != null)
                        {
                            // The error body is gzip-decoded only when the response's
                            // Content-Encoding header is exactly gzip; the compressed query flag
                            // plays no part here.
                            var isGzip = false;
                            if (webEx.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                                isGzip = true;

                            using (var s = webEx.Response.GetResponseStream())
                            using (var stream = isGzip ? new Raldavan.Common.Serialization.GZipStream(s, Raldavan.Common.Serialization.CompressionMode.Decompress) : s)
                            using (var sr = new StreamReader(stream, Encoding.UTF8))
                            {
                                content = sr.ReadToEnd();
                            }

                            // The error body is parsed with the same format chosen for the
                            // request.
                            errorResult = SerializationHelper.Deserialize<BaseResultV3>(content, dataFormat);

                            // A body that parses to null falls back on the HTTP status: 404
                            // becomes Error with no body, and anything else becomes Failed with
                            // the raw text kept in DebugInfo.
                            if (errorResult == null)
                            {
                                var httpResponse = webEx.Response as HttpWebResponse;
                                if (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.NotFound)
                                    errorResult = new BaseResultV3 { ResultCode = EnumResultCode.Error };
                                else
                                    errorResult = new BaseResultV3 { ResultCode = EnumResultCode.Failed, DebugInfo = content };
                            }
                        }
                        else
                            errorResult = new BaseResultV3 { ResultCode = EnumResultCode.Error };

                        // Carries webEx.Status, unlike the success-path throws, which report
                        // WebExceptionStatus.Success.
                        throw new APIException<BaseResultV3>(errorResult, webEx.Status);
                    }
                    catch (APIException)
                    {
                        // Lets the APIException thrown just above pass out unchanged instead of
                        // being rewrapped as Failed by the next clause.
                        throw;
                    }
                    catch (Exception deserializeException)
                    {
                        // Reached when reading, decompressing or parsing the body throws. The
                        // result is Failed, with whatever text was read (possibly null) as
                        // DebugInfo.
                        throw new APIException<BaseResultV3>(new BaseResultV3 { ResultCode = EnumResultCode.Failed, DebugInfo = content }, webEx.Status);
                    }
                }
                catch (Exception ex)
                {
                    // Handles every non-WebException from the try, including the APIException for
                    // a non-None code and deserialization errors. The text is parsed once more and
                    // the outcome is rethrown with status Success.
                    try
                    {
                        var errorResult = SerializationHelper.Deserialize<BaseResultV3>(responseAsString, dataFormat);
                        throw new APIException<BaseResultV3>(errorResult, WebExceptionStatus.Success);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception deserializeException)
                    {
                        // If that parse also throws, the raw text goes into an ErrorResultV3, so
                        // this case surfaces as APIException<ErrorResultV3>. A catch on the
                        // non-generic APIException sees both kinds.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3 { ResultCode = EnumResultCode.Failed, DebugInfo = responseAsString }, WebExceptionStatus.Success);
                    }
                }
            }
            else
            {
                // Stays null if GetDataAsync throws a non-WebException. new MemoryStream(null) in
                // the general catch then throws ArgumentNullException, which ends in a Failed
                // result.
                byte[] responseAsData = null;

                try
                {
                    responseAsData = await api.GetDataAsync("AppLists/EditComment", query);

                    // DeserializeStream receives the compressed flag, so any gzip handling of the
                    // reply is left to the serializer rather than done here.
                    var result = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(responseAsData), dataFormat, compressed);

                    // As in the text path, this throw lands in the general catch below, which
                    // parses responseAsData again before rethrowing.
                    if (result.ResultCode != EnumResultCode.None)
                        throw new APIException<BaseResultV3>(result, WebExceptionStatus.Success);
                    return result;
                }
                catch (WebException webEx)
                {
                    byte[] content = null;

                    try
                    {
                        BaseResultV3 errorResult = null;

                        if (webEx.Response != null)
                        {
                            // The error body is read whole and parsed with the request's format
                            // and compressed flag; the response's Content-Encoding header is not
                            // checked.
                            content = StreamHelper.ReadToEnd(webEx.Response.GetResponseStream(), false);
                            errorResult = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(content), dataFormat, compressed);
                        }

                        // With no response, errorResult is still null, so the APIException carries
                        // a null result together with webEx.Status.
                        throw new APIException<BaseResultV3>(errorResult, webEx.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception deserializeException)
                    {
                        // An error body that cannot be read or parsed yields a Failed result with
                        // no DebugInfo, reported with status Success rather than webEx.Status.
                        throw new APIException<BaseResultV3>(new BaseResultV3 { ResultCode = EnumResultCode.Failed }, WebExceptionStatus.Success);
                    }
                }
                catch (Exception ex)
                {
                    try
                    {
                        var errorResult = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(responseAsData), dataFormat, compressed);
                        throw new APIException<BaseResultV3>(errorResult, WebExceptionStatus.Success);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception deserializeException)
                    {
                        throw new APIException<BaseResultV3>(new BaseResultV3 { ResultCode = EnumResultCode.Failed }, WebExceptionStatus.Success);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the listings for a customer's Application Lists
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public async Task<ActivityResultV3> GetUserLists(MultiListRequest req)
        {
            // Built the same way as in EditComment, with page, pagesize, status, userid,
            // businessid and search in place of the list-item fields.
            var query = new Query();
            if (req != null)
            {
                query["page"] = format(req.Page);
                query["pagesize"] = format(req.Pagesize);
                query["status"] = format(req.Status);
                query["userid"] = format(req.UserId);
                query["businessid"] = format(req.BusinessId);
                query["search"] = format(req.Search);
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

            var dataFormat = DataFormat.JSON;
            var compressed = false;

            // As in EditComment, the merged query only decides format and compression; query alone
            // is sent.
            var combinedQuery = api.AppendDefaultParameters(query);

            string formatString;
            if (combinedQuery.TryGetValue("format", out formatString))
            {
                try
                {
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), formatString, true);
                }
                catch (ArgumentException ex)
                {
                }
            }

            string compressedString;
            if (combinedQuery.TryGetValue("compressed", out compressedString))
            {
                bool parsedCompressed;
                if (bool.TryParse(compressedString, out parsedCompressed))
                {
                    compressed = parsedCompressed;
                }
            }

            var headers = new Dictionary<string, string>()
            {
                { "Content-Type", DataFormatHelper.ConvertToContentType(dataFormat) },
                { "Content-Encoding", compressed
                        ? "gzip"
                        : dataFormat == DataFormat.BINARY
                            ? "binary"
                            : "UTF-8" }
            };

            // The path choice matches EditComment: uncompressed, non-binary formats use text, and
            // everything else uses bytes.
            if (dataFormat != DataFormat.BINARY && !compressed)
            {
                // Starts as null here rather than empty, so a GetAsync failure that is not a
                // WebException hands null to the reparse in the general catch.
                string responseAsString = null;

                try
                {
                    responseAsString = await api.GetAsync("AppLists/GetUserLists", query);

                    var result = SerializationHelper.Deserialize<ActivityResultV3>(responseAsString, dataFormat);

                    // A non-None code is reported by reparsing the same text as BaseResultV3, so
                    // the thrown result lacks the ActivityResultV3 fields. The general catch then
                    // repeats that parse.
                    if (result.ResultCode != EnumResultCode.None)
                    {
                        var err = SerializationHelper.Deserialize<BaseResultV3>(responseAsString, dataFormat);
                        throw new APIException<BaseResultV3>(err, WebExceptionStatus.Success);
                    }

                    return result;
                }
                catch (WebException webEx)
                {
                    string content = null;

                    try
                    {
                        BaseResultV3 errorResult = null;

                        if (webEx.Response != null)
                        {
                            var isGzip = false;
                            // As in EditComment, the error body is gzip-decoded only when the
                            // response says gzip. It also reads the text with
                            // StreamReader's default encoding.
                            if (webEx.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                                isGzip = true;

                            using (var s = webEx.Response.GetResponseStream())
                            using (var stream = isGzip ? new Raldavan.Common.Serialization.GZipStream(s, Raldavan.Common.Serialization.CompressionMode.Decompress) : s)
                            using (var sr = new StreamReader(stream))
                            {
                                content = sr.ReadToEnd();
                            }

                            errorResult = SerializationHelper.Deserialize<BaseResultV3>(content, dataFormat);

                            // Same fallback as EditComment: a null parse becomes Error for a 404,
                            // and otherwise Failed with the raw text.
                            if (errorResult == null)
                            {
                                var httpResponse = webEx.Response as HttpWebResponse;
                                if (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.NotFound)
                                    errorResult = new BaseResultV3 { ResultCode = EnumResultCode.Error };
                                else
                                    errorResult = new BaseResultV3 { ResultCode = EnumResultCode.Failed, DebugInfo = content };
                            }
                        }
                        else
                            errorResult = new BaseResultV3 { ResultCode = EnumResultCode.Error };

                        throw new APIException<BaseResultV3>(errorResult, webEx.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception deserializeException)
                    {
                        throw new APIException<BaseResultV3>(new BaseResultV3 { ResultCode = EnumResultCode.Failed, DebugInfo = content }, webEx.Status);
                    }
                }
                catch (Exception ex)
                {
                    try
                    {
                        var errorResult = SerializationHelper.Deserialize<BaseResultV3>(responseAsString, dataFormat);
                        throw new APIException<BaseResultV3>(errorResult, WebExceptionStatus.Success);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception deserializeException)
                    {
                        // As in EditComment, the last resort wraps the raw text in an
                        // ErrorResultV3.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3 { ResultCode = EnumResultCode.Failed, DebugInfo = responseAsString }, WebExceptionStatus.Success);
                    }
                }
            }
            else
            {
                // The byte path keeps ActivityResultV3 throughout, so its failures surface as
                // APIException<ActivityResultV3>, not as APIException<BaseResultV3> like the text
                // path.
                byte[] responseAsData = null;

                try
                {
                    responseAsData = await api.GetDataAsync("AppLists/GetUserLists", query);

                    var result = SerializationHelper.DeserializeStream<ActivityResultV3>(new MemoryStream(responseAsData), dataFormat, compressed);

                    if (result.ResultCode != EnumResultCode.None)
                        throw new APIException<ActivityResultV3>(result, WebExceptionStatus.Success);
                    return result;
                }
                catch (WebException webEx)
                {
                    byte[] content = null;

                    try
                    {
                        ActivityResultV3 errorResult = null;

                        if (webEx.Response != null)
                        {
                        content = StreamHelper.ReadToEnd(webEx.Response.GetResponseStream());
                            // Error bodies are parsed as ActivityResultV3 using the request's
                            // format and compressed flag.
                            errorResult = SerializationHelper.DeserializeStream<ActivityResultV3>(new MemoryStream(content), dataFormat, compressed);
                        }

                        throw new APIException<ActivityResultV3>(errorResult, webEx.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception deserializeException)
                    {
                        // If the error body cannot be read or parsed, the result is a bare Failed
                        // ActivityResultV3 with status Success.
                        throw new APIException<ActivityResultV3>(new ActivityResultV3 { ResultCode = EnumResultCode.Failed }, WebExceptionStatus.Success);
                    }
                }
                catch (Exception ex)
                {
                    // Reparses responseAsData for any other exception, including the APIException
                    // for a non-None code. A null buffer makes the MemoryStream constructor throw,
                    // which leads to the Failed result below.
                    try
                    {
                        var errorResult = SerializationHelper.DeserializeStream<ActivityResultV3>(new MemoryStream(responseAsData), dataFormat, compressed);
                        throw new APIException<ActivityResultV3>(errorResult, WebExceptionStatus.Success);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception deserializeException)
                    {
                        throw new APIException<ActivityResultV3>(new ActivityResultV3 { ResultCode = EnumResultCode.Failed }, WebExceptionStatus.Success);
                    }
                }
            }
        }
    }
}
