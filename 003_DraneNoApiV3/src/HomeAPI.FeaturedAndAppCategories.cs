/*
 * Fetches the featured content and the app category list from a remote home service, with HomeAPI
 * relying on the api client and format helper it gets from DraneNoAPIV3Base. Both methods follow
 * the same path. They copy request fields into a Query, let the client merge in default
 * parameters, and read the format and compression from that merged query. Then they GET a relative
 * path as text or as bytes and deserialize the reply into a result type. Any exception thrown
 * while fetching or parsing is turned into an APIException that carries a result object with a
 * ResultCode and, in some cases, the raw body as DebugInfo.
 */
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
using System.Threading.Tasks;

namespace DraneNo.ApiV3
{
    /// <summary>
    /// v3 API - Home
    /// </summary>
    public class HomeAPI
        : DraneNoAPIV3Base
    {
        /// <summary>
        /// gets the featured info
        /// </summary>
        /// <param name="req">request</param>
        /// <returns>featured info</returns>
        public async Task<FeaturedResultV3> FeaturedAsync(FeaturedRequest req)
        {
            // When req is null, q stays empty, so the GET is sent without request fields and the
            // format and compression can only come from the default parameters merged in below.
            Query q = new Query();
            if (req != null)
            {
                // Each property is passed through the base class format helper and stored under
                // its lowercase key; the "format" key is read back later to choose the payload
                // format.
                q["entityid"] = this.format(req.EntityId);
                q["token"] = this.format(req.Token);
                q["uniqueid"] = this.format(req.UniqueId);
                q["countrycode"] = this.format(req.CountryCode);
                q["osversion"] = this.format(req.OsVersion);
                q["clientversion"] = this.format(req.ClientVersion);
                q["currentuiculture"] = this.format(req.CurrentUICulture);
                q["currentculture"] = this.format(req.CurrentCulture);
                q["schemaversion"] = this.format(req.SchemaVersion);
                q["format"] = this.format(req.Format);
                q["networkinterfacetype"] = this.format(req.NetworkInterfaceType);
                q["screenpixelheight"] = this.format(req.ScreenPixelHeight);
                q["screenpixelwidth"] = this.format(req.ScreenPixelWidth);
                q["statistics"] = this.format(req.Statistics);
                q["nocache"] = this.format(req.NoCache);
                q["companionapp"] = this.format(req.CompanionApp);
                q["previewmode"] = this.format(req.PreviewMode);
                q["deviceid"] = this.format(req.DeviceId);
                q["region"] = this.format(req.Region);
                q["devicetype"] = this.format(req.DeviceType);
                q["platformfilter"] = this.format(req.PlatformFilter);
                q["clientplatform"] = this.format(req.ClientPlatform);
                q["clientappid"] = this.format(req.ClientAppId);
            }

            // JSON text without compression is used unless the merged query says otherwise.
            DataFormat format = DataFormat.Json;
            bool compressed = false;

            // Format and compression are taken from the merged result of AppendDefaultParameters,
            // so a default parameter can choose the branch below, while the GET calls are still
            // given q.
            var query = this.api.AppendDefaultParameters(q);

            string formatAsString;
            if (query.TryGetValue("format", out formatAsString))
            {
                try
                {
                    // The parse ignores case, so "json" and "JSON" both give Json; an unknown
                    // value such as "yaml" throws ArgumentException, which is swallowed so the
                    // Json default stays.
                    format = (DataFormat)Enum.Parse(typeof(DataFormat), formatAsString, true);
                }
                catch (ArgumentException)
                {
                }
            }

            string compressedAsString;
            if (query.TryGetValue("compressed", out compressedAsString))
            {
                bool compressionValue;
                // bool.TryParse accepts "true" or "False" in any letter case; a value like "1" or
                // "yes" fails and compressed stays false.
                if (bool.TryParse(compressedAsString, out compressionValue))
                {
                    compressed = compressionValue;
                }
            }

            var headers = new System.Collections.Generic.Dictionary<string, string>();
            headers.Add("Content-Type", DataFormatHelper.ConvertToContentType(format));
            // Traced: compressed true gives "gzip" whatever the format; uncompressed Binary gives
            // "binary"; uncompressed Json or any other format gives "UTF-8".
            headers.Add("Content-Encoding", compressed ? "gzip" : format == DataFormat.Binary ? "binary" : "UTF-8");

            // Only uncompressed, non-binary replies are handled as strings; for example Json with
            // compressed true, or Binary, takes the byte branch, where DeserializeStream is given
            // the compression flag.
            if (format != DataFormat.Binary && !compressed)
            {
                // Declared outside the try and set to empty so the general catch can still attempt
                // to parse or report it when GetAsync threw before assigning a value.
                string data = string.Empty;

                try
                {
                    data = await this.api.GetAsync(relpath: "Home/FeaturedWP8", query: q);

                    var featuredResult = SerializationHelper.Deserialize<FeaturedResultV3>(data, format);

                    // A reply that parses but reports a non-success ResultCode is raised as an
                    // APIException with WebExceptionStatus.Success, because the HTTP exchange
                    // itself worked and only the service reported a failure.
                    if (featuredResult.ResultCode != EnumResultCode.Success)
                    {
                        FeaturedResultV3 errorResult = SerializationHelper.Deserialize<FeaturedResultV3>(data, format);
                        throw new APIException<FeaturedResultV3>(errorResult, WebExceptionStatus.Success);
                    }

                    return featuredResult;
                }
                catch (WebException e)
                {
                    // Kept outside the inner try so the InternalError fallback can attach whatever
                    // text was read, or null if reading never finished.
                    string content = null;
                    try
                    {
                        FeaturedResultV3 container = null;

                        if (e.Response != null)
                        {
                            bool gzip = false;
                            // The error body is unzipped only when the Content-Encoding header is
                            // exactly "gzip"; any other value is read as plain UTF-8 text.
                            if (e.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                gzip = true;
                            }

                            using (Stream responseStream = e.Response.GetResponseStream())
                            using (Stream stream = gzip ? new GZipStream(responseStream, CompressionMode.Decompress) : responseStream)
                            using (var reader = new StreamReader(stream, Encoding.UTF8))
                            {
                                content = reader.ReadToEnd();
                            }

                            // The error body is parsed with the same format as a success reply, so
                            // a structured error result from the service reaches the caller
                            // unchanged.
                            container =  SerializationHelper.Deserialize<FeaturedResultV3>(content, format);

                            // When the body yields no object, a 404 becomes HttpError, and any
                            // other status, or a response that is not an HttpWebResponse, becomes
                            // InternalError with the raw body kept in DebugInfo.
                            if (container == null)
                            {
                                var webResponse = e.Response as HttpWebResponse;
                                if (webResponse != null && webResponse.StatusCode == HttpStatusCode.NotFound)
                                {
                                    container = new FeaturedResultV3()
                                        {
                                            ResultCode = EnumResultCode.HttpError
                                        };
                                }
                                else
                                {
                                    container = new FeaturedResultV3()
                                        {
                                            ResultCode = EnumResultCode.InternalError,
                                            DebugInfo = content
                                        };
                                }
                            }
                        }
                        else
                        {
                            // A WebException with no response at all, such as a failed connection,
                            // is reported as HttpError.
                            container = new FeaturedResultV3()
                                {
                                    ResultCode = EnumResultCode.HttpError
                                };
                        }

                        // e.Status is passed along so callers can tell the transport status apart
                        // from the ResultCode inside the container.
                        throw new APIException<FeaturedResultV3>(container, e.Status);
                    }
                    catch (APIException)
                    {
                        // Rethrowing here keeps the container built above from being replaced by
                        // the generic fallback in the next catch.
                        throw;
                    }
                    catch (Exception)
                    {
                        // Any other failure while reading or parsing the error body, such as a
                        // broken gzip stream, ends as InternalError with the text read so far.
                        throw new APIException<FeaturedResultV3>(new FeaturedResultV3() { ResultCode = EnumResultCode.InternalError, DebugInfo = content }, e.Status);
                    }
                }
                catch (Exception)
                {
                    // Reached by non-web failures in the try, such as a body that fails to parse;
                    // the raw data is parsed once more so any usable result is still returned
                    // inside the exception.
                    try
                    {
                        FeaturedResultV3 errorResult = SerializationHelper.Deserialize<FeaturedResultV3>(data, format);
                        throw new APIException<FeaturedResultV3>(errorResult, WebExceptionStatus.Success);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // This fallback is typed APIException<ErrorResultV3>, a different generic
                        // type from APIException<FeaturedResultV3>, so a catch written only for
                        // the featured type does not receive it.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3() { ResultCode = EnumResultCode.InternalError, DebugInfo = data }, WebExceptionStatus.Success);
                    }
                }
            }
            else
            {
                // Declared outside the try so the general catch can try once more to parse the
                // downloaded bytes.
                byte[] responseBytes = null;

                try
                {
                    // Get data from API
                    responseBytes = await this.api.GetDataAsync("Home/FeaturedWP8", query: q);

                    // Deserialize data
                    return SerializationHelper.DeserializeStream<FeaturedResultV3>(new MemoryStream(responseBytes), format, compressed);
                }
                catch (WebException e)
                {
                    byte[] content = null;
                    try
                    {
                        FeaturedResultV3 container = null;
                        if (e.Response != null)
                        {
                            // The error body is read fully into memory and parsed with the same
                            // format and compression as a success reply.
                            content = StreamHelper.ReadToEnd(e.Response.GetResponseStream(), false);
                            container = SerializationHelper.DeserializeStream<FeaturedResultV3>(new MemoryStream(content), format, compressed);
                        }
                        // With no response, container is still null here and the exception is
                        // raised with a null result.
                        throw new APIException<FeaturedResultV3>(container, e.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // This fallback carries InternalError with WebExceptionStatus.Success and
                        // no DebugInfo, since the raw bytes are not attached.
                        throw new APIException<FeaturedResultV3>(new FeaturedResultV3() { ResultCode = EnumResultCode.InternalError }, WebExceptionStatus.Success);
                    }
                }
                catch (Exception)
                {
                    // responseBytes is still null if GetDataAsync itself failed. Building the
                    // MemoryStream then throws, which leads to the generic InternalError below.
                    try
                    {
                        // When GetDataAsync succeeded but DeserializeStream threw, the same bytes
                        // are parsed again here before falling back to InternalError.
                        FeaturedResultV3 errorResult = SerializationHelper.DeserializeStream<FeaturedResultV3>(new MemoryStream(responseBytes), format, compressed);
                        throw new APIException<FeaturedResultV3>(errorResult, WebExceptionStatus.Success);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<FeaturedResultV3>(new FeaturedResultV3() { ResultCode = EnumResultCode.InternalError }, WebExceptionStatus.Success);
                    }
                }
            }
        }

        /// <summary>
        /// gets the app categories on a personalized context (country and language)
        /// </summary>
        /// <param name="req">request</param>
        /// <returns>app categories based on country and language passed</returns>
        public async Task<GetAppCategoriesResultV3> GetAppCategoriesAsync(PersonalizedRequest req)
        {
            // Only nine fields are sent for categories, a subset of the featured query, each
            // passed through the two-argument format helper with false.
            Query q = new Query();
            if (req != null)
            {
                q["token"] = this.format(req.Token, false);
                q["uniqueid"] = this.format(req.UniqueId, false);
                q["countrycode"] = this.format(req.CountryCode, false);
                q["schemaversion"] = this.format(req.SchemaVersion, false);
                q["format"] = this.format(req.Format, false);
                q["nocache"] = this.format(req.NoCache, false);
                q["previewmode"] = this.format(req.PreviewMode, false);
                q["deviceid"] = this.format(req.DeviceId, false);
                q["devicetype"] = this.format(req.DeviceType, false);
            }

            // Same defaults as in FeaturedAsync: JSON text, uncompressed, unless the merged query
            // overrides them.
            DataFormat format = DataFormat.Json;
            bool compressed = false;

            // As in FeaturedAsync, the merged query decides the branch, but the GET calls below
            // are given q.
            var query = this.api.AppendDefaultParameters(q);

            string formatAsString;
            if (query.TryGetValue("format", out formatAsString))
            {
                try
                {
                    // A case-insensitive parse; an unknown value throws ArgumentException, which
                    // is ignored so Json stays.
                    format = (DataFormat)Enum.Parse(typeof(DataFormat), formatAsString, true);
                }
                catch (ArgumentException)
                {
                }
            }

            string compressedAsString;
            if (query.TryGetValue("compressed", out compressedAsString))
            {
                bool compressionValue;
                // Only text that bool.TryParse accepts, "true" or "false" in any case, changes
                // compressed.
                if (bool.TryParse(compressedAsString, out compressionValue))
                {
                    compressed = compressionValue;
                }
            }

            var headers = new System.Collections.Generic.Dictionary<string, string>();
            headers.Add("Content-Type", DataFormatHelper.ConvertToContentType(format));
            // Gives "gzip" for compressed replies, "binary" for uncompressed Binary, and "UTF-8"
            // otherwise.
            headers.Add("Content-Encoding", compressed ? "gzip" : format == DataFormat.Binary ? "binary" : "UTF-8");

            // Uncompressed, non-binary formats are read as strings; everything else takes the byte
            // branch.
            if (format != DataFormat.Binary && !compressed)
            {
                // Starts empty so the general catch has a defined value when GetAsync fails before
                // assigning it.
                string data = string.Empty;

                try
                {
                    // Get data from API
                    data = await this.api.GetAsync("Home/GetAppCategoriesWP8", query: q);

                    // Deserialize data
                    var categoriesResult = SerializationHelper.Deserialize<GetAppCategoriesResultV3>(data, format);

                    // A parsed reply with a non-success ResultCode is raised as an APIException
                    // with WebExceptionStatus.Success.
                    if (categoriesResult.ResultCode != EnumResultCode.Success)
                    {
                        var errorResult = SerializationHelper.Deserialize<GetAppCategoriesResultV3>(data, format);
                        throw new APIException<GetAppCategoriesResultV3>(errorResult, WebExceptionStatus.Success);
                    }

                    return categoriesResult;
                }
                catch (WebException e)
                {
                    string content = null;

                    try
                    {
                        // Every path below assigns a new value to this container before the throw,
                        // so the empty instance itself is never sent.
                        var container = new GetAppCategoriesResultV3();

                        if (e.Response != null)
                        {
                            bool gzip = false;

                            // Decompression is applied only when the header value is exactly
                            // "gzip".
                            if (e.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                gzip = true;
                            }

                            using (var responseStream = e.Response.GetResponseStream())
                            using (var stream = gzip ? new GZipStream(responseStream, CompressionMode.Decompress) : responseStream)
                            using (var reader = new StreamReader(stream, Encoding.UTF8))
                            {
                                content = reader.ReadToEnd();
                            }

                            // A structured error result from the service is passed through
                            // unchanged.
                            container = SerializationHelper.Deserialize<GetAppCategoriesResultV3>(content, format);

                            // A null result becomes HttpError for a 404, or InternalError with the
                            // raw body as DebugInfo for anything else.
                            if (container == null)
                            {
                                var webResponse = e.Response as HttpWebResponse;
                                if (webResponse != null && webResponse.StatusCode == HttpStatusCode.NotFound)
                                {
                                    container = new GetAppCategoriesResultV3() { ResultCode = EnumResultCode.HttpError };
                                }
                                else
                                {
                                    container = new GetAppCategoriesResultV3() { ResultCode = EnumResultCode.InternalError, DebugInfo = content };
                                }
                            }
                        }
                        else
                        {
                            // No response at all, such as a failed connection, is reported as
                            // HttpError.
                            container = new GetAppCategoriesResultV3()
                            {
                                ResultCode = EnumResultCode.HttpError
                            };
                        }

                        // e.Status travels with the result so callers can tell transport errors
                        // apart from service errors.
                        throw new APIException<GetAppCategoriesResultV3>(container, e.Status);
                    }
                    catch (APIException)
                    {
                        // Keeps the container built above from being replaced by the generic
                        // fallback.
                        throw;
                    }
                    catch (Exception)
                    {
                        // Failures while reading or parsing the error body end as InternalError
                        // with the text read so far.
                        throw new APIException<GetAppCategoriesResultV3>(new GetAppCategoriesResultV3() { ResultCode = EnumResultCode.InternalError, DebugInfo = content }, e.Status);
                    }
                }
                catch (Exception)
                {
                    // Handles non-web failures, for example a body that fails to parse.
                    try
                    {
                        // Deserialize into a result to check how it went
                        var errorResult = SerializationHelper.Deserialize<GetAppCategoriesResultV3>(data, format);

                        // Uses the one-argument constructor, so no WebExceptionStatus is given
                        // here, unlike FeaturedAsync, which passes Success.
                        throw new APIException<GetAppCategoriesResultV3>(errorResult);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // As in FeaturedAsync, this fallback is typed APIException<ErrorResultV3>,
                        // not APIException<GetAppCategoriesResultV3>.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3() { ResultCode = EnumResultCode.InternalError, DebugInfo = data });
                    }
                }
            }
            else
            {
                byte[] responseBytes = null;
                try
                {
                    // The byte branch downloads the raw payload and lets DeserializeStream handle
                    // the format and any gzip compression.
                    responseBytes = await this.api.GetDataAsync(relpath: "Home/GetAppCategoriesWP8", query: q);
                    return SerializationHelper.DeserializeStream<GetAppCategoriesResultV3>(new MemoryStream(responseBytes), format, compressed);
                }
                catch (WebException e)
                {
                    byte[] content = null;
                    try
                    {
                        GetAppCategoriesResultV3 container = null;
                        if (e.Response != null)
                        {
                            // The error body is read fully into memory before parsing; with no
                            // response, container stays null.
                            content = StreamHelper.ReadToEnd(e.Response.GetResponseStream());
                            container = SerializationHelper.DeserializeStream<GetAppCategoriesResultV3>(new MemoryStream(content), format, false);
                        }
                        throw new APIException<GetAppCategoriesResultV3>(container, e.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // This fallback reports InternalError with WebExceptionStatus.UnknownError
                        // rather than e.Status.
                        throw new APIException<GetAppCategoriesResultV3>(new GetAppCategoriesResultV3() { ResultCode = EnumResultCode.InternalError }, WebExceptionStatus.UnknownError);
                    }
                }
                catch (Exception)
                {
                    // responseBytes remains null when the download failed. In that case the stream
                    // construction throws and the InternalError fallback is used.
                    try
                    {
                        // Parses the downloaded bytes once more so a result that DeserializeStream
                        // can read is still returned inside the exception.
                        var errorResult = SerializationHelper.DeserializeStream<GetAppCategoriesResultV3>(new MemoryStream(responseBytes), format, compressed);
                        throw new APIException<GetAppCategoriesResultV3>(errorResult);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // Raised with the one-argument constructor and no DebugInfo when the bytes
                        // cannot be parsed.
                        throw new APIException<GetAppCategoriesResultV3>(new GetAppCategoriesResultV3() { ResultCode = EnumResultCode.InternalError });
                    }
                }
            }
        }
    }
}
