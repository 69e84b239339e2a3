/*
 * Calls three leaderboard endpoints (Overview, Page and TopChart) and turns each reply into a
 * LeaderBoardResultV4. Each request method copies the request object's properties into a Query and
 * reads the effective "format" and "compressed" values from the dictionary returned by
 * api.AppendDefaultParameters. It then takes one of two paths: raw bytes decoded with
 * DeserializeStream when the format is Binary or compression is on, or a string decoded with
 * Deserialize otherwise. A result is returned only when its ResultCode is Success; every other
 * outcome, including transport and parse failures, leaves as an APIException carrying a result
 * object and a WebExceptionStatus. Each GetUrlFor method builds the same query as its request
 * method and returns the URL from api.GetUrl without sending anything, and since the class holds
 * no fields of its own, calls need no particular order.
 */
namespace DraneNo.ApiV3 {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Threading.Tasks;
    using Raldavan.Common;
    using Raldavan.Common.REST;
    using Raldavan.Common.Serialization;
    using DraneNo.WindowsPhone8.Model;
    using DraneNo.WindowsPhone8.Model.Models;
    using DraneNo.WindowsPhone8.Model.Models.Requests;
    using DraneNo.WindowsPhone8.Model.REST;
    using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
    using DataFormatHelper = DraneNo.WindowsPhone8.Model.REST.DataFormatHelper;

    /// <summary>
    /// Endpoint wrapper over the api member it gets through its base class. That object decides
    /// where requests go and which default parameters are appended.
    /// </summary>
    public class LeaderboardAPI : DraneNoAPIV3Base {
        /// <summary>
        /// The api instance is handed to DraneNoAPIV3Base, and every method here reads it through
        /// the inherited api member; nothing else is stored by this class.
        /// </summary>
        public LeaderboardAPI(IApi api)
            : base(api) {
        }

