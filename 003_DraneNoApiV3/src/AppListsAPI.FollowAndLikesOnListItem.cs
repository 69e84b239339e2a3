/*
 * Sends two list calls to the server, Follow and GetLikesOnListItem. Each copies the request
 * fields into a Query, reads the format and compression choice from the parameters
 * api.AppendDefaultParameters returns, and then takes one of two paths. When the format is Binary
 * or compression is on, the reply is fetched as bytes with api.GetDataAsync and parsed with
 * DeserializeStream; otherwise it is fetched as text with api.GetAsync and parsed with
 * Deserialize. A result is returned only when its ResultCode is Success, and failures inside the
 * send-and-parse blocks end as a thrown APIException carrying a result object and a
 * WebExceptionStatus. GetLikesOnListItem also reports its URL, headers and results to the partial
 * OnRequest and OnResponse hooks, which Follow never calls.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Raldavan.Common.REST;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.REST;
using System.IO;
using System.Text;
using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
using DataFormatHelper = DraneNo.WindowsPhone8.Model.REST.DataFormatHelper;

namespace DraneNo.ApiV3
{
    public partial class AppListsAPI : DraneNoAPIV3Base
    {
        /// <summary>
        /// Takes a list of AppListIds on the request object and will return ActivityResult
        /// Post:
        /// Returns ActivityResult indicating success or failure of the follow list's following.
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public async Task<ActivityResultV3> Follow(MultiListRequest req)
        {
            // q holds the parameters actually sent to AppLists/Follow; the dictionary returned by
            // AppendDefaultParameters below is only read to choose format and compression.
            var q = new Query();
            if (req.AppListIds != null)
            {
                // Ids are sent as indexed keys, so two ids give applistids[0] and applistids[1],
                // each value passed through format; an empty list adds no key.
                for (int i = 0; i < req.AppListIds.Count; i++)
                {
                    q[string.Format("applistids[{0}]", i)] = format(req.AppListIds[i]);
                }
            }
            if (req != null)
            {
                // The common client fields are copied under fixed lowercase keys;
                // GetLikesOnListItem sends the same set.
                q["debug"] = format(req.Debug);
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

            // Get the DataFormat
            DataFormat dataFormat = DataFormat.Xml;
            // Xml and uncompressed are the defaults kept when the parameters give no usable value.
            bool Compressed = false;

            // Format and compression are looked up in the dictionary AppendDefaultParameters
            // returns rather than in q, while the request below is still sent with q.
            var _q = api.AppendDefaultParameters(q);
            string hold;
            if (_q.TryGetValue("format", out hold))
            {
                try
                {
                    // Parsing ignores case, so "binary" or "BINARY" selects DataFormat.Binary; a
                    // name that is not a DataFormat member throws ArgumentException and Xml stays.
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), hold, true);
                }
                catch (ArgumentException)
                {
                    // unknown format, leave default
                }
            }

            if (_q.TryGetValue("compressed", out hold))
            {
                bool _hold;
                // Only text that bool.TryParse accepts, such as "true" or "False", changes the
                // flag; "1" or "yes" leaves it false.
                if (bool.TryParse(hold, out _hold))
                    Compressed = _hold;
            }

            // Content-Encoding is gzip when compressed, binary for uncompressed Binary, and UTF-8
            // otherwise; for example Binary with compressed=true gives gzip.
            var headers = new Dictionary<string, string>();
            headers.Add("Content-Type", DataFormatHelper.ConvertToContentType(dataFormat));
            headers.Add("Content-Encoding", Compressed ? "gzip" : (dataFormat == DataFormat.Binary ? "binary" : "UTF-8"));

            // Check if we are dealing with a binary response
            string responseContent = string.Empty;
            // Binary or compressed replies take this byte path, which returns or throws on every
            // branch, so the text path below only runs for uncompressed non-binary formats.
            if (dataFormat == DataFormat.Binary || Compressed)
            {
                byte[] responseBytes = null;
                try
                {

                    // The raw bytes are kept in responseBytes so the catch blocks can try to parse
                    // them again.
                    responseBytes = await api.GetDataAsync("AppLists/Follow", q);

                    // The Compressed flag is passed on so the stream is decompressed before it is
                    // parsed in dataFormat.
                    var binaryResult = SerializationHelper.DeserializeStream<ActivityResultV3>(new MemoryStream(responseBytes), dataFormat, Compressed);
                    if (binaryResult.ResultCode != EnumResultCode.Success)
                        throw new APIException<ActivityResultV3>(binaryResult, WebExceptionStatus.Success);
                    return binaryResult;

                }
                catch (WebException weex)// Covers the www issue where GetResponseStream is not supported
                {
                    try
                    {
                        ActivityResultV3 response = null;
                        // With no response there is nothing to parse, and the exception carries a
                        // null result together with the web status.
                        if (weex.Response != null)
                        {
                            // The error body is read in full as bytes and parsed with the same
                            // format and compression as a normal reply.
                            responseBytes = Raldavan.Common.StreamHelper.ReadToEnd(weex.Response.GetResponseStream(), false);
                            response = SerializationHelper.DeserializeStream<ActivityResultV3>(new MemoryStream(responseBytes), dataFormat, Compressed);
                        }

                        // The typed exception thrown here must escape unchanged. The catch
                        // (APIException) just below rethrows it so the general catch does not
                        // replace it with a plain UnknownError.
                        throw new APIException<ActivityResultV3>(response, weex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // Any failure while reading or parsing the error body becomes
                        // UnknownError, reported with status Success rather than the web status.
                        throw new APIException<ActivityResultV3>(new ActivityResultV3() { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
                    }
                }
                catch (Exception)
                {
                    // Other exceptions land here and the saved bytes are parsed once more; if
                    // GetDataAsync failed before returning, responseBytes is still null, the
                    // MemoryStream constructor throws, and the result is UnknownError.
                    try
                    {
                        ActivityResultV3 result = SerializationHelper.DeserializeStream<ActivityResultV3>(new MemoryStream(responseBytes), dataFormat, Compressed);
                        throw new APIException<ActivityResultV3>(result, WebExceptionStatus.Success);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<ActivityResultV3>(new ActivityResultV3() { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
                    }
                }
            }

            // Text path: the reply is read as a string and parsed in dataFormat.
            try
            {
                // Send request
                responseContent = await api.GetAsync("AppLists/Follow", q);

                // Intercept errors with error type containers
                ActivityResultV3 result = result = SerializationHelper.Deserialize<ActivityResultV3>(responseContent, dataFormat);
                // A reply that parses but carries any code other than Success becomes an
                // APIException. A caller therefore only receives a returned result on success.
                if (result.ResultCode != EnumResultCode.Success)
                {
                    // The thrown container is parsed again from the same text, so it is a separate
                    // object from result.
                    var errorResult = SerializationHelper.Deserialize<ActivityResultV3>(responseContent, dataFormat);

                    throw new APIException<ActivityResultV3>(errorResult, WebExceptionStatus.Success);
                }

                return result;
            }
            catch (WebException wex) // Read the response to get error
            {
                // whatHappened is declared outside the try so the general catch can still attach
                // whatever body text was read.
                string whatHappened = null;
                try
                {
                    ActivityResultV3 response = null;

                    if (wex.Response != null)
                    {
                        bool gzip = false;
                        // The comparison is exact, so only a Content-Encoding of lowercase gzip
                        // turns on decompression; "GZIP" would be read as plain text.
                        if (wex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                            gzip = true;

                        // The streams are nested so the body is optionally decompressed and then
                        // decoded as UTF-8 text before parsing.
                        using (var stream = wex.Response.GetResponseStream())
                        using (var backing = gzip ? new Raldavan.Common.Serialization.GZipStream(stream, Raldavan.Common.Serialization.CompressionMode.Decompress) : stream)
                        using (var streamReader = new StreamReader(backing, Encoding.UTF8))
                            whatHappened = streamReader.ReadToEnd();

                        response = SerializationHelper.Deserialize<ActivityResultV3>(whatHappened, dataFormat);
                        // A body that deserializes to nothing is mapped by HTTP status. A 404
                        // gives NetworkError. Anything else gives UnknownError with the raw text in DebugInfo.
                        if (response == null)
                        {
                            // The as cast yields null for a response that is not an
                            // HttpWebResponse, which then takes the UnknownError branch.
                            var res = wex.Response as HttpWebResponse;
                            if (res != null && res.StatusCode == HttpStatusCode.NotFound)
                                response = new ActivityResultV3() { ResultCode = EnumResultCode.NetworkError };
                            else
                                response = new ActivityResultV3() { ResultCode = EnumResultCode.UnknownError, DebugInfo = whatHappened };
                        }
                    }
                    else
                        response = new ActivityResultV3() { ResultCode = EnumResultCode.NetworkError };

                    // The web status from the exception is kept, unlike the parse-failure branches
                    // that report Success.
                    throw new APIException<ActivityResultV3>(response, wex.Status);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (Exception)
                {
                    // whatHappened is null here if reading the body failed, or holds the raw text
                    // if only parsing failed.
                    throw new APIException<ActivityResultV3>(new ActivityResultV3() { ResultCode = EnumResultCode.UnknownError, DebugInfo = whatHappened }, wex.Status);
                }
            }
            catch (Exception)
            {
                // responseContent is still empty when GetAsync itself threw something other than a
                // WebException, so the parse then works on empty text.
                try
                {
                    // Maybe it isn't xml? Try whatever format the request was to parse the error
                    ActivityResultV3 result = SerializationHelper.Deserialize<ActivityResultV3>(responseContent, dataFormat);
                    throw new APIException<ActivityResultV3>(result, WebExceptionStatus.Success);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (Exception)
                {
                    // This last resort throws APIException<ErrorResultV3> rather than the
                    // ActivityResultV3 form, so a handler that catches only the ActivityResultV3
                    // variant does not see it; DebugInfo carries the raw reply text.
                    throw new APIException<ErrorResultV3>(new ErrorResultV3() { ResultCode = EnumResultCode.UnknownError, DebugInfo = responseContent }, WebExceptionStatus.Success);
                }
            }
        }

        #region GetLikesOnListItem

        /// <summary>
        /// Observers of the request and the response of GetLikesOnListItem; none is attached here.
        /// </summary>
        partial void OnRequest(string url, Dictionary<string, string> headers);
        /// <summary>
        /// Receives the raw byte array on the byte path and deserialized result objects on the text
        /// path, so an implementation has to handle both kinds.
        /// </summary>
        partial void OnResponse(object response);

        /// <summary>
        /// Builds the full URL through api.GetUrl only for OnRequest; the send calls take the
        /// relative path and q directly.
        /// </summary>
        private string BuildRequestUrl(string relativePath, Dictionary<string, string> parameters)
        {
            return api.GetUrl(relativePath, parameters);
        }

        /// <summary>
        /// Get the list of Users who liked the list item.
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        public async Task<ListResultV3<UserV3>> GetLikesOnListItem(GetLikesForAppListItemRequest req)
        {
            // Same query layout as Follow, with a single applistid key in place of the indexed
            // list.
            var q = new Query();
            // An empty id is left out of the query entirely rather than sent as a value.
            if (!string.IsNullOrEmpty(req.AppListId))
                q["applistid"] = format(req.AppListId);

            if (req != null)
            {
                q["debug"] = format(req.Debug);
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

            // Get the DataFormat
            DataFormat dataFormat = DataFormat.Xml;
            bool Compressed = false;

            var _q = api.AppendDefaultParameters(q);
            string hold;
            if (_q.TryGetValue("format", out hold))
            {
                try
                {
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), hold, true);
                }
                catch (ArgumentException)
                {
                    // unknown format, leave default
                }
            }

            if (_q.TryGetValue("compressed", out hold))
            {
                bool _hold;
                if (bool.TryParse(hold, out _hold))
                    Compressed = _hold;
            }

            var headers = new Dictionary<string, string>();
            headers.Add("Content-Type", DataFormatHelper.ConvertToContentType(dataFormat));
            headers.Add("Content-Encoding", Compressed ? "gzip" : (dataFormat == DataFormat.Binary ? "binary" : "UTF-8"));

            // When no part of the class implements OnRequest, the call and its arguments are not
            // evaluated, so BuildRequestUrl then does not run.
            OnRequest(BuildRequestUrl("AppLists/GetLikesOnListItem", q), headers);

            // Check if we are dealing with a binary response
            string responseContent = string.Empty;
            if (dataFormat == DataFormat.Binary || Compressed)
            {
                byte[] responseBytes = null;
                try
                {

                    responseBytes = await api.GetDataAsync("AppLists/GetLikesOnListItem", q);
                    // OnResponse sees the bytes before parsing, so it also runs for replies that
                    // later fail to parse or carry an error code.
                    OnResponse(responseBytes);

                    var binaryResult = SerializationHelper.DeserializeStream<ListResultV3<UserV3>>(new MemoryStream(responseBytes), dataFormat, Compressed);
                    if (binaryResult.ResultCode != EnumResultCode.Success)
                        throw new APIException<ListResultV3<UserV3>>(binaryResult, WebExceptionStatus.Success);
                    return binaryResult;

                }
                catch (APIException)
                {
                    throw;
                }
                catch (WebException weex)// Covers the www issue where GetResponseStream is not supported
                {
                    try
                    {
                        ListResultV3<UserV3> response = null;
                        if (weex.Response != null)
                        {
                            responseBytes = Raldavan.Common.StreamHelper.ReadToEnd(weex.Response.GetResponseStream(), false);
                            response = SerializationHelper.DeserializeStream<ListResultV3<UserV3>>(new MemoryStream(responseBytes), dataFormat, Compressed);
                        }

                        throw new APIException<ListResultV3<UserV3>>(response, weex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // A read or parse failure of the error body is reported as UnknownError
                        // with ConnectFailure.
                        throw new APIException<ListResultV3<UserV3>>(new ListResultV3<UserV3>() { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.ConnectFailure);
                    }
                }
                catch (Exception)
                {
                    // Any other failure parses the saved bytes again and reports RequestCanceled;
                    // with responseBytes still null the MemoryStream constructor throws and
                    // UnknownError is thrown instead.
                    try
                    {
                        ListResultV3<UserV3> result = SerializationHelper.DeserializeStream<ListResultV3<UserV3>>(new MemoryStream(responseBytes), dataFormat, Compressed);
                        throw new APIException<ListResultV3<UserV3>>(result, WebExceptionStatus.RequestCanceled);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<ListResultV3<UserV3>>(new ListResultV3<UserV3>() { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.RequestCanceled);
                    }
                }
            }

            try
            {
                // Send request
                responseContent = await api.GetAsync("AppLists/GetLikesOnListItem", q);

                // Intercept errors with error type containers
                ListResultV3<UserV3> result = result = SerializationHelper.Deserialize<ListResultV3<UserV3>>(responseContent, dataFormat);
                // Any code other than Success is raised as an APIException. OnResponse still sees
                // the error result first.
                if (result.ResultCode != EnumResultCode.Success)
                {
                    // OnResponse receives this separately parsed error object before it is thrown.
                    var errorResult = SerializationHelper.Deserialize<ListResultV3<UserV3>>(responseContent, dataFormat);

                    OnResponse(errorResult);

                    throw new APIException<ListResultV3<UserV3>>(errorResult, WebExceptionStatus.Success);
                }

                OnResponse(result);

                return result;
            }
            catch (APIException)
            {
                throw;
            }
            catch (WebException wex) // Read the response to get error
            {
                string whatHappened = null;
                try
                {
                    ListResultV3<UserV3> response = null;

                    if (wex.Response != null)
                    {
                        bool gzip = false;
                        // Exact match on lowercase gzip, as in Follow.
                        if (wex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                            gzip = true;

                        using (var stream = wex.Response.GetResponseStream())
                        using (var backing = gzip ? new Raldavan.Common.Serialization.GZipStream(stream, Raldavan.Common.Serialization.CompressionMode.Decompress) : stream)
                        using (var streamReader = new StreamReader(backing, Encoding.UTF8))
                            whatHappened = streamReader.ReadToEnd();

                        response = SerializationHelper.Deserialize<ListResultV3<UserV3>>(whatHappened, dataFormat);
                        // A 404 with no parsable body maps to NetworkError. Other statuses map to UnknownError
                        // with the raw text kept in DebugInfo.
                        if (response == null)
                        {
                            // A non-HTTP response makes res null and gives UnknownError with the
                            // raw text.
                            var res = wex.Response as HttpWebResponse;
                            if (res != null && res.StatusCode == HttpStatusCode.NotFound)
                                response = new ListResultV3<UserV3>() { ResultCode = EnumResultCode.NetworkError };
                            else
                                response = new ListResultV3<UserV3>() { ResultCode = EnumResultCode.UnknownError, DebugInfo = whatHappened };
                        }
                    }
                    else
                        response = new ListResultV3<UserV3>() { ResultCode = EnumResultCode.NetworkError };

                    // Observers see the error result, whether parsed from the body or built from
                    // the status, before it is thrown.
                    OnResponse(response);

                    throw new APIException<ListResultV3<UserV3>>(response, wex.Status);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (Exception)
                {
                    // whatHappened is null if reading the body failed, or the raw text if only
                    // parsing failed.
                    throw new APIException<ListResultV3<UserV3>>(new ListResultV3<UserV3>() { ResultCode = EnumResultCode.UnknownError, DebugInfo = whatHappened }, wex.Status);
                }
            }
            catch (Exception)
            {
                // Non-web failures land here; responseContent is empty if GetAsync threw, and a
                // parse that succeeds is still thrown, with status RequestCanceled.
                try
                {
                    // Maybe it isn't xml? Try whatever format the request was to parse the error
                    ListResultV3<UserV3> result = SerializationHelper.Deserialize<ListResultV3<UserV3>>(responseContent, dataFormat);
                    OnResponse(result);
                    throw new APIException<ListResultV3<UserV3>>(result, WebExceptionStatus.RequestCanceled);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (Exception)
                {
                    // Falls back to APIException<ErrorResultV3> with the raw text in DebugInfo, a
                    // different generic type from the ListResultV3<UserV3> form thrown elsewhere.
                    throw new APIException<ErrorResultV3>(new ErrorResultV3() { ResultCode = EnumResultCode.UnknownError, DebugInfo = responseContent }, WebExceptionStatus.RequestCanceled);
                }
            }
        }
        #endregion
    }
}
