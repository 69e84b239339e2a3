/*
 * Fetches two home-screen feeds from a REST service and turns any failure into an APIException
 * that carries a typed result. Both methods take the same path: copy the request fields into a
 * Query, let the api object append its default parameters, read the wire format and compression
 * flag from that merged set, then either download text and deserialize it from a string or
 * download raw bytes and deserialize them from a stream. Web errors are handled by parsing the
 * server's error body when one exists; other errors are handled by parsing the already received
 * body once more. The two methods differ mainly in the result codes they assign when an error body
 * cannot be parsed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.REST;
using Raldavan.Common;
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;
using System.Net;
using SerializationHelper = DraneNo.WindowsPhone8.Model.REST.SerializationHelper;

namespace DraneNo.ApiV3
{
    /// <summary>
    /// Holds no fields of its own; each call builds its own query and relies only on the api client
    /// and format helper reached through DraneNoAPIV3Base, so calls do not depend on each other.
    /// </summary>
    public class HomeAPI : DraneNoAPIV3Base
    {
        #region MyFeed

        /// <summary>
        /// On the text path this returns only a result whose ResultCode is Success and throws for
        /// anything else. On the byte path it returns whatever deserializes, whatever its
        /// ResultCode. A null req leaves the query empty, so only the defaults appended by the api
        /// object decide the format and compression.
        /// </summary>
        public async Task<DraneNo.WindowsPhone8.Model.Models.MyFeedResult> GetMyFeed(UserFeedRequestV3 req)
        {
            // Form query
            Query q = new Query();
            // None of these keys is "compressed", so the compression flag read below can only come
            // from the defaults appended next.
            if (req != null)
                // Form query
                q = new Query
                {
                    { "pageindex", format(req.PageIndex) },
                    { "pagesize", format(req.PageSize) },
                    { "userid", format(req.UserId) },
                    { "querytoken", format(req.QueryToken) },
                    { "continuationtoken", format(req.ContinuationToken) },
                    { "pregenerated", format(req.Pregenerated) },
                    { "token", format(req.Token) },
                    { "uniqueid", format(req.UniqueId) },
                    { "countrycode", format(req.CountryCode) },
                    { "osversion", format(req.OsVersion) },
                    { "clientversion", format(req.ClientVersion) },
                    { "currentuiculture", format(req.CurrentUICulture) },
                    { "currentculture", format(req.CurrentCulture) },
                    { "schemaversion", format(req.SchemaVersion) },
                    { "format", format(req.Format) },
                    { "networkinterfacetype", format(req.NetworkInterfaceType) },
                    { "screenpixelheight", format(req.ScreenPixelHeight) },
                    { "screenpixelwidth", format(req.ScreenPixelWidth) },
                    { "statistics", format(req.Statistics) },
                    { "nocache", format(req.NoCache) },
                    { "companionapp", format(req.CompanionApp) },
                    { "previewmode", format(req.PreviewMode) },
                    { "deviceid", format(req.DeviceId) },
                    { "region", format(req.Region) },
                    { "devicetype", format(req.DeviceType) },
                    { "platformfilter", format(req.PlatformFilter) },
                    { "clientplatform", format(req.ClientPlatform) },
                    { "clientappid", format(req.ClientAppId) }
                };
            // Get default parameters
            Dictionary<string, string> parameters = api.AppendDefaultParameters(q);

            // Enum.Parse ignores case, so "binary" or "BINARY" both give DataFormat.Binary. An
            // unknown name, or a null value (ArgumentNullException derives from
            // ArgumentException), is swallowed and leaves the default member.
            DataFormat dataFormat = default(DataFormat);
            if (parameters.ContainsKey("format"))
            {
                try
                {
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), parameters["format"], true);
                }
                catch (ArgumentException) { }
            }

            bool isCompressed = false;
            // bool.TryParse accepts only "true" or "false" in any case. A value such as "1" fails
            // to parse and leaves isCompressed false.
            if (parameters.ContainsKey("compressed"))
            {
                bool is_compressed;
                if (bool.TryParse(parameters["compressed"], out is_compressed))
                    isCompressed = is_compressed;
            }

            var requestheaders = new Dictionary<string, string>();

            requestheaders.Add("Content-Type", DataFormatHelper.ConvertToContentType(dataFormat));

            requestheaders.Add("Content-Encoding",
                isCompressed ? "gzip" :
                dataFormat == DataFormat.Binary ? "binary" :
                "UTF-8");

            MyFeedResult _result;
            byte[] data = null;

            // Only uncompressed, non-binary responses are read as text. Every other combination
            // falls through to the byte download further down.
            if (dataFormat != DataFormat.Binary && !isCompressed)
            {
                string body = string.Empty;
                try
                {
                    // Only q is sent; the merged parameters are used here just to pick the
                    // deserializer format.
                    body = await api.GetAsync("Home/MyFeedGrouped", q, null, null);
                    _result = SerializationHelper.Deserialize<MyFeedResult>(body, dataFormat);
                    // If Deserialize yields null, reading ResultCode throws, and the general
                    // handler below turns that into an APIException as well. A non-Success result
                    // thrown here is also caught by that general handler, which parses body again
                    // and throws a new APIException with the same content.
                    if (_result.ResultCode != EnumResultCode.Success)
                    {
                        MyFeedResult result = SerializationHelper.Deserialize<MyFeedResult>(body, dataFormat);

                        throw new APIException<MyFeedResult>(result);
                    }
                }
                catch (WebException wex)
                {
                    // Declared outside the inner try so the fallback handler can still attach
                    // whatever text was read before a failure.
                    string errorText = null;
                    try
                    {
                        MyFeedResult errorResult = null;

                        if (wex.Response != null)
                        {
                            // The error body is unzipped only when the response declares gzip
                            // encoding; otherwise the raw stream is read as UTF-8.
                            bool gzip = wex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip";
                            
                            using (
                                Stream responseStream = wex.Response.GetResponseStream(),
                                    stream = gzip ? new GZipStream(responseStream, CompressionMode.Decompress) : responseStream)
                            using (var r = new StreamReader(stream, Encoding.UTF8))
                            {
                                errorText = r.ReadToEnd();
                            }
                            // An error body that does not parse into a MyFeedResult yields null
                            // here, and the status code then chooses a synthetic result.
                            errorResult = SerializationHelper.Deserialize<MyFeedResult>(errorText, dataFormat);

                            if (errorResult == null)
                            {
                                var response = wex.Response as HttpWebResponse;
                                // A 404 is reported as Nothing, meaning "no feed" rather than a
                                // failure. Any other status, or a non-HTTP response, becomes
                                // Failure with the raw error text as DebugInfo.
                                if (response != null && response.StatusCode == HttpStatusCode.NotFound)
                                {
                                    errorResult = new MyFeedResult { ResultCode = EnumResultCode.Nothing };
                                }
                                else
                                {
                                    errorResult = new MyFeedResult
                                    {
                                        ResultCode = EnumResultCode.Failure,
                                        DebugInfo = errorText
                                    };
                                }
                            }
                        }
                        else
                        {
                            // With no response at all (for example a timeout or DNS failure), the
                            // result is Nothing, and the caller can tell the cause only from
                            // wex.Status.
                            errorResult = new MyFeedResult { ResultCode = EnumResultCode.Nothing };
                        }
                        throw new APIException<MyFeedResult>(errorResult, wex.Status);
                    }
                    catch (APIException)
                    {
                        // APIException instances raised just above pass through unchanged, so only
                        // unexpected failures while reading or parsing reach the next handler.
                        throw;
                    }
                    catch (Exception)
                    {
                        // Reading or parsing the error body failed; the partial text, if any, is
                        // kept for diagnosis along with the web status.
                        throw new APIException<MyFeedResult>(new MyFeedResult { ResultCode = EnumResultCode.Failure, DebugInfo = errorText }, wex.Status);
                    }
                }
                catch (Exception)
                {
                    // Covers deserialization failures and the non-Success case above by parsing
                    // the received body once more. If that also fails, a generic error result is
                    // thrown.
                    try
                    {
                        MyFeedResult result = SerializationHelper.Deserialize<MyFeedResult>(body, dataFormat);
                        throw new APIException<MyFeedResult>(result);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // This throws APIException<ErrorResultV3>, a different generic type, so a
                        // handler written only for APIException<MyFeedResult> will not catch it.
                        // DebugInfo holds the raw body, which is empty if the download itself
                        // failed.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3 { ResultCode = EnumResultCode.Failure, DebugInfo = body });
                    }
                }
                // Reached only when no exception escaped the try, which is why _result is
                // definitely assigned here.
                return _result;
            }

            try
            {
                // Binary or compressed payloads are fetched as bytes, and DeserializeStream is
                // told whether to decompress.
                data = await api.GetDataAsync("Home/MyFeedGrouped", q);
                return SerializationHelper.DeserializeStream<MyFeedResult>(new MemoryStream(data), dataFormat, isCompressed);
            }
            catch (WebException wex)
            {
                try
                {
                    MyFeedResult errorResult = null;

                    if (wex.Response != null)
                    {
                        // Attempt to deserialize single result
                        byte[] errorData = StreamHelper.ReadToEnd(wex.Response.GetResponseStream());
                        // The error body is assumed to use the same format and compression as a
                        // normal response; if parsing throws, the handler below reports a plain
                        // Failure.
                        errorResult = SerializationHelper.DeserializeStream<MyFeedResult>(new MemoryStream(errorData), dataFormat, isCompressed);
                    }
                    throw new APIException<MyFeedResult>(errorResult, wex.Status);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (Exception)
                {
                    // Unlike the web-error case above, this result carries no web status.
                    throw new APIException<MyFeedResult>(new MyFeedResult { ResultCode = EnumResultCode.Failure });
                }
            }
            catch (Exception)
            {
                try
                {
                    // If the download itself failed, data is still null, so new MemoryStream(null)
                    // throws and the inner handler produces a plain Failure result. Otherwise the
                    // bytes are parsed once more to surface the server's own result.
                    var result = SerializationHelper.DeserializeStream<MyFeedResult>(new MemoryStream(data), dataFormat, isCompressed);
                    throw new APIException<MyFeedResult>(result);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (Exception)
                {
                    throw new APIException<MyFeedResult>(new MyFeedResult { ResultCode = EnumResultCode.Failure });
                }
            }
        }

        #endregion

        #region NewApps

        /// <summary>
        /// Follows the same path as GetMyFeed against the Home/NewAppsFeed endpoint, but maps
        /// unparseable web errors to more specific result codes and does not unzip error bodies.
        /// </summary>
        public async Task<NewAppsFeedV3> GetNewAppsFeed(UserFeedRequestV3 req)
        {
            // Form query
            Query q = new Query();
            // The same field-to-key mapping as GetMyFeed; any change to one list would need to be
            // made in the other to keep both requests alike.
            if (req != null)
                // Form query
                q = new Query
                {
                    { "pageindex", format(req.PageIndex) },
                    { "pagesize", format(req.PageSize) },
                    { "userid", format(req.UserId) },
                    { "querytoken", format(req.QueryToken) },
                    { "continuationtoken", format(req.ContinuationToken) },
                    { "pregenerated", format(req.Pregenerated) },
                    { "token", format(req.Token) },
                    { "uniqueid", format(req.UniqueId) },
                    { "countrycode", format(req.CountryCode) },
                    { "osversion", format(req.OsVersion) },
                    { "clientversion", format(req.ClientVersion) },
                    { "currentuiculture", format(req.CurrentUICulture) },
                    { "currentculture", format(req.CurrentCulture) },
                    { "schemaversion", format(req.SchemaVersion) },
                    { "format", format(req.Format) },
                    { "networkinterfacetype", format(req.NetworkInterfaceType) },
                    { "screenpixelheight", format(req.ScreenPixelHeight) },
                    { "screenpixelwidth", format(req.ScreenPixelWidth) },
                    { "statistics", format(req.Statistics) },
                    { "nocache", format(req.NoCache) },
                    { "companionapp", format(req.CompanionApp) },
                    { "previewmode", format(req.PreviewMode) },
                    { "deviceid", format(req.DeviceId) },
                    { "region", format(req.Region) },
                    { "devicetype", format(req.DeviceType) },
                    { "platformfilter", format(req.PlatformFilter) },
                    { "clientplatform", format(req.ClientPlatform) },
                    { "clientappid", format(req.ClientAppId) }
                };
            // Get default parameters
            Dictionary<string, string> parameters = api.AppendDefaultParameters(q);

            DataFormat dataFormat = default(DataFormat);
            if (parameters.ContainsKey("format"))
            {
                try
                {
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), parameters["format"], true);
                }
                catch (ArgumentException) {}
            }

            bool isCompressed = false;
            if (parameters.ContainsKey("compressed"))
            {
                bool is_compressed;
                if (bool.TryParse(parameters["compressed"], out is_compressed))
                    isCompressed = is_compressed;
            }
            
            NewAppsFeedV3 _result;

            // As in GetMyFeed, only uncompressed, non-binary responses take the text path.
            if (dataFormat != DataFormat.Binary && !isCompressed)
            {
                string body = string.Empty;
                try
                {
                    body = await api.GetAsync("Home/NewAppsFeed", q);
                    _result = DraneNo.WindowsPhone8.Model.REST.SerializationHelper.Deserialize<NewAppsFeedV3>(body, dataFormat);
                    // A null or non-Success result ends up in the general handler below, which
                    // parses body again before throwing.
                    if (_result.ResultCode != EnumResultCode.Success)
                    {
                        NewAppsFeedV3 result = DraneNo.WindowsPhone8.Model.REST.SerializationHelper.Deserialize<NewAppsFeedV3>(body, dataFormat);

                        throw new APIException<NewAppsFeedV3>(result);
                    }
                }
                catch (WebException wex)
                {
                    string errorText = null;
                    try
                    {
                        NewAppsFeedV3 errorResult = null;

                        if (wex.Response != null)
                        {
                            // The error body is read as UTF-8 without checking Content-Encoding,
                            // so a gzip-encoded error body will not parse as text and the
                            // status-code mapping below takes over.
                            using (Stream
                                    stream = wex.Response.GetResponseStream())
                            using (var r = new StreamReader(stream, Encoding.UTF8))
                            {
                                errorText = r.ReadToEnd();
                            }

                            errorResult = DraneNo.WindowsPhone8.Model.REST.SerializationHelper.Deserialize<NewAppsFeedV3>(errorText, dataFormat);

                            // The nested if/else binds the inner else to the 404 check and the
                            // outer else to the null-response check: a 404 gives
                            // ExceptionWebNotFound, any other HTTP status gives ExceptionWeb with
                            // the raw text, and a non-HTTP response gives Nothing.
                            if (errorResult == null)
                            {
                                var response = wex.Response as HttpWebResponse;
                                if (response != null)
                                    if (response.StatusCode == HttpStatusCode.NotFound)
                                    {
                                        errorResult = new NewAppsFeedV3 { ResultCode = EnumResultCode.ExceptionWebNotFound };
                                    }
                                    else
                                    {
                                        errorResult = new NewAppsFeedV3
                                        {
                                            ResultCode = EnumResultCode.ExceptionWeb,
                                            DebugInfo = errorText
                                        };
                                    }
                                else
                                {
                                    errorResult = new NewAppsFeedV3 { ResultCode = EnumResultCode.Nothing };
                                }
                            }
                        }
                        else
                        {
                            // No response object at all gives Nothing here, the same as in
                            // GetMyFeed.
                            errorResult = new NewAppsFeedV3 { ResultCode = EnumResultCode.Nothing };
                        }
                        // Carries the web status so callers can tell, for example, a timeout from
                        // a protocol error.
                        throw new APIException<NewAppsFeedV3>(errorResult, wex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // Reached only when reading or parsing the error body threw something
                        // other than an APIException.
                        throw new APIException<NewAppsFeedV3>(new NewAppsFeedV3 { ResultCode = EnumResultCode.Failure, DebugInfo = errorText }, wex.Status);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        NewAppsFeedV3 result = DraneNo.WindowsPhone8.Model.REST.SerializationHelper.Deserialize<NewAppsFeedV3>(body, dataFormat);
                        throw new APIException<NewAppsFeedV3>(result);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // As in GetMyFeed, this throws APIException<ErrorResultV3> rather than
                        // APIException<NewAppsFeedV3>.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3 { ResultCode = EnumResultCode.Failure, DebugInfo = body });
                    }
                }
                return _result;
            }
            // Declared here, outside the try, so the fallback handler can parse whatever bytes
            // arrived; it stays null if the download failed.
            byte[] data = null;
            try
            {
                data = await api.GetDataAsync("Home/NewAppsFeed", q);
                return SerializationHelper.DeserializeStream<NewAppsFeedV3>(new MemoryStream(data), dataFormat, isCompressed);
            }
            catch (WebException wex)
            {
                try
                {
                    NewAppsFeedV3 errorResult = null;

                    if (wex.Response != null)
                    {
                        // Attempt to deserialize single result
                        byte[] errorData = StreamHelper.ReadToEnd(wex.Response.GetResponseStream());
                        // Uses the same format and compression flag as a successful response when
                        // parsing the error body.
                        errorResult = DraneNo.WindowsPhone8.Model.REST.SerializationHelper.DeserializeStream<NewAppsFeedV3>(new MemoryStream(errorData), dataFormat, isCompressed);
                    }
                    throw new APIException<NewAppsFeedV3>(errorResult, wex.Status);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (Exception)
                {
                    throw new APIException<NewAppsFeedV3>(new NewAppsFeedV3 { ResultCode = EnumResultCode.Failure });
                }
            }
            catch (Exception)
            {
                try
                {
                    // A failed download leaves data null, so this throws and the inner handler
                    // reports a plain Failure with no web status.
                    var result = DraneNo.WindowsPhone8.Model.REST.SerializationHelper.DeserializeStream<NewAppsFeedV3>(new MemoryStream(data), dataFormat, isCompressed);
                    throw new APIException<NewAppsFeedV3>(result);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (Exception)
                {
                    throw new APIException<NewAppsFeedV3>(new NewAppsFeedV3 { ResultCode = EnumResultCode.Failure });
                }
            }
        }
        #endregion
    }
}
