/*
 * Calls the "AppLists" web API, either to fetch an activity result or to upload a list image. Each
 * method first copies the request's fields into a Query and merges in the API's default
 * parameters. The merged values decide the data format and whether the reply is compressed. Plain
 * text replies are read as strings and deserialized; Bin or compressed replies are read as bytes
 * and deserialized from a stream. A successful call returns the parsed result only when it reports
 * NoError. Any other result, HTTP error or parse failure is raised as an APIException that carries
 * a result object and a WebExceptionStatus.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Net;
using Raldavan.Common;
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;
using DraneNo.WindowsPhone8.Model.REST;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using Raldavan.Common.Extensions;

using Windows.Storage.Streams;

namespace DraneNo.ApiV3
{
    /// <summary>
    /// Each public method follows the same pattern: build the query, choose text or binary
    /// handling, then turn every failure into an APIException rather than returning an error
    /// object.
    /// </summary>
    public class AppListsAPI : DraneNoAPIV3Base
    {
        /// <summary>
        /// Hands the base class the "AppLists" name; both calls below use request paths under
        /// "AppLists/".
        /// </summary>
        public AppListsAPI() : base(@"AppLists") { }

        /// <summary>
        /// Resolves to the ActivityResultV3 only when its ResultCode is NoError; every other
        /// outcome ends in an APIException, so callers must catch it to see error codes.
        /// </summary>
        public async Task<ActivityResultV3> GetActivityAsync(ListRequest req)
        {
            Query q = new Query();

            // With a null request, no fields are added and only the values supplied by
            // AppendDefaultParameters can affect the format and compression choice.
            if (req != null)
            {
                // Each value goes through the base class's format helper before being stored under
                // its lowercase query key.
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

            // These defaults hold whenever the merged parameters have no usable "format" or
            // "compressed" entry.
            DataFormat dataFormat = DataFormat.Json;
            bool compressed = false;

            // Format and compression are read from the merged dictionary, so a default supplied
            // there applies even when the request set nothing.
            Dictionary<string, string> parameters = api.AppendDefaultParameters(q);
            string value;
            if (parameters.TryGetValue("format", out value))
            {
                // try to parse - if it fails, keep the default
                try
                {
                    // Parsing ignores case, so "BIN" and "bin" both select DataFormat.Bin; a value
                    // that names no member throws ArgumentException and leaves Json in place.
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), value, true);
                }
                catch (ArgumentException) { }
            }

            if (parameters.TryGetValue("compressed", out value))
            {
                bool compress;
                // Only values that bool.TryParse accepts, such as "true" or "False", change the
                // flag; "1" or "yes" leave it false.
                if (bool.TryParse(value, out compress))
                    compressed = compress;
            }

            var headers = new Dictionary<string, string>();

            headers.Add("Content-Type", DataFormatHelper.ConvertToContentType(dataFormat));
            headers.Add("Content-Encoding", compressed ? "gzip" : dataFormat == DataFormat.Bin ? "binary" : "UTF-8");
            string resp = string.Empty;

            // The text path runs only for a non-Bin format without compression; for example, Json
            // with compressed=true goes to the byte path below.
            if (dataFormat != DataFormat.Bin && !compressed)
            {
                // If we're requesting a serialized format, we can cast the error and throw it.
                try
                {
                    // call api      
                    resp = await api.GetAsync(@"AppLists/Unthank", q);
                    ActivityResultV3 errorResult = SerializationHelper.Deserialize<ActivityResultV3>(resp, dataFormat);
                    // The HTTP call itself succeeded here, so the thrown result carries
                    // WebExceptionStatus.Success and the server's own error code.
                    if (errorResult.ResultCode != EnumResultCode.NoError)
                    {
                        ActivityResultV3 actResult = SerializationHelper.Deserialize<ActivityResultV3>(resp, dataFormat);
                        throw new APIException<ActivityResultV3>(actResult, WebExceptionStatus.Success);
                    }
                    return errorResult;
                }
                catch (WebException wex)
                {
                    // Declared outside the try so that the fallback handler below can still attach
                    // whatever raw body was read.
                    string debug = null;
                    try
                    {
                        ActivityResultV3 errorResult = null;
                        if (wex.Response != null)
                        {
                            bool isCompressed = false;
                            // The error body is decompressed only when the response says gzip, and
                            // is then read as UTF-8 text.
                            if (wex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                isCompressed = true;
                            }
                            using (var stream = wex.Response.GetResponseStream())
                            using (Stream s = isCompressed ? new GZipStream(stream, CompressionMode.Decompress) : stream)
                            using (StreamReader sr = new StreamReader(s, Encoding.UTF8))
                            {
                                debug = sr.ReadToEnd();
                            }
                            errorResult = SerializationHelper.Deserialize<ActivityResultV3>(debug, dataFormat);
                            // When the body does not parse into a result, a 404 becomes ResultCode
                            // NA and any other status becomes Error with the raw body in
                            // DebugInfo.
                            if (errorResult == null)
                            {
                                var hwr = wex.Response as HttpWebResponse;
                                if (hwr != null && hwr.StatusCode == HttpStatusCode.NotFound)
                                {
                                    errorResult = new ActivityResultV3() { ResultCode = EnumResultCode.NA };
                                }
                                else
                                {
                                    errorResult = new ActivityResultV3() { ResultCode = EnumResultCode.Error, DebugInfo = debug };
                                }
                            }
                        }
                        else
                        {
                            // A WebException that has no response object is reported as NA rather
                            // than Error.
                            errorResult = new ActivityResultV3() { ResultCode = EnumResultCode.NA };
                        }

                        // The transport status from the WebException travels with the result, so
                        // callers can distinguish HTTP failures from result codes.
                        throw new APIException<ActivityResultV3>(errorResult, wex.Status);
                    }
                    catch (APIException)
                    {
                        // Rethrow if it's our own exception type.
                        throw;
                    }
                    catch (Exception)
                    {
                        // This case occurs if there is a JSON deserialize failure.
                        throw new APIException<ActivityResultV3>(new ActivityResultV3() { ResultCode = EnumResultCode.Error, DebugInfo = debug }, wex.Status);
                    }
                }
                catch (Exception)
                {
                    // This happens if the result was not successful or could not be read.
                    try
                    {
                        // This re-parses whatever text was received; if the failure happened
                        // before any reply arrived, resp is still string.Empty.
                        ActivityResultV3 actResult = SerializationHelper.Deserialize<ActivityResultV3>(resp, dataFormat);
                        throw new APIException<ActivityResultV3>(actResult, WebExceptionStatus.Success);
                    }
                    catch (APIException)
                    {
                        // Rethrow if it's our own exception type.
                        throw;
                    }
                    catch (Exception)
                    {
                        // If there is an issue deserializing an error code, we also throw an error stating that it was an issue with deserialization.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3() { ResultCode = EnumResultCode.Error, DebugInfo = resp }, WebExceptionStatus.Success);
                    }
                }
            }

            // Stays null if GetDataAsync fails before returning, which the last handler relies on.
            byte[] actData = null;
            // Otherwise we deserialize the raw payload.
            try
            {
                // call api      
                actData = await api.GetDataAsync(@"AppLists/Unthank", q);
                // The compressed flag is passed to the stream deserializer, so decompression
                // happens there and not through the text reader used above.
                var binaryResult = SerializationHelper.DeserializeStream<ActivityResultV3>(new MemoryStream(actData), dataFormat, compressed);
                if (binaryResult.ResultCode != EnumResultCode.NoError)
                    throw new APIException<ActivityResultV3>(binaryResult, WebExceptionStatus.Success);
                return binaryResult;
            }
            catch (WebException wex)
            {
                byte[] errorResult = null;
                try
                {
                    ActivityResultV3 errorBase = null;
                    if (wex.Response != null)
                    {
                        // On the byte path, the error body is read raw and parsed with the same
                        // format and compression as a success reply, with no separate gzip header
                        // check.
                        errorResult = StreamHelper.ReadToEnd(wex.Response.GetResponseStream(), false);
                        errorBase = SerializationHelper.DeserializeStream<ActivityResultV3>(new MemoryStream(errorResult), dataFormat, compressed);
                    }
                    // errorBase is null when the WebException carried no response, so the
                    // exception can hold a null result.
                    throw new APIException<ActivityResultV3>(errorBase, wex.Status);
                }
                catch (APIException)
                {
                    // Rethrow if it's our own exception type.
                    throw;
                }
                catch (Exception)
                {
                    // This case occurs if there is a JSON deserialize failure.
                    throw new APIException<ActivityResultV3>(new ActivityResultV3() { ResultCode = EnumResultCode.Error }, WebExceptionStatus.Success);
                }
            }
            catch (Exception)
            {
                // If actResult is null.
                try
                {
                    // If actData never got set, constructing a MemoryStream over null throws
                    // ArgumentNullException, which the handler below turns into a plain Error
                    // result.
                    ActivityResultV3 actResult = SerializationHelper.DeserializeStream<ActivityResultV3>(new MemoryStream(actData), dataFormat, compressed);
                    throw new APIException<ActivityResultV3>(actResult, WebExceptionStatus.Success);
                }
                catch (APIException)
                {
                    // Rethrow if it's our own exception type.
                    throw;
                }
                catch (Exception)
                {
                    // If there is an issue deserializing an error code, we also throw an error stating that it was an issue with deserialization.
                    throw new APIException<ActivityResultV3>(new ActivityResultV3() { ResultCode = EnumResultCode.Error }, WebExceptionStatus.Success);
                }
            }
        }

        /// <summary>
        /// Returns the changed-entity result for the list only when it reports NoError. Progress
        /// values and the chunk timeout are passed through unchanged to the post call. Unlike
        /// GetActivityAsync, its fallback handlers report WebExceptionStatus.UnknownError.
        /// </summary>
        public async Task<EntityChangedResultV3<AppListV3>>

            UploadAppListImageAsync(UploadListImageRequest req, int notifyAfterBytes, Action<long,long> notification, int chunkTimeout)
        {
            Query q = new Query();

            if (req != null)
            {
                // The image and its crop and size values travel as query values; this request has
                // no applistid key, and the entity GUID takes its place.
                q["entityguid"] = format(req.EntityGuid);
                q["clientappid"] = format(req.ClientAppId);
                q["clientplatform"] = format(req.ClientPlatform);
                q["filename"] = format(req.Filename);
                q["contenttype"] = format(req.ContentType);
                q["cropx"] = format(req.CropX);
                q["cropy"] = format(req.CropY);
                q["cropwidth"] = format(req.CropWidth);
                q["cropheight"] = format(req.CropHeight);
                q["width"] = format(req.Width);
                q["height"] = format(req.Height);
                // The image payload goes in the query under "data", because the request body sent
                // below is empty.
                q["data"] = format(req.Data);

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
            }

            // Format and compression are chosen exactly as in GetActivityAsync, from the merged
            // default parameters.
            DataFormat dataFormat = DataFormat.Json;
            bool compressed = false;

            Dictionary<string, string> parameters = api.AppendDefaultParameters(q);
            string value;
            if (parameters.TryGetValue("format", out value))
            {
                // try to parse - if it fails, keep the default
                try
                {
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), value, true);
                }
                catch (ArgumentException) { }
            }

            if (parameters.TryGetValue("compressed", out value))
            {
                bool compress;
                if (bool.TryParse(value, out compress))
                    compressed = compress;
            }

            var headers = new Dictionary<string, string>();

            // These headers are sent with the post; for example, Bin without compression yields
            // "binary", Json without compression yields "UTF-8", and any compressed format yields
            // "gzip".
            headers.Add("Content-Type", DataFormatHelper.ConvertToContentType(dataFormat));
            headers.Add("Content-Encoding", compressed ? "gzip" : dataFormat == DataFormat.Bin ? "binary" : "UTF-8");
            string resp = string.Empty;

            // The text path runs only for a non-Bin format without compression; every other
            // combination uses the byte path below.
            if (dataFormat != DataFormat.Bin && !compressed)
            {
                // If we're requesting a serialized format, we can cast the error and throw it.
                try
                {
                    // A fresh MemoryStream has no contents, so ToArray supplies a zero-length
                    // body.
                    MemoryStream ms = new MemoryStream();
                    // notifyAfterBytes, notification and chunkTimeout are forwarded as given, so
                    // their meaning is set by the post implementation.
                    resp = await api.PostAsync(@"AppLists/UploadAppListImage", q, headers, ms.ToArray(), notifyAfterBytes, notification, chunkTimeout);
                    EntityChangedResultV3<AppListV3>
                            ecData = SerializationHelper.Deserialize<EntityChangedResultV3<AppListV3>>(resp, dataFormat);

                    // As in GetActivityAsync, a parsed reply reporting a result code other than
                    // NoError is thrown rather than returned.
                    if (ecData != null && ecData.ResultCode != EnumResultCode.NoError)
                    {
                        throw new APIException<EntityChangedResultV3<AppListV3>>(ecData, WebExceptionStatus.Success);
                    }
                    // A reply that parses to null is returned as null rather than thrown, because
                    // the check above requires a non-null result.
                    return ecData;
                }
                catch (APIException)
                {
                    // Placed first so that the result-code exception thrown above reaches the
                    // caller unchanged instead of being rewrapped by the general handler.
                    throw;
                }
                catch (WebException wex)
                {
                    // Kept outside the try so the raw error text is readable after the using
                    // blocks close the response stream.
                    string debug = null;
                    try
                    {
                        EntityChangedResultV3<AppListV3>
                            ecData = null;
                        if (wex.Response != null)
                        {
                            bool isCompressed = false;
                            // The error body is decompressed only when the response says gzip, and
                            // is then read as UTF-8 text.
                            if (wex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                isCompressed = true;
                            }
                            using (var stream = wex.Response.GetResponseStream())
                            using (Stream s = isCompressed ? new GZipStream(stream, CompressionMode.Decompress) : stream)
                            using (StreamReader sr = new StreamReader(s, Encoding.UTF8))
                            {
                                debug = sr.ReadToEnd();
                            }

                            // Unlike GetActivityAsync, a 404 gets no special NA result; a body
                            // that parses to null is thrown as a null result.
                            ecData = SerializationHelper.Deserialize<EntityChangedResultV3<AppListV3>>(debug, dataFormat);
                        }
                        // The WebException's own status is attached, while a parse failure in the
                        // handler below gets an Error result with no DebugInfo.
                        throw new APIException<EntityChangedResultV3<AppListV3>>(ecData, wex.Status);
                    }
                    catch (APIException)
                    {
                        // Rethrow if it's our own exception type.
                        throw;
                    }
                    catch (Exception)
                    {
                        // This case occurs if there is a JSON deserialize failure.
                        throw new APIException<EntityChangedResultV3<AppListV3>>(new EntityChangedResultV3<AppListV3>() { ResultCode = EnumResultCode.Error }, wex.Status);
                    }
                }
                catch (Exception)
                {
                    // This happens if ecData is null.
                    try
                    {
                        // On this path even a successfully parsed reply is thrown, and it carries
                        // UnknownError instead of Success.
                        var ecData = SerializationHelper.Deserialize<EntityChangedResultV3<AppListV3>>(resp, dataFormat);
                        throw new APIException<EntityChangedResultV3<AppListV3>>(ecData, WebExceptionStatus.UnknownError);
                    }
                    catch (APIException)
                    {
                        // Rethrow if it's our own exception type.
                        throw;
                    }
                    catch (Exception)
                    {
                        // If there is an issue deserializing an error code, we also throw an error stating that it was an issue with deserialization.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3() { ResultCode = EnumResultCode.Error, DebugInfo = resp }, WebExceptionStatus.UnknownError);
                    }
                }
            }

            // Remains null if PostDataAsync fails before returning, which decides what the last
            // handler can parse.
            byte[] ecDataBytes = null;
            // Otherwise we deserialize the raw payload.
            try
            {
                // call api      
                MemoryStream ms = new MemoryStream();
                // The same empty body and progress arguments are sent, but the reply comes back as
                // raw bytes.
                ecDataBytes = await  api.PostDataAsync(@"AppLists/UploadAppListImage", q, headers, ms.ToArray(), notifyAfterBytes, notification, chunkTimeout);
                var binaryResult = SerializationHelper.DeserializeStream<EntityChangedResultV3<AppListV3>>(new MemoryStream(ecDataBytes), dataFormat, compressed);
                // A null result from the stream deserializer raises NullReferenceException here,
                // which falls through to the general handler below.
                if (binaryResult.ResultCode != EnumResultCode.NoError)
                    throw new APIException<EntityChangedResultV3<AppListV3>>(binaryResult, WebExceptionStatus.Success);
                return binaryResult;
            }
            catch (APIException)
            {
                // Lets the result-code exception above reach the caller without being rewrapped.
                throw;
            }
            catch (WebException wex)
            {
                byte[] errorResult = null;
                try
                {
                    EntityChangedResultV3<AppListV3> ecData = null;
                    if (wex.Response != null)
                    {
                        // The error body is read raw and parsed with the chosen format and
                        // compression, with no gzip header check.
                        errorResult = StreamHelper.ReadToEnd(wex.Response.GetResponseStream(), false);
                        ecData = SerializationHelper.DeserializeStream<EntityChangedResultV3<AppListV3>>(new MemoryStream(errorResult), dataFormat, compressed);
                    }
                    // ecData is null when the WebException carried no response; a parse failure
                    // instead produces an Error result with UnknownError status.
                    throw new APIException<EntityChangedResultV3<AppListV3>>(ecData, wex.Status);
                }
                catch (APIException)
                {
                    // Rethrow if it's our own exception type.
                    throw;
                }
                catch (Exception)
                {
                    // This case occurs if there is a JSON deserialize failure.
                    throw new APIException<EntityChangedResultV3<AppListV3>>(new EntityChangedResultV3<AppListV3>() { ResultCode = EnumResultCode.Error }, WebExceptionStatus.UnknownError);
                }
            }
            catch (Exception)
            {
                // If ecData is null.
                try
                {
                    // If ecDataBytes is still null, MemoryStream throws ArgumentNullException and
                    // the handler below reports a plain Error result with UnknownError status.
                    EntityChangedResultV3<AppListV3>
                        ecData = SerializationHelper.DeserializeStream<EntityChangedResultV3<AppListV3>>(new MemoryStream(ecDataBytes), dataFormat, compressed);
                    throw new APIException<EntityChangedResultV3<AppListV3>>(ecData, WebExceptionStatus.UnknownError);
                }
                catch (APIException)
                {
                    // Rethrow if it's our own exception type.
                    throw;
                }
                catch (Exception)
                {
                    // If there is an issue deserializing an error code, we also throw an error stating that it was an issue with deserialization.
                    throw new APIException<EntityChangedResultV3<AppListV3>>(new EntityChangedResultV3<AppListV3>() { ResultCode = EnumResultCode.Error }, WebExceptionStatus.UnknownError);
                }
            }
        }
    }
}