        /// <summary>
        /// Fetches the Leaderboard/Overview result. A null req is allowed. Returns the parsed
        /// result only when its ResultCode is Success and otherwise throws APIException. The
        /// payload is a LeaderBoardResultV4 in every case except the last fallback of the string
        /// path, which carries an ErrorResultV3.
        /// </summary>
        public async Task<LeaderBoardResultV4> Overview(LeaderBoardRequestV3 req = null) {
            Query query = new Query();

            // When req is null no keys are set and the Query object stays empty, so the format and
            // compression choices below rest only on what AppendDefaultParameters returns.
            if (req != null) {
                // Every key is written whether or not the property holds a value, so the key set
                // for this endpoint is fixed; what an unset property turns into is left to format.
                // GetUrlForOverview repeats this list, so the two must change together.
                query["pagesize"] = format(req.PageSize);
                query["leaderboardversion"] = format(req.LeaderBoardVersion);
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

            // Format and compression are read from this returned dictionary rather than from
            // query, so an entry present here still decides how the reply is decoded even when req
            // is null. The fetch calls below still pass query, not this dictionary.
            Dictionary<String, String> parameters = api.AppendDefaultParameters(query);
            // Xml is the decoding format whenever no usable "format" value is found.
            DataFormat responseFormat = DataFormat.Xml;
            bool responseCompressed = false;
            String tmp;

            // Parsing ignores case, so "binary" and "BINARY" both give DataFormat.Binary. A name
            // matching no member throws ArgumentException, and a null value throws
            // ArgumentNullException, which derives from it; both are swallowed and Xml stays. A
            // numeric string such as "7" parses without error even when no member has that value.
            if (parameters.TryGetValue("format", out tmp)) {
                try {
                    responseFormat = (DataFormat) Enum.Parse(typeof (DataFormat), tmp, true);
                }
                catch (ArgumentException Exception) {
                }
            }

            // bool.TryParse accepts "true" or "false" in any letter case. Values such as "1" or
            // "yes" fail quietly and leave compression off.
            if (parameters.TryGetValue("compressed", out tmp)) {
                bool c;

                if (bool.TryParse(tmp, out c)) {
                    responseCompressed = c;
                }
            }

            Dictionary<string, string> requestHeaders = new Dictionary<string, string> {
                {"Content-Type", DataFormatHelper.ConvertToContentType(responseFormat)},
                {"Content-Encoding", responseCompressed ? "gzip" : (responseFormat == DataFormat.Binary ? "binary" : "UTF-8")}
            };

            // Example: format "xml" with compressed "true" takes this byte path and decodes with
            // Xml and compression on. Format "binary" with no compressed entry also comes here,
            // with compression off. Only an uncompressed, non-Binary format uses the string path
            // in the else branch.
            if (responseFormat == DataFormat.Binary || responseCompressed) {
                // Stays null if GetDataAsync throws. The final catch then builds a MemoryStream
                // from null, which throws, and that ends in an UnknownError result.
                byte[] data = null;

                try {
                    // await unwraps the task, so a WebException raised while fetching reaches the
                    // catch (WebException) below directly, not wrapped in an AggregateException.
                    data = await api.GetDataAsync("Leaderboard/Overview", query);

                    // The requested format and compression are passed straight to the deserializer
                    // without inspecting the bytes, so a reply in another shape fails here and
                    // goes to the general catch.
                    LeaderBoardResultV4 result = SerializationHelper.DeserializeStream<LeaderBoardResultV4>(new MemoryStream(data), responseFormat, responseCompressed);

                    // A rejected result does not leave directly: this try's own catch clauses
                    // handle the throw and raise a new APIException in its place. If
                    // DeserializeStream returned null, reading ResultCode throws instead and is
                    // handled by those same clauses.
                    if (result.ResultCode != EnumResultCode.Success) {
                        throw new APIException<LeaderBoardResultV4>(result, WebExceptionStatus.Success);
                    }

                    return result;
                }
                catch (WebException Exception) {
                    byte[] d = null;

                    try {
                        // Each arm assigns a before the throw: either the server's parsed error
                        // reply or a synthetic NetworkError result.
                        LeaderBoardResultV4 a = null;

                        if (Exception.Response != null) {
                            // The error body is decoded with the same format and compression that
                            // were requested. A server error page in a different shape fails to
                            // parse and lands in the UnknownError fallback below.
                            d = StreamHelper.ReadToEnd(Exception.Response.GetResponseStream(), false);
                            // When parsing succeeds, the exception pairs the server's own result
                            // with the WebException status, which is ProtocolError for an HTTP
                            // error status.
                            a = SerializationHelper.DeserializeStream<LeaderBoardResultV4>(new MemoryStream(d), responseFormat, responseCompressed);
                        }
                        else {
                            a = new LeaderBoardResultV4() { ResultCode = EnumResultCode.NetworkError };
                        }

                        // When the failure has no response, for example a timeout or name lookup
                        // failure, the exception carries a NetworkError result together with the
                        // WebException status.
                        throw new APIException<LeaderBoardResultV4>(
                            a,
                            Exception.Status
                        );
                    }
                    catch (APIException) {
                        // This catch must stay before catch (Exception). Otherwise the
                        // APIException thrown just above would be caught and replaced by the
                        // generic UnknownError one.
                        throw;
                    }
                    catch (Exception) {
                        // Any failure while reading or parsing the error body ends here. This
                        // fallback sets no DebugInfo and reports status Success, so the
                        // WebException status is not passed on in this branch.
                        throw new APIException<LeaderBoardResultV4>(new LeaderBoardResultV4 {
                            ResultCode = EnumResultCode.UnknownError
                        }, WebExceptionStatus.Success);
                    }
                }
                catch (Exception Exception) {
                    // Handles failures from GetDataAsync or the deserializer that are not
                    // WebExceptions. Exceptions thrown inside the catch (WebException) clause
                    // never arrive here, because sibling catch clauses do not handle each other's
                    // exceptions.
                    try {
                        // When data holds a parsed but rejected reply, parsing it again yields
                        // that same reply, which leaves with status Success.
                        LeaderBoardResultV4 a = SerializationHelper.DeserializeStream<LeaderBoardResultV4>(new MemoryStream(data), responseFormat, responseCompressed);

                        throw new APIException<LeaderBoardResultV4>(a, WebExceptionStatus.Success);
                    }
                    catch (APIException) {
                        throw;
                    }
                    catch (Exception) {
                        // The payload carries only UnknownError; neither the caught exception nor
                        // the raw bytes are kept.
                        throw new APIException<LeaderBoardResultV4>(new LeaderBoardResultV4 {
                            ResultCode = EnumResultCode.UnknownError
                        }, WebExceptionStatus.Success);
                    }
                }
            }
            else {
                // Starting from an empty string means DebugInfo in the last fallback is non-null
                // when GetAsync fails before assigning data.
                String data = String.Empty;

                try {
                    // The reply arrives as text and is parsed with the format only. Compression
                    // never applies on this path, because it is taken only when responseCompressed
                    // is false.
                    data = await api.GetAsync("Leaderboard/Overview", query);
                    LeaderBoardResultV4 result = SerializationHelper.Deserialize<LeaderBoardResultV4>(data, responseFormat);

                    if (result.ResultCode != EnumResultCode.Success) {
                        // The same text is parsed a second time and the result is thrown with
                        // status Success. This try's catch clauses then handle that throw and
                        // raise their own APIException.
                        result = SerializationHelper.Deserialize<LeaderBoardResultV4>(data, responseFormat);

                        throw new APIException<LeaderBoardResultV4>(
                            result,
                            WebExceptionStatus.Success
                        );
                    }

                    return result;
                }
                catch (WebException Exception) {
                    // Declared outside the inner try so the fallback at the end of this handler
                    // can still attach whatever text was read.
                    String d = null;

                    try {
                        LeaderBoardResultV4 a = null;

                        if (Exception.Response != null) {
                            bool compressed = false;

                            // Here, unlike the byte path, the error response's own
                            // Content-Encoding header decides decompression. The == comparison is
                            // exact and case-sensitive, so only "gzip" turns it on; "GZIP" or
                            // "gzip, deflate" are read as plain text.
                            if (Exception.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip") {
                                compressed = true;
                            }

                            // The body is always decoded as UTF-8, whatever charset the response
                            // declares. Disposing the reader also disposes the streams beneath it
                            // in reverse order.
                            using(Stream pStrm = Exception.Response.GetResponseStream())
                            using(Stream sStrm = compressed ? new GZipStream(pStrm, CompressionMode.Decompress) : pStrm)
                            using(StreamReader reader = new StreamReader(sStrm, Encoding.UTF8)) {
                                d = reader.ReadToEnd();
                            }

                            // The text is parsed with the requested format, not with the
                            // response's content type. A thrown parse error goes to this handler's
                            // catch (Exception); a null result goes to the status checks below.
                            a = SerializationHelper.Deserialize<LeaderBoardResultV4>(d, responseFormat);

                            // A null from Deserialize means the body was not a leaderboard result.
                            // A 404 is reported as Unknown. Anything else is reported as
                            // UnknownError, with the raw text kept in DebugInfo for
                            // diagnosis.
                            if (a == null) {
                                HttpWebResponse resp = Exception.Response as HttpWebResponse;

                                if (resp != null && resp.StatusCode == HttpStatusCode.NotFound) {
                                    // A 404 whose body did not parse yields NetworkError with no
                                    // DebugInfo, the same code as a failure with no response.
                                    a = new LeaderBoardResultV4() { ResultCode = EnumResultCode.NetworkError };
                                }
                                else {
                                    // Any other status, or a response that is not an
                                    // HttpWebResponse, yields UnknownError with the raw text in
                                    // DebugInfo.
                                    a = new LeaderBoardResultV4() { ResultCode = EnumResultCode.UnknownError, DebugInfo = d };
                                }
                            }
                        }
                        else {
                            // As on the byte path, a missing response yields NetworkError, which
                            // is paired below with the WebException status.
                            a = new LeaderBoardResultV4() { ResultCode = EnumResultCode.NetworkError };
                        }
                        
                        // Every result built in this handler leaves with the WebException status,
                        // so a caller can tell a protocol error from a connection failure by the
                        // status even when the result code is the same.
                        throw new APIException<LeaderBoardResultV4>(
                            a,
                            Exception.Status
                        );
                    }
                    catch (APIException) {
                        throw;
                    }
                    catch (Exception) {
                        // Unlike the byte path, this fallback keeps both the text read so far and
                        // the WebException status. The text is null if reading failed.
                        throw new APIException<LeaderBoardResultV4>(new LeaderBoardResultV4 {
                            ResultCode = EnumResultCode.UnknownError,
                            DebugInfo = d
                        }, Exception.Status);
                    }
                }
                catch (Exception Exception) {
                    // Handles non-Web failures from GetAsync or Deserialize, along with the
                    // rejected-result throw in this try. The WebException handler's own throws
                    // never arrive here.
                    try {
                        // For a rejected result this re-parse succeeds, and the same result leaves
                        // with status Success. Text that does not parse throws here and falls to
                        // the catch below.
                        LeaderBoardResultV4 a = SerializationHelper.Deserialize<LeaderBoardResultV4>(data, responseFormat);

                        throw new APIException<LeaderBoardResultV4>(a, WebExceptionStatus.Success);
                    }
                    catch (APIException) {
                        throw;
                    }
                    catch (Exception) {
                        // The payload type here is ErrorResultV3, not LeaderBoardResultV4, so a
                        // handler that catches only APIException<LeaderBoardResultV4> misses this
                        // case. DebugInfo holds the raw string, which is empty if GetAsync never
                        // returned.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3 {
                            ResultCode = EnumResultCode.UnknownError,
                            DebugInfo = data
                        }, WebExceptionStatus.Success);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the same query as Overview from req and returns the URL that api.GetUrl gives for
        /// Leaderboard/Overview. No request is sent, and a null req gives the URL with an empty
        /// query.
        /// </summary>
        public String GetUrlForOverview(LeaderBoardRequestV3 req = null) {
            Query query = new Query();

            // The key list must match Overview's exactly, or the URL returned here will differ
            // from the request Overview sends.
            if (req != null) {
                query["pagesize"] = format(req.PageSize);
                query["leaderboardversion"] = format(req.LeaderBoardVersion);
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

            Dictionary<String, String> parameters = api.AppendDefaultParameters(query);
            DataFormat responseFormat = DataFormat.Xml;
            bool responseCompressed = false;
            String tmp;

            if (parameters.TryGetValue("format", out tmp)) {
                try {
                    responseFormat = (DataFormat) Enum.Parse(typeof (DataFormat), tmp, true);
                }
                catch (ArgumentException Exception) {
                }
            }

            if (parameters.TryGetValue("compressed", out tmp)) {
                bool c;

                if (bool.TryParse(tmp, out c)) {
                    responseCompressed = c;
                }
            }

            // The URL is built from query, not from the dictionary AppendDefaultParameters
            // returned.
            return api.GetUrl("Leaderboard/Overview", query);
        }

        /// <summary>
        /// Fetches one page of a leaderboard from Leaderboard/Page. Decoding and error handling
        /// follow Overview step for step; only the endpoint and the query keys differ. Returns the
        /// result only on Success and throws APIException otherwise.
        /// </summary>
        public async Task<LeaderBoardResultV4> Page(LeaderBoardMoreRequestV3 req = null) {
            Query query = new Query();

            if (req != null) {
                // Category, Interval and PageIndex are sent on top of the keys Overview uses.
                // Every key is set whether or not the property has a value.
                query["category"] = format(req.Category);
                query["interval"] = format(req.Interval);
                query["pagesize"] = format(req.PageSize);
                query["pageindex"] = format(req.PageIndex);
                query["leaderboardversion"] = format(req.LeaderBoardVersion);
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

            // The decoding decision is taken from this dictionary, while the request below still
            // sends query.
            Dictionary<String, String> parameters = api.AppendDefaultParameters(query);
            DataFormat responseFormat = DataFormat.Xml;
            bool responseCompressed = false;
            String tmp;

            // Matching is case-insensitive, and an unknown or null name leaves Xml in place
            // without any error reaching the caller.
            if (parameters.TryGetValue("format", out tmp)) {
                try {
                    responseFormat = (DataFormat) Enum.Parse(typeof (DataFormat), tmp, true);
                }
                catch (ArgumentException Exception) {
                }
            }

            // Only a value that bool.TryParse accepts can switch compression on.
            if (parameters.TryGetValue("compressed", out tmp)) {
                bool c;

                if (bool.TryParse(tmp, out c)) {
                    responseCompressed = c;
                }
            }

            Dictionary<string, string> requestHeaders = new Dictionary<string, string> {
                {"Content-Type", DataFormatHelper.ConvertToContentType(responseFormat)},
                {"Content-Encoding", responseCompressed ? "gzip" : (responseFormat == DataFormat.Binary ? "binary" : "UTF-8")}
            };

            // Binary or compressed replies go through GetDataAsync and DeserializeStream; all
            // others go through GetAsync and Deserialize. Neither path checks the reply's real
            // type before parsing.
            if (responseFormat == DataFormat.Binary || responseCompressed) {
                byte[] data = null;

                try {
                    data = await api.GetDataAsync("Leaderboard/Page", query);

                    // A body in another format or compression than requested fails here and is
                    // handled by the general catch of this branch.
                    LeaderBoardResultV4 result = SerializationHelper.DeserializeStream<LeaderBoardResultV4>(new MemoryStream(data), responseFormat, responseCompressed);

                    // This throw is handled by this try's own catch clauses, which raise a new
                    // APIException in its place.
                    if (result.ResultCode != EnumResultCode.Success) {
                        throw new APIException<LeaderBoardResultV4>(result, WebExceptionStatus.Success);
                    }

                    return result;
                }
                catch (WebException Exception) {
                    byte[] d = null;

                    try {
                        LeaderBoardResultV4 a = null;

                        if (Exception.Response != null) {
                            d = StreamHelper.ReadToEnd(Exception.Response.GetResponseStream(), false);
                            // The error body is read in full and decoded with the requested format
                            // and compression, the same settings as a successful reply.
                            a = SerializationHelper.DeserializeStream<LeaderBoardResultV4>(new MemoryStream(d), responseFormat, responseCompressed);
                        }
                        else {
                            // A failure without any response, such as a timeout, becomes
                            // NetworkError.
                            a = new LeaderBoardResultV4() { ResultCode = EnumResultCode.NetworkError };
                        }

                        throw new APIException<LeaderBoardResultV4>(
                            a,
                            Exception.Status
                        );
                    }
                    catch (APIException) {
                        throw;
                    }
                    catch (Exception) {
                        // Status Success with no DebugInfo, so an unparsable error body hides the
                        // WebException status on this path.
                        throw new APIException<LeaderBoardResultV4>(new LeaderBoardResultV4 {
                            ResultCode = EnumResultCode.UnknownError
                        }, WebExceptionStatus.Success);
                    }
                }
                catch (Exception Exception) {
                    try {
                        // A null or unparsable data throws here and goes to the UnknownError
                        // fallback below. A rejected reply parses again and leaves with status
                        // Success.
                        LeaderBoardResultV4 a = SerializationHelper.DeserializeStream<LeaderBoardResultV4>(new MemoryStream(data), responseFormat, responseCompressed);

                        throw new APIException<LeaderBoardResultV4>(a, WebExceptionStatus.Success);
                    }
                    catch (APIException) {
                        throw;
                    }
                    catch (Exception) {
                        throw new APIException<LeaderBoardResultV4>(new LeaderBoardResultV4 {
                            ResultCode = EnumResultCode.UnknownError
                        }, WebExceptionStatus.Success);
                    }
                }
            }
            else {
                // Empty rather than null, so the last fallback's DebugInfo is an empty string when
                // GetAsync throws.
                String data = String.Empty;

                try {
                    data = await api.GetAsync("Leaderboard/Page", query);
                    LeaderBoardResultV4 result = SerializationHelper.Deserialize<LeaderBoardResultV4>(data, responseFormat);

                    if (result.ResultCode != EnumResultCode.Success) {
                        // The second parse repeats the first on the same text before the result is
                        // thrown with status Success.
                        result = SerializationHelper.Deserialize<LeaderBoardResultV4>(data, responseFormat);

                        throw new APIException<LeaderBoardResultV4>(
                            result,
                            WebExceptionStatus.Success
                        );
                    }

                    return result;
                }
                catch (WebException Exception) {
                    String d = null;

                    try {
                        LeaderBoardResultV4 a = null;

                        if (Exception.Response != null) {
                            bool compressed = false;

                            // Only the exact header value "gzip" turns on decompression of the
                            // error body.
                            if (Exception.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip") {
                                compressed = true;
                            }

                            using(Stream pStrm = Exception.Response.GetResponseStream())
                            using(Stream sStrm = compressed ? new GZipStream(pStrm, CompressionMode.Decompress) : pStrm)
                            using(StreamReader reader = new StreamReader(sStrm, Encoding.UTF8)) {
                                // The whole error body is read into one string before any parsing.
                                d = reader.ReadToEnd();
                            }

                            // A thrown parse error goes to this handler's catch (Exception), which
                            // keeps d; a null result takes the status checks below.
                            a = SerializationHelper.Deserialize<LeaderBoardResultV4>(d, responseFormat);

                            if (a == null) {
                                HttpWebResponse resp = Exception.Response as HttpWebResponse;

                                // A 404 with an unparsable body is reported as Unknown. Other
                                // statuses are reported as UnknownError with the raw text
                                // kept.
                                if (resp != null && resp.StatusCode == HttpStatusCode.NotFound) {
                                    // A 404 with an unparsable body gives NetworkError and drops
                                    // the text.
                                    a = new LeaderBoardResultV4() { ResultCode = EnumResultCode.NetworkError };
                                }
                                else {
                                    // Other statuses keep the raw text in DebugInfo alongside
                                    // UnknownError.
                                    a = new LeaderBoardResultV4() { ResultCode = EnumResultCode.UnknownError, DebugInfo = d };
                                }
                            }
                        }
                        else {
                            a = new LeaderBoardResultV4() { ResultCode = EnumResultCode.NetworkError };
                        }
                        
                        // The WebException status travels with every result built in this handler.
                        throw new APIException<LeaderBoardResultV4>(
                            a,
                            Exception.Status
                        );
                    }
                    catch (APIException) {
                        throw;
                    }
                    catch (Exception) {
                        // Reading or parsing failed: UnknownError with the original status and
                        // whatever text was read.
                        throw new APIException<LeaderBoardResultV4>(new LeaderBoardResultV4 {
                            ResultCode = EnumResultCode.UnknownError,
                            DebugInfo = d
                        }, Exception.Status);
                    }
                }
                catch (Exception Exception) {
                    try {
                        // Re-parses data. A rejected reply leaves again with status Success; text
                        // that does not parse reaches the fallback below.
                        LeaderBoardResultV4 a = SerializationHelper.Deserialize<LeaderBoardResultV4>(data, responseFormat);

                        throw new APIException<LeaderBoardResultV4>(a, WebExceptionStatus.Success);
                    }
                    catch (APIException) {
                        throw;
                    }
                    catch (Exception) {
                        // This case throws an ErrorResultV3 payload instead of a
                        // LeaderBoardResultV4, with the raw text in DebugInfo.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3 {
                            ResultCode = EnumResultCode.UnknownError,
                            DebugInfo = data
                        }, WebExceptionStatus.Success);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the Leaderboard/Page URL for the same query Page builds, including category,
        /// interval and pageindex. Nothing is sent.
        /// </summary>
        public String GetUrlForPage(LeaderBoardMoreRequestV3 req = null) {
            Query query = new Query();

            if (req != null) {
                // Keep this key list equal to Page's so the URL matches the request Page makes.
                query["category"] = format(req.Category);
                query["interval"] = format(req.Interval);
                query["pagesize"] = format(req.PageSize);
                query["pageindex"] = format(req.PageIndex);
                query["leaderboardversion"] = format(req.LeaderBoardVersion);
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

            Dictionary<String, String> parameters = api.AppendDefaultParameters(query);
            DataFormat responseFormat = DataFormat.Xml;
            bool responseCompressed = false;
            String tmp;

            if (parameters.TryGetValue("format", out tmp)) {
                try {
                    responseFormat = (DataFormat) Enum.Parse(typeof (DataFormat), tmp, true);
                }
                catch (ArgumentException Exception) {
                }
            }

            if (parameters.TryGetValue("compressed", out tmp)) {
                bool c;

                if (bool.TryParse(tmp, out c)) {
                    responseCompressed = c;
                }
            }

            // Built from query, so only keys set from req appear unless GetUrl adds others.
            return api.GetUrl("Leaderboard/Page", query);
        }

        /// <summary>
        /// Fetches Leaderboard/TopChart. The query adds category, subcategory and price keys;
        /// decoding and error handling are the same as in Overview and Page. Returns the result
        /// only on Success and throws APIException otherwise.
        /// </summary>
        public async Task<LeaderBoardResultV4> TopChart(LeaderBoardTopChartRequestV3 req = null) {
            Query query = new Query();

            if (req != null) {
                // Compared with Page, this list drops Category and Interval and adds the included
                // and excluded category lists, the included subcategory list and Price. Each key
                // is set unconditionally.
                query["pageindex"] = format(req.PageIndex);
                query["pagesize"] = format(req.PageSize);
                query["leaderboardversion"] = format(req.LeaderBoardVersion);
                query["includedappcategories"] = format(req.IncludedAppCategories);
                query["excludedappcategories"] = format(req.ExcludedAppCategories);
                query["includedappsubcategories"] = format(req.IncludedAppSubCategories);
                query["price"] = format(req.Price);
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

            // Format and compression come from this dictionary, while the fetch below sends query.
            Dictionary<String, String> parameters = api.AppendDefaultParameters(query);
            DataFormat responseFormat = DataFormat.Xml;
            bool responseCompressed = false;
            String tmp;

            // Case-insensitive; a missing, null or unknown value keeps Xml.
            if (parameters.TryGetValue("format", out tmp)) {
                try {
                    responseFormat = (DataFormat) Enum.Parse(typeof (DataFormat), tmp, true);
                }
                catch (ArgumentException Exception) {
                }
            }

            // Anything bool.TryParse rejects leaves compression off without an error.
            if (parameters.TryGetValue("compressed", out tmp)) {
                bool c;

                if (bool.TryParse(tmp, out c)) {
                    responseCompressed = c;
                }
            }

            Dictionary<string, string> requestHeaders = new Dictionary<string, string> {
                {"Content-Type", DataFormatHelper.ConvertToContentType(responseFormat)},
                {"Content-Encoding", responseCompressed ? "gzip" : (responseFormat == DataFormat.Binary ? "binary" : "UTF-8")}
            };

            // Example: format "Binary" with no compressed entry uses GetDataAsync and
            // DeserializeStream with compression off; format "xml" with compressed "false" uses
            // the string path.
            if (responseFormat == DataFormat.Binary || responseCompressed) {
                byte[] data = null;

                try {
                    data = await api.GetDataAsync("Leaderboard/TopChart", query);

                    // The bytes are parsed as requested; a mismatch throws and is handled by the
                    // general catch of this branch.
                    LeaderBoardResultV4 result = SerializationHelper.DeserializeStream<LeaderBoardResultV4>(new MemoryStream(data), responseFormat, responseCompressed);

                    // This throw is replaced by the APIException that this try's catch clauses
                    // raise.
                    if (result.ResultCode != EnumResultCode.Success) {
                        throw new APIException<LeaderBoardResultV4>(result, WebExceptionStatus.Success);
                    }

                    return result;
                }
                catch (WebException Exception) {
                    byte[] d = null;

                    try {
                        LeaderBoardResultV4 a = null;

                        if (Exception.Response != null) {
                            d = StreamHelper.ReadToEnd(Exception.Response.GetResponseStream(), false);
                            // The error body is decoded with the requested settings; if that
                            // fails, the fallback below gives UnknownError.
                            a = SerializationHelper.DeserializeStream<LeaderBoardResultV4>(new MemoryStream(d), responseFormat, responseCompressed);
                        }
                        else {
                            // No response at all gives NetworkError, paired with the WebException
                            // status.
                            a = new LeaderBoardResultV4() { ResultCode = EnumResultCode.NetworkError };
                        }

                        throw new APIException<LeaderBoardResultV4>(
                            a,
                            Exception.Status
                        );
                    }
                    catch (APIException) {
                        throw;
                    }
                    catch (Exception) {
                        // The WebException status and the error bytes are both dropped in this
                        // fallback.
                        throw new APIException<LeaderBoardResultV4>(new LeaderBoardResultV4 {
                            ResultCode = EnumResultCode.UnknownError
                        }, WebExceptionStatus.Success);
                    }
                }
                catch (Exception Exception) {
                    try {
                        // Handles non-Web failures and the rejected-result throw: data is parsed
                        // again, and a null or unparsable data ends in UnknownError below.
                        LeaderBoardResultV4 a = SerializationHelper.DeserializeStream<LeaderBoardResultV4>(new MemoryStream(data), responseFormat, responseCompressed);

                        throw new APIException<LeaderBoardResultV4>(a, WebExceptionStatus.Success);
                    }
                    catch (APIException) {
                        throw;
                    }
                    catch (Exception) {
                        throw new APIException<LeaderBoardResultV4>(new LeaderBoardResultV4 {
                            ResultCode = EnumResultCode.UnknownError
                        }, WebExceptionStatus.Success);
                    }
                }
            }
            else {
                // An empty start value means the last fallback's DebugInfo is non-null when
                // GetAsync fails.
                String data = String.Empty;

                try {
                    data = await api.GetAsync("Leaderboard/TopChart", query);
                    // Compression is always off on this path, so only the format drives parsing.
                    LeaderBoardResultV4 result = SerializationHelper.Deserialize<LeaderBoardResultV4>(data, responseFormat);

                    if (result.ResultCode != EnumResultCode.Success) {
                        // Parses the same text again before throwing it with status Success.
                        result = SerializationHelper.Deserialize<LeaderBoardResultV4>(data, responseFormat);

                        throw new APIException<LeaderBoardResultV4>(
                            result,
                            WebExceptionStatus.Success
                        );
                    }

                    return result;
                }
                catch (WebException Exception) {
                    String d = null;

                    try {
                        LeaderBoardResultV4 a = null;

                        if (Exception.Response != null) {
                            bool compressed = false;

                            // Decompression follows the error response's header; only an exact
                            // "gzip" matches.
                            if (Exception.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip") {
                                compressed = true;
                            }

                            // Decoded as UTF-8 regardless of the declared charset; disposing the
                            // reader closes the whole stream chain.
                            using(Stream pStrm = Exception.Response.GetResponseStream())
                            using(Stream sStrm = compressed ? new GZipStream(pStrm, CompressionMode.Decompress) : pStrm)
                            using(StreamReader reader = new StreamReader(sStrm, Encoding.UTF8)) {
                                d = reader.ReadToEnd();
                            }

                            // Parsed with the requested format; a parse exception goes to this
                            // handler's catch (Exception), a null result to the checks below.
                            a = SerializationHelper.Deserialize<LeaderBoardResultV4>(d, responseFormat);

                            if (a == null) {
                                HttpWebResponse resp = Exception.Response as HttpWebResponse;

                                // A 404 with an unparsable body is reported as Unknown. Other
                                // statuses are reported as UnknownError with the raw text
                                // kept.
                                if (resp != null && resp.StatusCode == HttpStatusCode.NotFound) {
                                    // A 404 with an unparsable body is reported with the
                                    // NetworkError code and no DebugInfo.
                                    a = new LeaderBoardResultV4() { ResultCode = EnumResultCode.NetworkError };
                                }
                                else {
                                    // Any other status keeps the raw text for diagnosis.
                                    a = new LeaderBoardResultV4() { ResultCode = EnumResultCode.UnknownError, DebugInfo = d };
                                }
                            }
                        }
                        else {
                            // A missing response gives NetworkError.
                            a = new LeaderBoardResultV4() { ResultCode = EnumResultCode.NetworkError };
                        }
                        
                        // Thrown with the WebException status in every case built above.
                        throw new APIException<LeaderBoardResultV4>(
                            a,
                            Exception.Status
                        );
                    }
                    catch (APIException) {
                        throw;
                    }
                    catch (Exception) {
                        // Keeps the WebException status and any text read; d is null if reading
                        // failed.
                        throw new APIException<LeaderBoardResultV4>(new LeaderBoardResultV4 {
                            ResultCode = EnumResultCode.UnknownError,
                            DebugInfo = d
                        }, Exception.Status);
                    }
                }
                catch (Exception Exception) {
                    try {
                        // A rejected reply parses again and leaves with status Success; an
                        // unparsable one falls through to the ErrorResultV3 fallback.
                        LeaderBoardResultV4 a = SerializationHelper.Deserialize<LeaderBoardResultV4>(data, responseFormat);

                        throw new APIException<LeaderBoardResultV4>(a, WebExceptionStatus.Success);
                    }
                    catch (APIException) {
                        throw;
                    }
                    catch (Exception) {
                        // The payload is an ErrorResultV3 holding the raw text, not a
                        // LeaderBoardResultV4.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3 {
                            ResultCode = EnumResultCode.UnknownError,
                            DebugInfo = data
                        }, WebExceptionStatus.Success);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the Leaderboard/TopChart URL for the same query TopChart builds. No request is
        /// sent, and a null req leaves the query empty.
        /// </summary>
        public String GetUrlForTopChart(LeaderBoardTopChartRequestV3 req = null) {
            Query query = new Query();

            if (req != null) {
                query["pageindex"] = format(req.PageIndex);
                query["pagesize"] = format(req.PageSize);
                query["leaderboardversion"] = format(req.LeaderBoardVersion);
                query["includedappcategories"] = format(req.IncludedAppCategories);
                query["excludedappcategories"] = format(req.ExcludedAppCategories);
                query["includedappsubcategories"] = format(req.IncludedAppSubCategories);
                query["price"] = format(req.Price);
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

            Dictionary<String, String> parameters = api.AppendDefaultParameters(query);
            DataFormat responseFormat = DataFormat.Xml;
            bool responseCompressed = false;
            String tmp;

            if (parameters.TryGetValue("format", out tmp)) {
                try {
                    responseFormat = (DataFormat) Enum.Parse(typeof (DataFormat), tmp, true);
                }
                catch (ArgumentException Exception) {
                }
            }

            if (parameters.TryGetValue("compressed", out tmp)) {
                bool c;

                if (bool.TryParse(tmp, out c)) {
                    responseCompressed = c;
                }
            }

            // Built from query; the key list above must match TopChart's for the URL to describe
            // the same request.
            return api.GetUrl("Leaderboard/TopChart", query);
        }

    }
}
