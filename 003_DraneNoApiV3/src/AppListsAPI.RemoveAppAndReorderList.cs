/*
 * Wraps two app-list server calls, removing an item and changing an item's ranking, as async
 * methods that return a typed result or throw APIException. Each method copies the request's
 * fields into a query through format, then looks up "format" and "compressed" in the dictionary
 * returned by api.AppendDefaultParameters to choose a data format and compression flag.
 * Uncompressed non-binary formats take a string path; binary or compressed replies take a byte
 * path through SerializationHelper.DeserializeStream. A reply whose ResultCode is Success is
 * returned. Other codes, transport errors and parse failures are thrown as APIException carrying a
 * result object with a ResultCode.
 */
using DraneNo.WindowsPhone8.Model;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.REST;
using Raldavan.Common;
using Raldavan.Common.REST;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace DraneNo.ApiV3
{
    /// <summary>
    /// Declares no fields, so the two methods share no state of their own; both call through api
    /// and format, which this class does not declare and so takes from DraneNoAPIV3Base.
    /// </summary>
    public class AppListsAPI : DraneNoAPIV3Base
    {

        /// <summary>
        /// Calls AppLists/RemoveApp with GET and returns the ActivityResultV3 only when ResultCode
        /// is Success. Every other outcome is thrown. The payload is an ActivityResultV3, except
        /// when the text reply cannot be parsed at all, where it becomes an ErrorResultV3 with
        /// ParseError.
        /// </summary>
        public async System.Threading.Tasks.Task<DraneNo.WindowsPhone8.Model.Models.ActivityResultV3> RemoveApp(DraneNo.WindowsPhone8.Model.Models.Requests.RemoveAppRequest req)
        {
            // With a null req the query stays empty, so only what AppendDefaultParameters supplies
            // can steer the format and compression choice below.
            Raldavan.Common.REST.Query query = new Raldavan.Common.REST.Query();
            if (req != null)
            {
                // Each value goes through format, so the query holds only strings; a request
                // property gets no query key unless a line is added to this list.
                query["applistitemid"] = format(req.AppListItemId);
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
            // These stay Json and uncompressed unless the parameter lookup below finds a parsable
            // override.
            DraneNo.WindowsPhone8.Model.REST.DataFormat dataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat.Json;
            bool usecompression = false;
            // The overrides are read from this returned dictionary, while the call itself is given
            // query, so a default "format" or "compressed" can pick the path even when req set
            // neither.
            Dictionary<string, string> requestParameters = api.AppendDefaultParameters(query);
            string val;
            if (requestParameters.TryGetValue("format", out val))
            {
                try
                {
                    // The parse ignores case, so "binary" and "BINARY" both give
                    // DataFormat.Binary. A text that names no member throws ArgumentException,
                    // which is swallowed, so dataFormat keeps Json.
                    dataFormat = (DraneNo.WindowsPhone8.Model.REST.DataFormat)Enum.Parse(typeof(DraneNo.WindowsPhone8.Model.REST.DataFormat), val, true);
                }
                catch (ArgumentException) { /* Enum value is invalid, do nothing. */ }
            }
            if (requestParameters.TryGetValue("compressed", out val))
            {
                bool returnVal;
                // bool.TryParse accepts only "true" or "false" in any case; a value such as "1" or
                // "yes" fails and leaves usecompression false.
                if (bool.TryParse(val, out returnVal))
                {
                    usecompression = returnVal;
                }
            }
            // Content-Encoding is chosen in order: compression gives "gzip" whatever the format;
            // otherwise Binary gives "binary"; anything else gives "UTF-8". For example Json with
            // "compressed" = "true" gives gzip.
            Dictionary<string, string> responseHeaders = new Dictionary<string, string>
            {
                { "Content-Type", DraneNo.WindowsPhone8.Model.REST.DataFormatHelper.ConvertToContentType(dataFormat) },
                { "Content-Encoding", usecompression ? "gzip" : dataFormat == DraneNo.WindowsPhone8.Model.REST.DataFormat.Binary ? "binary" : "UTF-8" }
            };

            // Declared outside the try so the last handler can reparse it; it is still empty if
            // GetAsync throws.
            string returnString = string.Empty;
            // Only an uncompressed, non-binary format reads the reply as a string. Json with
            // compression true, or Binary with compression false, both take the byte path in the
            // else branch.
            if (dataFormat != DraneNo.WindowsPhone8.Model.REST.DataFormat.Binary && !usecompression)
            {
                try
                {
                    returnString = await api.GetAsync("AppLists/RemoveApp", query);
                    // If Deserialize returns null, reading ResultCode throws
                    // NullReferenceException, which the general handler below catches.
                    DraneNo.WindowsPhone8.Model.Models.ActivityResultV3 returnVal = SerializationHelper.Deserialize<DraneNo.WindowsPhone8.Model.Models.ActivityResultV3>(returnString, dataFormat);
                    if (returnVal.ResultCode != DraneNo.WindowsPhone8.Model.Models.EnumResultCode.Success)
                    {
                        // The same string is parsed again for the exception payload. Because this
                        // try has no APIException handler, the throw lands in the general handler
                        // further down, which parses returnString a third time and throws a new
                        // APIException with WebExceptionStatus.Success.
                        DraneNo.WindowsPhone8.Model.Models.ActivityResultV3 parsedObj = SerializationHelper.Deserialize<DraneNo.WindowsPhone8.Model.Models.ActivityResultV3>(returnString, dataFormat);
                        throw new Raldavan.Common.REST.APIException<DraneNo.WindowsPhone8.Model.Models.ActivityResultV3>(parsedObj, WebExceptionStatus.Success);
                    }
                    else
                    {
                        return returnVal;
                    }
                }
                catch (WebException webEx)
                {
                    // Kept outside the inner try so the fallback handler can attach whatever body
                    // text was read; it is still null if reading failed before ReadToEnd returned.
                    string bodyString = null;
                    try
                    {
                        DraneNo.WindowsPhone8.Model.Models.ActivityResultV3 returnVal = null;
                        if (webEx.Response != null)
                        {
                            bool useGzip = false;
                            // The text path is entered only when usecompression is false, so the
                            // error response's own Content-Encoding header is the only signal for
                            // gunzipping its body.
                            if (webEx.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                useGzip = true;
                            }
                            using (var responseStream = webEx.Response.GetResponseStream())
                            {
                                // The body is decoded as UTF-8 whatever charset the response
                                // declares.
                                using (var streamReader = new System.IO.StreamReader(useGzip ? new Raldavan.Common.Serialization.GZipStream(responseStream, Raldavan.Common.Serialization.CompressionMode.Decompress) : responseStream, System.Text.Encoding.UTF8))
                                {
                                    bodyString = streamReader.ReadToEnd();
                                }
                            }
                            // Error bodies are parsed into the same result type as a success
                            // reply, so a server error that carries a ResultCode reaches the
                            // caller intact.
                            returnVal = SerializationHelper.Deserialize<DraneNo.WindowsPhone8.Model.Models.ActivityResultV3>(bodyString, dataFormat);
                            // When the body parses to null, a 404 becomes UnknownServerError with
                            // no DebugInfo. Any other status, such as a 500 whose body parses to
                            // null, becomes ParseError with the raw body in DebugInfo.
                            if (returnVal == null)
                            {
                                HttpWebResponse webReponse = webEx.Response as HttpWebResponse;
                                if (webReponse != null && webReponse.StatusCode == System.Net.HttpStatusCode.NotFound)
                                {
                                    returnVal = new DraneNo.WindowsPhone8.Model.Models.ActivityResultV3 { ResultCode = DraneNo.WindowsPhone8.Model.Models.EnumResultCode.UnknownServerError };
                                }
                                else
                                {
                                    returnVal = new DraneNo.WindowsPhone8.Model.Models.ActivityResultV3 { ResultCode = DraneNo.WindowsPhone8.Model.Models.EnumResultCode.ParseError, DebugInfo = bodyString };
                                }
                            }
                        }
                        else
                        {
                            // A WebException with no Response, as on a connection failure, has no
                            // body to read, so only UnknownServerError is reported.
                            returnVal = new DraneNo.WindowsPhone8.Model.Models.ActivityResultV3 { ResultCode = DraneNo.WindowsPhone8.Model.Models.EnumResultCode.UnknownServerError };
                        }
                        // webEx.Status goes with the payload so callers can tell a transport
                        // failure from a server-side result code.
                        throw new Raldavan.Common.REST.APIException<DraneNo.WindowsPhone8.Model.Models.ActivityResultV3>(returnVal, webEx.Status);
                    }
                    catch (Raldavan.Common.REST.APIException)
                    {
                        //the exception we've thrown above
                        throw;
                    }
                    catch (Exception)
                    {
                        // Reached if reading, gunzipping or parsing the error body throws;
                        // DebugInfo then holds bodyString, which may be null.
                        throw new Raldavan.Common.REST.APIException<DraneNo.WindowsPhone8.Model.Models.ActivityResultV3>(new DraneNo.WindowsPhone8.Model.Models.ActivityResultV3 { ResultCode = DraneNo.WindowsPhone8.Model.Models.EnumResultCode.ParseError, DebugInfo = bodyString }, webEx.Status);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // Catches every non-web failure of the try, including the non-success
                        // APIException thrown above, and reparses returnString as an
                        // ActivityResultV3.
                        DraneNo.WindowsPhone8.Model.Models.ActivityResultV3 returnVal = SerializationHelper.Deserialize<DraneNo.WindowsPhone8.Model.Models.ActivityResultV3>(returnString, dataFormat);
                        throw new Raldavan.Common.REST.APIException<DraneNo.WindowsPhone8.Model.Models.ActivityResultV3>(returnVal, WebExceptionStatus.Success);
                    }
                    catch (Raldavan.Common.REST.APIException)
                    {
                        //the exception we've thrown above
                        throw;
                    }
                    catch (Exception elx)
                    {
                        // If that reparse throws, for example on an empty or malformed reply, the
                        // payload type changes to ErrorResultV3 with the raw string in DebugInfo.
                        throw new Raldavan.Common.REST.APIException<DraneNo.WindowsPhone8.Model.Models.ErrorResultV3>(new DraneNo.WindowsPhone8.Model.Models.ErrorResultV3 { ResultCode = DraneNo.WindowsPhone8.Model.Models.EnumResultCode.ParseError, DebugInfo = returnString }, WebExceptionStatus.Success);
                    }
                }
            }
            else
            {
                // Stays null until GetDataAsync returns, and the last handler reads from it.
                byte[] compressedStream = null;
                try
                {
                    // The raw bytes go to DeserializeStream together with usecompression, so that
                    // call handles both gzip and the binary format.
                    byte[] returnval = await api.GetDataAsync("AppLists/RemoveApp", query);
                    compressedStream = returnval;
                    // As on the text path, a non-success code in a binary reply is thrown.
                    var binaryResult = SerializationHelper.DeserializeStream<DraneNo.WindowsPhone8.Model.Models.ActivityResultV3>(new System.IO.MemoryStream(compressedStream), dataFormat, usecompression);
                    // The APIException thrown here is not a WebException, so the last handler
                    // catches it, deserializes the same bytes again and throws a fresh
                    // APIException with the reparsed result.
                    if (binaryResult.ResultCode != DraneNo.WindowsPhone8.Model.Models.EnumResultCode.Success)
                        throw new Raldavan.Common.REST.APIException<DraneNo.WindowsPhone8.Model.Models.ActivityResultV3>(binaryResult, WebExceptionStatus.Success);
                    return binaryResult;
                }
                catch (WebException webEx)
                {
                    byte[] bodystream = null;
                    try
                    {
                        DraneNo.WindowsPhone8.Model.Models.ActivityResultV3 returnVal = null;
                        if (webEx.Response != null)
                        {
                            // The error body is read whole and decoded with the same format and
                            // compression flag as a success body; unlike the text path, its
                            // Content-Encoding header is not checked.
                            bodystream = StreamHelper.ReadToEnd(webEx.Response.GetResponseStream(), false);
                            returnVal = SerializationHelper.DeserializeStream<DraneNo.WindowsPhone8.Model.Models.ActivityResultV3>(new System.IO.MemoryStream(bodystream), dataFormat, usecompression);
                        }
                        // With no Response, returnVal is still null here, so the exception carries
                        // a null payload with webEx.Status.
                        throw new Raldavan.Common.REST.APIException<DraneNo.WindowsPhone8.Model.Models.ActivityResultV3>(returnVal, webEx.Status);
                    }
                    catch (Raldavan.Common.REST.APIException)
                    {
                        //the exception we've thrown above
                        throw;
                    }
                    catch (Exception)
                    {
                        // This ParseError has no DebugInfo and carries WebExceptionStatus.Success
                        // rather than webEx.Status.
                        throw new Raldavan.Common.REST.APIException<DraneNo.WindowsPhone8.Model.Models.ActivityResultV3>(new DraneNo.WindowsPhone8.Model.Models.ActivityResultV3 { ResultCode = DraneNo.WindowsPhone8.Model.Models.EnumResultCode.ParseError }, WebExceptionStatus.Success);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // If GetDataAsync itself threw, compressedStream is null, so the
                        // MemoryStream constructor throws ArgumentNullException and control goes
                        // to the ParseError handler below.
                        DraneNo.WindowsPhone8.Model.Models.ActivityResultV3 returnVal = SerializationHelper.DeserializeStream<DraneNo.WindowsPhone8.Model.Models.ActivityResultV3>(new System.IO.MemoryStream(compressedStream), dataFormat, usecompression);
                        throw new Raldavan.Common.REST.APIException<DraneNo.WindowsPhone8.Model.Models.ActivityResultV3>(returnVal, WebExceptionStatus.Success);
                    }
                    catch (Raldavan.Common.REST.APIException)
                    {
                        //the exception we've thrown above
                        throw;
                    }
                    catch (Exception)
                    {
                        // The binary path keeps no raw text, so this ParseError carries no
                        // DebugInfo.
                        throw new Raldavan.Common.REST.APIException<DraneNo.WindowsPhone8.Model.Models.ActivityResultV3>(new DraneNo.WindowsPhone8.Model.Models.ActivityResultV3 { ResultCode = DraneNo.WindowsPhone8.Model.Models.EnumResultCode.ParseError }, WebExceptionStatus.Success);
                    }
                }
            }
        }

        /// <summary>
        /// Sends the reorder through api.UploadFileAsync or UploadFileDataAsync at serverUrl plus
        /// AppLists/ReorderList. notifyAfterBytes, notification and chunkTimeout (default 10000)
        /// are passed through unchanged. Returns EntityResultV3&lt;AppListV3&gt; only when
        /// ResultCode is Success.
        /// </summary>
        public async System.Threading.Tasks.Task<DraneNo.WindowsPhone8.Model.Models.EntityResultV3<DraneNo.WindowsPhone8.Model.Models.AppListV3>> ReorderList(DraneNo.WindowsPhone8.Model.Models.Requests.ReorderListRequest req, int notifyAfterBytes, Action<long, long> notification, int chunkTimeout = 10000)
        {
            Raldavan.Common.REST.Query query = new Raldavan.Common.REST.Query();
            if (req != null)
            {
                // Same query building as RemoveApp, plus the ranking field. A null req leaves the
                // query empty.
                query["applistid"] = format(req.AppListId);
                query["applistitemid"] = format(req.AppListItemId);
                query["ranking"] = format(req.Ranking);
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
            // Format and compression are chosen exactly as in RemoveApp: defaults are Json and
            // false, overridden only by parsable "format" and "compressed" values in the merged
            // parameters.
            DraneNo.WindowsPhone8.Model.REST.DataFormat dataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat.Json;
            bool usecompression = false;
            Dictionary<string, string> requestParameters = api.AppendDefaultParameters(query);
            string val;
            if (requestParameters.TryGetValue("format", out val))
            {
                try
                {
                    dataFormat = (DraneNo.WindowsPhone8.Model.REST.DataFormat)Enum.Parse(typeof(DraneNo.WindowsPhone8.Model.REST.DataFormat), val, true);
                }
                catch (ArgumentException) { /* Enum value is invalid, do nothing. */ }
            }
            if (requestParameters.TryGetValue("compressed", out val))
            {
                bool returnVal;
                if (bool.TryParse(val, out returnVal))
                {
                    usecompression = returnVal;
                }
            }
            // Both upload calls below receive this table, so its Content-Type and Content-Encoding
            // always match the format and compression chosen here.
            Dictionary<string, string> responseHeaders = new Dictionary<string, string>
            {
                { "Content-Type", DraneNo.WindowsPhone8.Model.REST.DataFormatHelper.ConvertToContentType(dataFormat) },
                { "Content-Encoding", usecompression ? "gzip" : dataFormat == DraneNo.WindowsPhone8.Model.REST.DataFormat.Binary ? "binary" : "UTF-8" }
            };

            // Same split as RemoveApp: only an uncompressed, non-binary format uses the string
            // upload.
            if (dataFormat != DraneNo.WindowsPhone8.Model.REST.DataFormat.Binary && !usecompression)
            {
                // Scoped to this branch and still empty if the upload throws before returning,
                // which is the value the last handler puts into DebugInfo.
                string returnString = string.Empty;
                try
                {
                    // Unlike the GET in RemoveApp, the full address is built here by prefixing
                    // serverUrl to the path.
                    returnString = await api.UploadFileAsync(serverUrl + "AppLists/ReorderList", query, notifyAfterBytes, notification, chunkTimeout, responseHeaders);
                    DraneNo.WindowsPhone8.Model.Models.EntityResultV3<DraneNo.WindowsPhone8.Model.Models.AppListV3> returnVal = SerializationHelper.Deserialize<DraneNo.WindowsPhone8.Model.Models.EntityResultV3<DraneNo.WindowsPhone8.Model.Models.AppListV3>>(returnString, dataFormat);
                    // A non-success code is thrown as an APIException inside this try and passed on
                    // to the caller as it is.
                    if (returnVal.ResultCode != DraneNo.WindowsPhone8.Model.Models.EnumResultCode.Success)
                    {
                        DraneNo.WindowsPhone8.Model.Models.EntityResultV3<DraneNo.WindowsPhone8.Model.Models.AppListV3> parsedObj = SerializationHelper.Deserialize<DraneNo.WindowsPhone8.Model.Models.EntityResultV3<DraneNo.WindowsPhone8.Model.Models.AppListV3>>(returnString, dataFormat);
                        throw new Raldavan.Common.REST.APIException<DraneNo.WindowsPhone8.Model.Models.EntityResultV3<DraneNo.WindowsPhone8.Model.Models.AppListV3>>(parsedObj, WebExceptionStatus.Success);
                    }
                    else
                    {
                        return returnVal;
                    }
                }
                catch (Raldavan.Common.REST.APIException)
                {
                    // C# runs the first catch that matches, so this handler must stay ahead of the
                    // WebException and Exception handlers. Without it, the non-success result
                    // thrown above would be rewrapped by the general handler as an ErrorResultV3
                    // ParseError.
                    throw;
                }
                catch (WebException webEx)
                {
                    // From here on, error responses are handled as in RemoveApp: an optional
                    // gunzip by header, a UTF-8 read, then a parse into the entity result type.
                    string bodyString = null;
                    try
                    {
                        DraneNo.WindowsPhone8.Model.Models.EntityResultV3<DraneNo.WindowsPhone8.Model.Models.AppListV3> returnVal = null;
                        if (webEx.Response != null)
                        {
                            bool useGzip = false;
                            if (webEx.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                useGzip = true;
                            }
                            using (var responseStream = webEx.Response.GetResponseStream())
                            {
                                using (var streamReader = new System.IO.StreamReader(useGzip ? new Raldavan.Common.Serialization.GZipStream(responseStream, Raldavan.Common.Serialization.CompressionMode.Decompress) : responseStream, System.Text.Encoding.UTF8))
                                {
                                    bodyString = streamReader.ReadToEnd();
                                }
                            }
                            returnVal = SerializationHelper.Deserialize<DraneNo.WindowsPhone8.Model.Models.EntityResultV3<DraneNo.WindowsPhone8.Model.Models.AppListV3>>(bodyString, dataFormat);
                            if (returnVal == null)
                            {
                                HttpWebResponse webReponse = webEx.Response as HttpWebResponse;
                                // A body that parses to null gives UnknownServerError for a 404,
                                // and ParseError with the raw body for any other status.
                                if (webReponse != null && webReponse.StatusCode == System.Net.HttpStatusCode.NotFound)
                                {
                                    returnVal = new DraneNo.WindowsPhone8.Model.Models.EntityResultV3<DraneNo.WindowsPhone8.Model.Models.AppListV3> { ResultCode = DraneNo.WindowsPhone8.Model.Models.EnumResultCode.UnknownServerError };
                                }
                                else
                                {
                                    returnVal = new DraneNo.WindowsPhone8.Model.Models.EntityResultV3<DraneNo.WindowsPhone8.Model.Models.AppListV3> { ResultCode = DraneNo.WindowsPhone8.Model.Models.EnumResultCode.ParseError, DebugInfo = bodyString };
                                }
                            }
                        }
                        else
                        {
                            // No Response object means no body, so only UnknownServerError is
                            // reported.
                            returnVal = new DraneNo.WindowsPhone8.Model.Models.EntityResultV3<DraneNo.WindowsPhone8.Model.Models.AppListV3> { ResultCode = DraneNo.WindowsPhone8.Model.Models.EnumResultCode.UnknownServerError };
                        }
                        throw new Raldavan.Common.REST.APIException<DraneNo.WindowsPhone8.Model.Models.EntityResultV3<DraneNo.WindowsPhone8.Model.Models.AppListV3>>(returnVal, webEx.Status);
                    }
                    catch (Raldavan.Common.REST.APIException)
                    {
                        //the exception we've thrown above
                        throw;
                    }
                    catch (Exception)
                    {
                        // If reading or parsing the error body throws, the result is ParseError
                        // with whatever bodyString holds, possibly null, and the original
                        // webEx.Status.
                        throw new Raldavan.Common.REST.APIException<DraneNo.WindowsPhone8.Model.Models.EntityResultV3<DraneNo.WindowsPhone8.Model.Models.AppListV3>>(new DraneNo.WindowsPhone8.Model.Models.EntityResultV3<DraneNo.WindowsPhone8.Model.Models.AppListV3> { ResultCode = DraneNo.WindowsPhone8.Model.Models.EnumResultCode.ParseError, DebugInfo = bodyString }, webEx.Status);
                    }
                }
                catch (Exception elx)
                {
                    // Here any other non-web failure, including a null returnString result,
                    // becomes an ErrorResultV3 ParseError whose DebugInfo holds the raw reply.
                    throw new Raldavan.Common.REST.APIException<DraneNo.WindowsPhone8.Model.Models.ErrorResultV3>(new DraneNo.WindowsPhone8.Model.Models.ErrorResultV3 { ResultCode = DraneNo.WindowsPhone8.Model.Models.EnumResultCode.ParseError, DebugInfo = returnString }, WebExceptionStatus.Success);
                }
            }
            else
            {
                // Starts as an empty stream rather than null, so if the upload throws a non-web
                // exception, the last handler deserializes an empty stream instead of failing on a
                // null argument.
                System.IO.MemoryStream compressedStream = new System.IO.MemoryStream();
                try
                {
                    // Returns the raw reply bytes; DeserializeStream below applies the format and
                    // the gzip flag.
                    byte[] returnval = await api.UploadFileDataAsync(serverUrl + "AppLists/ReorderList", query, notifyAfterBytes, notification, chunkTimeout, responseHeaders);
                    compressedStream = new System.IO.MemoryStream(returnval);
                    // As in RemoveApp, a non-success code in a binary reply is thrown.
                    var binaryResult = SerializationHelper.DeserializeStream<DraneNo.WindowsPhone8.Model.Models.EntityResultV3<DraneNo.WindowsPhone8.Model.Models.AppListV3>>(compressedStream, dataFormat, usecompression);
                    if (binaryResult.ResultCode != DraneNo.WindowsPhone8.Model.Models.EnumResultCode.Success)
                        throw new Raldavan.Common.REST.APIException<DraneNo.WindowsPhone8.Model.Models.EntityResultV3<DraneNo.WindowsPhone8.Model.Models.AppListV3>>(binaryResult, WebExceptionStatus.Success);
                    return binaryResult;
                }
                catch (Raldavan.Common.REST.APIException)
                {
                    // As on the text path, this handler must come first so a non-success binary
                    // result reaches the caller unchanged instead of being reparsed by the general
                    // handler.
                    throw;
                }
                catch (WebException webEx)
                {
                    byte[] bodystream = null;
                    try
                    {
                        DraneNo.WindowsPhone8.Model.Models.EntityResultV3<DraneNo.WindowsPhone8.Model.Models.AppListV3> returnVal = null;
                        if (webEx.Response != null)
                        {
                            // The error body is decoded with the same format and compression flag
                            // as a success reply, whatever its own headers say.
                            bodystream = StreamHelper.ReadToEnd(webEx.Response.GetResponseStream(), false);
                            returnVal = SerializationHelper.DeserializeStream<DraneNo.WindowsPhone8.Model.Models.EntityResultV3<DraneNo.WindowsPhone8.Model.Models.AppListV3>>(new System.IO.MemoryStream(bodystream), dataFormat, usecompression);
                        }
                        // When there is no Response, the payload is null and only webEx.Status
                        // describes the failure.
                        throw new Raldavan.Common.REST.APIException<DraneNo.WindowsPhone8.Model.Models.EntityResultV3<DraneNo.WindowsPhone8.Model.Models.AppListV3>>(returnVal, webEx.Status);
                    }
                    catch (Raldavan.Common.REST.APIException)
                    {
                        //the exception we've thrown above
                        throw;
                    }
                    catch (Exception)
                    {
                        // A failure while reading or decoding the error body becomes ParseError
                        // with no DebugInfo and WebExceptionStatus.Success.
                        throw new Raldavan.Common.REST.APIException<DraneNo.WindowsPhone8.Model.Models.EntityResultV3<DraneNo.WindowsPhone8.Model.Models.AppListV3>>(new DraneNo.WindowsPhone8.Model.Models.EntityResultV3<DraneNo.WindowsPhone8.Model.Models.AppListV3> { ResultCode = DraneNo.WindowsPhone8.Model.Models.EnumResultCode.ParseError }, WebExceptionStatus.Success);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // Deserializes whatever compressedStream holds: the reply bytes if the
                        // upload returned, or the initial empty stream if it did not.
                        DraneNo.WindowsPhone8.Model.Models.EntityResultV3<DraneNo.WindowsPhone8.Model.Models.AppListV3> returnVal = SerializationHelper.DeserializeStream<DraneNo.WindowsPhone8.Model.Models.EntityResultV3<DraneNo.WindowsPhone8.Model.Models.AppListV3>>(compressedStream, dataFormat, usecompression);
                        throw new Raldavan.Common.REST.APIException<DraneNo.WindowsPhone8.Model.Models.EntityResultV3<DraneNo.WindowsPhone8.Model.Models.AppListV3>>(returnVal, WebExceptionStatus.Success);
                    }
                    catch (Raldavan.Common.REST.APIException)
                    {
                        //the exception we've thrown above
                        throw;
                    }
                    catch (Exception)
                    {
                        // If that attempt throws too, the caller gets a bare ParseError entity
                        // result carrying WebExceptionStatus.Success.
                        throw new Raldavan.Common.REST.APIException<DraneNo.WindowsPhone8.Model.Models.EntityResultV3<DraneNo.WindowsPhone8.Model.Models.AppListV3>>(new DraneNo.WindowsPhone8.Model.Models.EntityResultV3<DraneNo.WindowsPhone8.Model.Models.AppListV3> { ResultCode = DraneNo.WindowsPhone8.Model.Models.EnumResultCode.ParseError }, WebExceptionStatus.Success);
                    }
                }
            }
        }

    }

}
