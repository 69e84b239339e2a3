/*
 * Sends reorder and delete calls for app lists to the server and turns each reply, good or bad,
 * into a typed result or an APIException. Both methods flatten the request into a Query, add the
 * default parameters, and read only "format" and "compressed" from the result. Those two values
 * then drive everything else: the request headers, how the body is serialized, which post call is
 * used and how the reply or error body is parsed. Neither post call is given the query itself; the
 * request object goes out as the serialized body. Nothing is shared between calls, and each method
 * can be called on its own.
 */
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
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
using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
using DataFormatHelper = DraneNo.WindowsPhone8.Model.REST.DataFormatHelper;

namespace DraneNo.ApiV3
{
    /// <summary>
    /// Client for the AppLists endpoints. Both methods share one flow: build the query from the
    /// request, work out the data format and compression from the query after default parameters
    /// are added, then post the request and read the answer either as bytes (binary XML or compressed)
    /// or as text (everything else), turning every failure into an APIException that carries a result object.
    /// </summary>
    public partial class AppListsAPI : DraneNoAPIV3Base
    {
        /// <summary>
        /// Reorders the items within the specified app lists
        /// </summary>
        public async Task<EntityResultV3<AppListV3>> ReorderItemsAsync(ReorderListRequest req, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 5)
        {
            // The query is built only so that the format and compression can be worked out once
            // the defaults are added.
            var query = new Query();
            if (req.ItemIds != null)
            {
                // Each list entry gets its own indexed key, so ItemIds [7, 3] gives "itemids[0]"
                // and "itemids[1]", in list order.
                for (int i = 0; i < req.ItemIds.Count; i++)
                {
                    query[$"itemids[{i}]"] = format(req.ItemIds[i]);
                }
            }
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
                // This value, or whatever AppendDefaultParameters leaves under "format", is what
                // picks the serializer and headers below.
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
            // JSON without compression is the fallback when fullQuery has no usable "format" or
            // "compressed" entry.
            var dataFormat = DataFormat.Json;
            var isCompressed = false;
            // Only "format" and "compressed" are read from fullQuery. The merged query is not
            // passed to either post call.
            var fullQuery = api.AppendDefaultParameters(query);
            if (fullQuery.TryGetValue("format", out string v))
            {
                try
                {
                    // The parse ignores case, so "binary" or "BINARY" both give DataFormat.Binary.
                    // An unknown name throws ArgumentException, and so does a null value (as
                    // ArgumentNullException, a subclass). Either way the catch leaves the JSON
                    // fallback in place.
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), v, true);
                }
                catch (ArgumentException)
                {
                }
            }
            // bool.TryParse takes "true" or "False" in any case, but not "1" or "yes". An
            // unparsable value leaves isCompressed false.
            if (fullQuery.TryGetValue("compressed", out v) && bool.TryParse(v, out var b))
            {
                isCompressed = b;
            }
            // These headers are sent on both paths.
            // Content-Encoding is "gzip" when compressed, otherwise "binary" for binary XML,
            // otherwise "UTF-8".
            var requestHeaders = new Dictionary<string, string>()
            {
                { "Content-Type", DataFormatHelper.ConvertToContentType(dataFormat) },
                { "Content-Encoding", isCompressed ? "gzip" : dataFormat == DataFormat.Binary ? "binary" : "UTF-8"},
            };
            // Binary XML and compressed responses arrive as raw bytes and have to be deserialized
            // from a stream, so they use PostDataAsync instead of the text-returning PostAsync.
            if (dataFormat == DataFormat.Binary || isCompressed)
            {
                // Stays null if posting throws, and the catch-all below has to cope with that.
                byte[] rawResult = null;
                try
                {
                    using (var stream = new MemoryStream())
                    {
                        // The body is written with the same format and compression that will be
                        // used to read the reply.
                        SerializationHelper.SerializeToStream(stream, req, dataFormat, isCompressed);
                        // After writing, the first stream's position is at its end. Copying it
                        // through ToArray into a new MemoryStream gives the post call a stream
                        // that starts at position 0.
                        rawResult = await api.PostDataAsync("AppLists/ReorderItems", null, requestHeaders, new MemoryStream(stream.ToArray()), notifyAfterBytes, notification, chunkTimeout).ConfigureAwait(false);
                    }
                    // The reply bytes are parsed with the request's format and compression, so a
                    // server answering in a different encoding fails here and falls to the
                    // catch-all.
                    var binaryResult = SerializationHelper.DeserializeStream<EntityResultV3<AppListV3>>(new MemoryStream(rawResult), dataFormat, isCompressed);
                    // A non-success code throws an exception that is not a WebException. The
                    // catch-all below catches it, parses rawResult again and throws an equivalent
                    // APIException.
                    if (binaryResult.ResultCode != EnumResultCode.Success)
                        throw new APIException<EntityResultV3<AppListV3>>(binaryResult, WebExceptionStatus.Success);
                    return binaryResult;
                }
                catch (WebException e)
                {
                    byte[] errorResult = null;
                    try
                    {
                        EntityResultV3<AppListV3> errorResultV3 = null;
                        if (e.Response != null)
                        {
                            // The error body is read whole into bytes before parsing, because
                            // DeserializeStream needs a stream it can read from the start.
                            errorResult = StreamHelper.ReadToEnd(e.Response.GetResponseStream(), false);
                            errorResultV3 = SerializationHelper.DeserializeStream<EntityResultV3<AppListV3>>(new MemoryStream(errorResult), dataFormat, isCompressed);
                        }
                        // With no response, errorResultV3 is still null here, so the exception
                        // carries a null result and only e.Status describes the failure.
                        throw new APIException<EntityResultV3<AppListV3>>(errorResultV3, e.Status);
                    }
                    catch (APIException)
                    {
                        // Rethrows the APIException built just above as is, so the general catch
                        // that follows does not replace it with UnknownError.
                        throw;
                    }
                    catch (Exception)
                    {
                        // Reached when reading or parsing the error body throws. The HTTP status
                        // is replaced by WebExceptionStatus.Success.
                        throw new APIException<EntityResultV3<AppListV3>>(new EntityResultV3<AppListV3>() { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // If the post itself failed, rawResult is null and new MemoryStream(null)
                        // throws ArgumentNullException. That lands in the UnknownError fallback
                        // below.
                        var errorResult = SerializationHelper.DeserializeStream<EntityResultV3<AppListV3>>(new MemoryStream(rawResult), dataFormat, isCompressed);
                        throw new APIException<EntityResultV3<AppListV3>>(errorResult, WebExceptionStatus.Success);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<EntityResultV3<AppListV3>>(new EntityResultV3<AppListV3>() { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
                    }
                }
            }
            else
            {
                // Assigned only after PostAsync returns, so a failure during the post leaves it
                // empty.
                string rawResult = string.Empty;
                try
                {
                    using (var stream = new MemoryStream())
                    {
                        SerializationHelper.SerializeToStream(stream, req, dataFormat, isCompressed);
                        // The reply comes back as text in whatever format was chosen, so "json"
                        // may in fact hold XML.
                        var json = await api.PostAsync("AppLists/ReorderItems", null, null, null, requestHeaders, new MemoryStream(stream.ToArray()), notifyAfterBytes, notification, chunkTimeout).ConfigureAwait(false);
                        rawResult = json;
                        var textResult = SerializationHelper.Deserialize<EntityResultV3<AppListV3>>(rawResult, dataFormat);
                        // A non-success code is thrown from inside the try block. The outer
                        // catch-all then reparses rawResult and rethrows a fresh APIException with
                        // the same content.
                        if (textResult.ResultCode != EnumResultCode.Success)
                            throw new APIException<EntityResultV3<AppListV3>>(textResult, WebExceptionStatus.Success);
                        return textResult;
                    }
                }
                catch (WebException e)
                {
                    string errorText = null;
                    try
                    {
                        EntityResultV3<AppListV3> errorResultV3 = null;
                        if (e.Response != null)
                        {
                            // This is an exact, case-sensitive match on the header. Any other
                            // value, or none, is read as plain UTF-8 text.
                            var isGzip = e.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip";
                            using (var responseStream = e.Response.GetResponseStream())
                            using (var stream = isGzip ? (Stream)new GZipStream(responseStream, CompressionMode.Decompress) : responseStream)
                            using (var reader = new StreamReader(stream, Encoding.UTF8))
                            {
                                errorText = reader.ReadToEnd();
                            }
                            // The error body is parsed with the request's format, not with
                            // anything the response headers say.
                            errorResultV3 = SerializationHelper.Deserialize<EntityResultV3<AppListV3>>(errorText, dataFormat);
                            // A body that parses to null counts as no result: a 404 becomes
                            // NetworkError, and any other status becomes Error with the raw text
                            // kept in DebugInfo.
                            if (errorResultV3 == null)
                            {
                                var httpResponse = e.Response as HttpWebResponse;
                                if (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.NotFound)
                                {
                                    errorResultV3 = new EntityResultV3<AppListV3>() { ResultCode = EnumResultCode.NetworkError };
                                }
                                else
                                {
                                    errorResultV3 = new EntityResultV3<AppListV3>() { ResultCode = EnumResultCode.UnknownError, DebugInfo = errorText };
                                }
                            }
                        }
                        else
                        {
                            // A WebException with no response, such as a failed connection, is
                            // reported as NetworkError.
                            errorResultV3 = new EntityResultV3<AppListV3>() { ResultCode = EnumResultCode.NetworkError };
                        }
                        // Keeps the WebException status, for example a protocol error or a connect
                        // failure, next to the mapped result.
                        throw new APIException<EntityResultV3<AppListV3>>(errorResultV3, e.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // Unlike the bytes path, this fallback keeps e.Status and whatever error
                        // text was read before parsing failed.
                        throw new APIException<EntityResultV3<AppListV3>>(new EntityResultV3<AppListV3>() { ResultCode = EnumResultCode.UnknownError, DebugInfo = errorText }, e.Status);
                    }
                }
                catch (Exception)
                {
                    // Reached for any failure that is not a WebException, including the
                    // APIException thrown for a non-success code above.
                    try
                    {
                        // For a non-success reply this parses the same text again and rethrows the
                        // same content. If the first parse threw, this one meets the same input.
                        var errorResult = SerializationHelper.Deserialize<EntityResultV3<AppListV3>>(rawResult, dataFormat);
                        throw new APIException<EntityResultV3<AppListV3>>(errorResult, WebExceptionStatus.Success);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // The last fallback carries an ErrorResultV3, not the endpoint's result
                        // type, and keeps the raw reply text in DebugInfo.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3() { ResultCode = EnumResultCode.UnknownError, DebugInfo = rawResult }, WebExceptionStatus.Success);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the specified app lists
        /// </summary>
        public async Task<EntityResultV3<BaseResultV3>> DeleteItemsAsync(ReorderListsRequest req, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 5)
        {
            // Same query-building and format-detection steps as ReorderItemsAsync, using applist
            // ids in place of item ids and with no applistid key.
            var query = new Query();
            if (req.AppListIds != null)
            {
                for (int i = 0; i < req.AppListIds.Count; i++)
                {
                    // Ids are keyed by position, so AppListIds [12, 40] gives "applistids[0]" and
                    // "applistids[1]".
                    query[$"applistids[{i}]"] = format(req.AppListIds[i]);
                }
            }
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
            var dataFormat = DataFormat.Json;
            var isCompressed = false;
            // As above, only "format" and "compressed" are read from the merged query.
            var fullQuery = api.AppendDefaultParameters(query);
            if (fullQuery.TryGetValue("format", out string v))
            {
                try
                {
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), v, true);
                }
                catch (ArgumentException)
                {
                }
            }
            // Only a value bool.TryParse accepts turns compression on. A missing or unparsable
            // value leaves it off.
            if (fullQuery.TryGetValue("compressed", out v) && bool.TryParse(v, out var b))
            {
                isCompressed = b;
            }
            var requestHeaders = new Dictionary<string, string>()
            {
                { "Content-Type", DataFormatHelper.ConvertToContentType(dataFormat) },
                { "Content-Encoding", isCompressed ? "gzip" : dataFormat == DataFormat.Binary ? "binary" : "UTF-8"},
            };
            // Bytes for binary XML or compressed replies; the request is posted as on the text path.
            if (dataFormat == DataFormat.Binary || isCompressed)
            {
                byte[] rawResult = null;
                try
                {
                    using (var stream = new MemoryStream())
                    {
                        SerializationHelper.SerializeToStream(stream, req, dataFormat, isCompressed);
                        // The posted stream is a fresh copy positioned at 0, because the
                        // serialized stream is left at its end after writing.
                        rawResult = await api.PostDataAsync("AppLists/DeleteItems", null, requestHeaders, new MemoryStream(stream.ToArray()), notifyAfterBytes, notification, chunkTimeout).ConfigureAwait(false);
                    }
                    // Parsed with the same format and compression as the request body; any
                    // mismatch throws into the catch-all below.
                    var binaryResult = SerializationHelper.DeserializeStream<EntityResultV3<BaseResultV3>>(new MemoryStream(rawResult), dataFormat, isCompressed);
                    // This throw is caught by the catch-all below, which parses rawResult again
                    // and rethrows the result.
                    if (binaryResult.ResultCode != EnumResultCode.Success)
                        throw new APIException<EntityResultV3<BaseResultV3>>(binaryResult, WebExceptionStatus.Success);
                    return binaryResult;
                }
                catch (WebException e)
                {
                    byte[] errorResult = null;
                    try
                    {
                        EntityResultV3<BaseResultV3> errorResultV3 = null;
                        if (e.Response != null)
                        {
                            // The whole error body is buffered before parsing, and it is parsed as
                            // if it used the request's format and compression.
                            errorResult = StreamHelper.ReadToEnd(e.Response.GetResponseStream(), false);
                            errorResultV3 = SerializationHelper.DeserializeStream<EntityResultV3<BaseResultV3>>(new MemoryStream(errorResult), dataFormat, isCompressed);
                        }
                        // A WebException without a response reaches this line with a null result
                        // and only e.Status filled in.
                        throw new APIException<EntityResultV3<BaseResultV3>>(errorResultV3, e.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // A failure while reading or parsing the error body ends here with
                        // UnknownError, and the HTTP status is not kept.
                        throw new APIException<EntityResultV3<BaseResultV3>>(new EntityResultV3<BaseResultV3>() { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // rawResult is null when the post threw, and new MemoryStream(null) then
                        // throws ArgumentNullException, so that case ends in UnknownError.
                        var errorResult = SerializationHelper.DeserializeStream<EntityResultV3<BaseResultV3>>(new MemoryStream(rawResult), dataFormat, isCompressed);
                        throw new APIException<EntityResultV3<BaseResultV3>>(errorResult, WebExceptionStatus.Success);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<EntityResultV3<BaseResultV3>>(new EntityResultV3<BaseResultV3>() { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
                    }
                }
            }
            else
            {
                // Empty until PostAsync returns, so the catch-all below sees no server text if the
                // post failed.
                string rawResult = string.Empty;
                try
                {
                    using (var stream = new MemoryStream())
                    {
                        SerializationHelper.SerializeToStream(stream, req, dataFormat, isCompressed);
                        // The text reply may be JSON or any other non-binary format picked above,
                        // despite the variable name.
                        var json = await api.PostAsync("AppLists/DeleteItems", null, null, null, requestHeaders, new MemoryStream(stream.ToArray()), notifyAfterBytes, notification, chunkTimeout).ConfigureAwait(false);
                        rawResult = json;
                        var textResult = SerializationHelper.Deserialize<EntityResultV3<BaseResultV3>>(rawResult, dataFormat);
                        // Thrown inside the try block, so it also passes through the catch-all
                        // below before leaving the method.
                        if (textResult.ResultCode != EnumResultCode.Success)
                            throw new APIException<EntityResultV3<BaseResultV3>>(textResult, WebExceptionStatus.Success);
                        return textResult;
                    }
                }
                catch (WebException e)
                {
                    string errorText = null;
                    try
                    {
                        EntityResultV3<BaseResultV3> errorResultV3 = null;
                        if (e.Response != null)
                        {
                            // Only the exact header value "gzip" makes the body be decompressed
                            // before it is read as UTF-8.
                            var isGzip = e.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip";
                            using (var responseStream = e.Response.GetResponseStream())
                            using (var stream = isGzip ? (Stream)new GZipStream(responseStream, CompressionMode.Decompress) : responseStream)
                            using (var reader = new StreamReader(stream, Encoding.UTF8))
                            {
                                errorText = reader.ReadToEnd();
                            }
                            errorResultV3 = SerializationHelper.Deserialize<EntityResultV3<BaseResultV3>>(errorText, dataFormat);
                            // A reply body that parses to null is mapped by status: 404 becomes
                            // NetworkError, and anything else becomes UnknownError with the body
                            // text in DebugInfo.
                            if (errorResultV3 == null)
                            {
                                var httpResponse = e.Response as HttpWebResponse;
                                if (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.NotFound)
                                {
                                    errorResultV3 = new EntityResultV3<BaseResultV3>() { ResultCode = EnumResultCode.NetworkError };
                                }
                                else
                                {
                                    errorResultV3 = new EntityResultV3<BaseResultV3>() { ResultCode = EnumResultCode.UnknownError, DebugInfo = errorText };
                                }
                            }
                        }
                        else
                        {
                            // A WebException with no response gets NetworkError, while the binary
                            // path leaves the result null in this case.
                            errorResultV3 = new EntityResultV3<BaseResultV3>() { ResultCode = EnumResultCode.NetworkError };
                        }
                        throw new APIException<EntityResultV3<BaseResultV3>>(errorResultV3, e.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // Keeps e.Status and any error text read before the failure, so the caller
                        // still sees the transport status.
                        throw new APIException<EntityResultV3<BaseResultV3>>(new EntityResultV3<BaseResultV3>() { ResultCode = EnumResultCode.UnknownError, DebugInfo = errorText }, e.Status);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // For a non-success reply this reparses the same text and rethrows the
                        // same content. For a post failure, rawResult is still empty here.
                        var errorResult = SerializationHelper.Deserialize<EntityResultV3<BaseResultV3>>(rawResult, dataFormat);
                        throw new APIException<EntityResultV3<BaseResultV3>>(errorResult, WebExceptionStatus.Success);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // The final fallback uses the ErrorResultV3 type, not
                        // EntityResultV3<BaseResultV3>, with the unparsed reply text in DebugInfo.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3() { ResultCode = EnumResultCode.UnknownError, DebugInfo = rawResult }, WebExceptionStatus.Success);
                    }
                }
            }
        }
    }
}
