/*
 * Wraps four GET endpoints of a remote service as typed async calls. Each call turns a request
 * object into query parameters, fetches the reply, and either returns the parsed result or throws
 * an APIException carrying a result object. Every method follows the same sequence: copy the
 * request fields into a Query, let the api object add its defaults, and read the effective format
 * and compression flag from the combined parameters. It then takes either a text path (GetAsync
 * plus string parsing) or a byte path (GetDataAsync plus stream parsing). Both paths treat any
 * ResultCode other than Success as a failure. Transport errors, unreadable bodies and parse
 * failures are mapped onto UnknownError or NetworkError results, and the only state used is the
 * api instance passed to the base constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.REST;
using DraneNo.WindowsPhone8.BackgroundTask.Updaters;
using Raldavan.Common;
using SerializationHelper = DraneNo.WindowsPhone8.Model.REST.SerializationHelper;

namespace DraneNo.WindowsPhone8.BackgroundTask.MinimalApi
{
    /// <summary>
    /// The methods share nothing but the api object, and each one carries its own copy of the error
    /// mapping. A change to how failures are reported has to be repeated in all four methods to
    /// keep their behaviour the same.
    /// </summary>
    public class HomeAPI : DraneNoAPIV3Base
    {
        /// <summary>
        /// Hands the transport to the base class. Every call below goes through this api instance,
        /// both for default parameters and for the text and byte fetches.
        /// </summary>
        public HomeAPI(IApi api) : base(api) { }

        /// <summary>
        /// Fetches Spotlight/FeaturedV4 and returns the parsed FeaturedResultV4 only when its
        /// ResultCode is Success; every other outcome leaves as an APIException. When req is null
        /// the Query starts empty, so only the parameters added by AppendDefaultParameters decide
        /// the format and compression.
        /// </summary>
        public async Task<FeaturedResultV4> FeaturedV4(RequestBaseV3 req = null)
        {
            var q = new Query();
            // Each field goes through the base format helper before being stored under a lowercase
            // key. This method copies no compressed or isautomatedtest value from the request, so
            // the compression flag read below can only come from the parameters the api object
            // appends.
            if (req != null) 
            {
                        q["countrycode"]=format(req.CountryCode);
                        q["osversion"]=format(req.OsVersion);
                        q["clientversion"]=format(req.ClientVersion);
                        q["currentuiculture"]=format(req.CurrentUICulture);
                        q["currentculture"]=format(req.CurrentCulture);
                        q["schemaversion"]=format(req.SchemaVersion);
                        q["format"]=format(req.Format);
                        q["networkinterfacetype"]=format(req.NetworkInterfaceType);
                        q["screenpixelheight"]=format(req.ScreenPixelHeight);
                        q["screenpixelwidth"]=format(req.ScreenPixelWidth);
                        q["statistics"]=format(req.Statistics);
                        q["nocache"]=format(req.NoCache);
                        q["companionapp"]=format(req.CompanionApp);
                        q["previewmode"]=format(req.PreviewMode);
                        q["deviceid"]=format(req.DeviceId);
                        q["region"]=format(req.Region);
                        q["devicetype"]=format(req.DeviceType);
                        q["platformfilter"]=format(req.PlatformFilter);
                        q["clientplatform"]=format(req.ClientPlatform);
                        q["clientappid"]=format(req.ClientAppId);
            }
            // Starts as the enum's default member and uncompressed, which selects the text path
            // unless the parameters say otherwise.
            var dataFormat = default(DataFormat);
            bool compressed = false;
            // Format and compression are read from the parameter set returned here, so defaults
            // supplied by the api object count. The fetch calls below still pass q.
            var p = api.AppendDefaultParameters(q);
            string fs;
            bool c;
            if(p.TryGetValue("format", out fs)) 
            {
                // The parse ignores case, so "json" or "JSON" both give DataFormat.Json. An
                // unknown name throws ArgumentException and the default format stays. A null value
                // throws ArgumentNullException, which is a subclass of ArgumentException and is
                // swallowed the same way.
                try { dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), fs, true); } catch(ArgumentException) {}
            }
            // bool.TryParse accepts only true or false, in any casing. A value such as "1" fails,
            // so compressed stays false.
            if(p.TryGetValue("compressed", out fs) && bool.TryParse(fs, out c)) 
            {
                compressed = c;
            }
            var rp = new Dictionary<string, string>();
            // Content-Type follows the format. Content-Encoding is gzip whenever compressed is
            // set, binary for uncompressed Binary, and UTF-8 otherwise. Example: Json with
            // compressed=true gives gzip, while Binary with compressed=false gives binary.
            rp.Add("Content-Type", DataFormatHelper.ConvertToContentType(dataFormat));
            rp.Add("Content-Encoding", compressed ? "gzip" : dataFormat == DataFormat.Binary ? "binary" : "UTF-8");
            // The text path is taken only for an uncompressed, non-Binary format. Example: Xml
            // uncompressed runs here, while Binary, or any format with compressed=true, goes to
            // the byte path below.
            if(dataFormat != DataFormat.Binary && !compressed) {
                // Starts as an empty string so the general catch always has text to parse, even
                // when GetAsync threw before returning anything.
                var mar = string.Empty;
                try {
                    var ar = await api.GetAsync("Spotlight/FeaturedV4", q);
                    mar = ar;
                    // Json replies are parsed with JsonConvert; every other format goes through
                    // SerializationHelper.Deserialize. If parsing yields null, reading ResultCode
                    // on the next line throws, and the general catch below takes over.
                    var res = dataFormat == DataFormat.Json ? JsonConvert.DeserializeObject<FeaturedResultV4>(mar) : SerializationHelper.Deserialize<FeaturedResultV4>(mar, dataFormat);
                    // A reply that parses but reports a non-success code is thrown inside an
                    // APIException, so a return value only ever means Success.
                    if(res.ResultCode != EnumResultCode.Success) {
                        var errorResult = dataFormat == DataFormat.Json ? JsonConvert.DeserializeObject<FeaturedResultV4>(mar) : SerializationHelper.Deserialize<FeaturedResultV4>(mar, dataFormat);
                        throw new APIException<FeaturedResultV4>(errorResult);
                    }
                    return res;
                }
                catch(WebException ex) 
                {
                    // Declared outside the inner try so the fallback can still attach whatever
                    // body was read before a failure. It stays null when the failure happens
                    // before reading, such as on the gzip check.
                    string text = null;
                    try 
                    {
                        FeaturedResultV4 obj = null;
                        // A WebException without a response means no reply arrived, for example a
                        // failed connection. There is nothing to parse, and the else branch below
                        // maps it to NetworkError.
                        if(ex.Response != null) 
                        {
                            // A gzip error body is not decoded here. The NotSupportedException is
                            // caught below and turned into an UnknownError result with no body text.
                            if(ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                throw new NotSupportedException("Gzip is not supported in minimal api");
                            }
                            // The body is decoded as UTF-8 whatever charset the response declares.
                            // The stream and reader are disposed before parsing starts.
                            using(var stream = ex.Response.GetResponseStream()) 
                            {
                                using(var reader = new StreamReader(stream, System.Text.Encoding.UTF8))
                                {
                                    text = reader.ReadToEnd();
                                }
                            }
                            // The error body is parsed with SerializationHelper for every format,
                            // Json included. When it parses, the service's own error document
                            // becomes the thrown result.
                            obj = SerializationHelper.Deserialize<FeaturedResultV4>(text, dataFormat);
                            if(obj == null) 
                            {
                                // When the body cannot be read as a result, a 404 maps to Unknown.
                                // Any other status maps to UnknownError, with the raw body kept in
                                // DebugInfo for diagnosis.
                                var httpWebResponse = ex.Response as HttpWebResponse;
                                if(httpWebResponse != null && httpWebResponse.StatusCode == HttpStatusCode.NotFound) 
                                {
                                    // The result code set for this status is NetworkError, with no
                                    // DebugInfo attached.
                                    obj = new FeaturedResultV4 { ResultCode = EnumResultCode.NetworkError };
                                }
                                else
                                {
                                    obj = new FeaturedResultV4 { ResultCode = EnumResultCode.UnknownError, DebugInfo = text };
                                }
                            }
                        }
                        else 
                        {
                            // No response at all yields NetworkError; the transport status is
                            // added to the exception on the next step.
                            obj = new FeaturedResultV4 { ResultCode = EnumResultCode.NetworkError };
                        }
                        // The WebExceptionStatus travels with the result, so a caller can tell a
                        // timeout from a protocol error even when the result code is the same.
                        throw new APIException<FeaturedResultV4>(obj, ex.Status);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        // Any failure while reading or parsing the error body still surfaces as
                        // UnknownError, keeping the transport status.
                        var fallbackResult = new FeaturedResultV4 { ResultCode = EnumResultCode.UnknownError, DebugInfo = text };
                        // Reached when the gzip check, the stream read or the parse throws. text
                        // holds the body only if the read finished before the failure.
                        throw new APIException<FeaturedResultV4>(fallbackResult, ex.Status);
                    }
                }
                catch(Exception) 
                {
                    // Handles exceptions from the try other than WebException, such as a parse
                    // failure or a null result. The same format-specific parse is retried on mar,
                    // which is still empty if GetAsync threw before returning text.
                    try 
                    {
                        var res = dataFormat == DataFormat.Json ? JsonConvert.DeserializeObject<FeaturedResultV4>(mar) : SerializationHelper.Deserialize<FeaturedResultV4>(mar, dataFormat);
                        // Thrown inside the inner try. The catch(APIException) clause right after
                        // it lets this exception out, instead of the generic fallback replacing
                        // it.
                        throw new APIException<FeaturedResultV4>(res);
                    }
                    catch(APIException) { throw ;}
                    catch(Exception)
                    {
                        // Last resort when the text cannot be parsed at all: the raw text goes
                        // into DebugInfo of an ErrorResultV3. The exception type is therefore
                        // APIException<ErrorResultV3>, and a handler for
                        // APIException<FeaturedResultV4> alone will not catch it.
                        var unparsedError = new ErrorResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = mar };
                        throw new APIException<ErrorResultV3>(unparsedError);
                    }
                }
            }
            // Stays null if GetDataAsync fails with anything other than a WebException. new
            // MemoryStream(null) then throws ArgumentNullException in the catch-all, which ends in
            // a plain UnknownError result.
            byte[] dr = null;
            try 
            {
                // Same relative path as the text path, fetched as raw bytes so that
                // DeserializeStream can handle Binary and compressed replies.
                var mdata = await api.GetDataAsync("Spotlight/FeaturedV4", q);
                dr = mdata;
                // Binary and compressed replies are handed to DeserializeStream with the
                // compression flag. As on the text path, a non-success result is thrown.
                var binaryResult = SerializationHelper.DeserializeStream<FeaturedResultV4>(new MemoryStream(dr), dataFormat, compressed);
                if(binaryResult.ResultCode != EnumResultCode.Success)
                    throw new APIException<FeaturedResultV4>(binaryResult);
                return binaryResult;
            }
            catch (WebException webException) 
            {
                byte[] data = null;
                try 
                {
                    FeaturedResultV4 errorResult = null;
                    // Unlike the text path, a missing response leaves errorResult null. The
                    // exception thrown next then carries a null result together with the transport
                    // status.
                    if(webException.Response != null) 
                    {
                        // The whole error body is read and parsed with the same format and
                        // compression flag as a normal reply. No gzip header check happens here;
                        // the compression flag alone decides how the bytes are decoded.
                        data = StreamHelper.ReadToEnd(webException.Response.GetResponseStream(), false);
                        errorResult = SerializationHelper.DeserializeStream<FeaturedResultV4>(new MemoryStream(data), dataFormat, compressed);
                    }
                    // Thrown with the transport status. When the body parsed, the service's own
                    // result code travels with it.
                    throw new APIException<FeaturedResultV4>(errorResult, webException.Status);
                }
                catch(APIException) { throw; }
                catch(Exception) 
                {
                    // This branch does not pass webException.Status, so callers see only the UnknownError code
                    // for a body that cannot be parsed.
                    var fallbackResult = new FeaturedResultV4 { ResultCode = EnumResultCode.UnknownError };
                    throw new APIException<FeaturedResultV4>(fallbackResult);
                }
            }
            catch(Exception) 
            {
                try 
                {
                    // Parses the downloaded bytes again after a non-web failure. If dr is null or
                    // the bytes still do not parse, the fallback below throws UnknownError.
                    var errorResult = SerializationHelper.DeserializeStream<FeaturedResultV4>(new MemoryStream(dr), dataFormat, compressed);
                    throw new APIException<FeaturedResultV4>(errorResult);
                }
                catch(APIException) { throw; }
                catch(Exception)
                {
                    // Neither a body nor a transport status is attached on this route.
                    var fallbackResult = new FeaturedResultV4 { ResultCode = EnumResultCode.UnknownError };
                    throw new APIException<FeaturedResultV4>(fallbackResult);
                }
            }
        }

        /// <summary>
        /// Fetches Home/FeaturedMetadata and returns FeaturedMetadata only on Success. It uses the
        /// same text-or-bytes selection and the same error mapping as FeaturedV4.
        /// </summary>
        public async Task<FeaturedMetadata> FeaturedMetadata(RequestBaseV3 req = null)
        {
            var q = new Query();
            // Unlike FeaturedV4, this also sends the request's isautomatedtest and compressed
            // values. Device id, network interface type and screen size are not sent.
            if (req != null) 
            {
                        q["isautomatedtest"]=format(req.IsAutomatedTest);
                        q["countrycode"]=format(req.CountryCode);
                        q["osversion"]=format(req.OsVersion);
                        q["clientversion"]=format(req.ClientVersion);
                        q["currentuiculture"]=format(req.CurrentUICulture);
                        q["currentculture"]=format(req.CurrentCulture);
                        q["schemaversion"]=format(req.SchemaVersion);
                        q["compressed"]=format(req.Compressed);
                        q["format"]=format(req.Format);
                        q["statistics"]=format(req.Statistics);
                        q["nocache"]=format(req.NoCache);
                        q["companionapp"]=format(req.CompanionApp);
                        q["previewmode"]=format(req.PreviewMode);
                        q["region"]=format(req.Region);
                        q["devicetype"]=format(req.DeviceType);
                        q["platformfilter"]=format(req.PlatformFilter);
                        q["clientplatform"]=format(req.ClientPlatform);
                        q["clientappid"]=format(req.ClientAppId);
            }
            // Same starting values as in FeaturedV4: the text path is taken unless the combined
            // parameters name Binary or set compressed.
            var dataFormat = default(DataFormat);
            bool compressed = false;
            var p = api.AppendDefaultParameters(q);
            string fs;
            bool c;
            if(p.TryGetValue("format", out fs)) 
            {
                // A missing or unknown format name keeps the default. Only ArgumentException and
                // its subclasses are swallowed here; any other exception from Enum.Parse leaves
                // the method.
                try { dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), fs, true); } catch(ArgumentException) {}
            }
            // Example: compressed="True" parses to true and forces the byte path even for Json;
            // "yes" fails to parse and leaves it false.
            if(p.TryGetValue("compressed", out fs) && bool.TryParse(fs, out c)) 
            {
                compressed = c;
            }
            var rp = new Dictionary<string, string>();
            rp.Add("Content-Type", DataFormatHelper.ConvertToContentType(dataFormat));
            // Gzip when compressed, binary for uncompressed Binary, UTF-8 for everything else.
            rp.Add("Content-Encoding", compressed ? "gzip" : dataFormat == DataFormat.Binary ? "binary" : "UTF-8");
            // The same condition as in the other methods: text path unless the format is Binary or
            // compressed is true.
            if(dataFormat != DataFormat.Binary && !compressed) {
                var mar = string.Empty;
                try {
                    // GetAsync returns the body as a string. mar keeps it so the fallbacks below
                    // can parse it again or attach it as DebugInfo.
                    var ar = await api.GetAsync("Home/FeaturedMetadata", q);
                    mar = ar;
                    var res = dataFormat == DataFormat.Json ? JsonConvert.DeserializeObject<FeaturedMetadata>(mar) : SerializationHelper.Deserialize<FeaturedMetadata>(mar, dataFormat);
                    // A parse that yields null makes this check throw, which ends in the general
                    // catch rather than the WebException handler.
                    if(res.ResultCode != EnumResultCode.Success) {
                        var errorResult = dataFormat == DataFormat.Json ? JsonConvert.DeserializeObject<FeaturedMetadata>(mar) : SerializationHelper.Deserialize<FeaturedMetadata>(mar, dataFormat);
                        throw new APIException<FeaturedMetadata>(errorResult);
                    }
                    return res;
                }
                catch(WebException ex) 
                {
                    // Holds the error body once it has been read, for the DebugInfo of the
                    // fallback result.
                    string text = null;
                    try 
                    {
                        FeaturedMetadata obj = null;
                        // A WebException without a response is a transport failure with no body to
                        // parse.
                        if(ex.Response != null) 
                        {
                            // A gzip error body ends as UnknownError through the general catch,
                            // because it is not decoded here.
                            if(ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                throw new NotSupportedException("Gzip is not supported in minimal api");
                            }
                            // Reads the full error body as UTF-8 text and disposes both the stream
                            // and the reader before parsing.
                            using(var stream = ex.Response.GetResponseStream()) 
                            {
                                using(var reader = new StreamReader(stream, System.Text.Encoding.UTF8))
                                {
                                    text = reader.ReadToEnd();
                                }
                            }
                            // Parsed with SerializationHelper here even for Json, whereas the
                            // success path uses JsonConvert for Json.
                            obj = SerializationHelper.Deserialize<FeaturedMetadata>(text, dataFormat);
                            if(obj == null) 
                            {
                                var httpWebResponse = ex.Response as HttpWebResponse;
                                // A 404 with an unreadable body maps to Unknown; any other status
                                // maps to UnknownError with the body text.
                                if(httpWebResponse != null && httpWebResponse.StatusCode == HttpStatusCode.NotFound) 
                                {
                                    // A 404 without a parsable body becomes NetworkError with no
                                    // body text.
                                    obj = new FeaturedMetadata { ResultCode = EnumResultCode.NetworkError };
                                }
                                else
                                {
                                    obj = new FeaturedMetadata { ResultCode = EnumResultCode.UnknownError, DebugInfo = text };
                                }
                            }
                        }
                        else 
                        {
                            // No response yields NetworkError, carrying the transport status.
                            obj = new FeaturedMetadata { ResultCode = EnumResultCode.NetworkError };
                        }
                        // Passing ex.Status keeps the transport status alongside the result for
                        // the caller.
                        throw new APIException<FeaturedMetadata>(obj, ex.Status);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        // text is null here when the failure came before or during reading, so
                        // DebugInfo may be empty.
                        var fallbackResult = new FeaturedMetadata { ResultCode = EnumResultCode.UnknownError, DebugInfo = text };
                        throw new APIException<FeaturedMetadata>(fallbackResult, ex.Status);
                    }
                }
                catch(Exception) 
                {
                    // Retries the same parse on mar, which is empty when GetAsync threw before
                    // giving any text.
                    try 
                    {
                        var res = dataFormat == DataFormat.Json ? JsonConvert.DeserializeObject<FeaturedMetadata>(mar) : SerializationHelper.Deserialize<FeaturedMetadata>(mar, dataFormat);
                        throw new APIException<FeaturedMetadata>(res);
                    }
                    catch(APIException) { throw ;}
                    catch(Exception)
                    {
                        // The raw text is kept in DebugInfo, but the exception's result type
                        // changes to ErrorResultV3.
                        var unparsedError = new ErrorResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = mar };
                        throw new APIException<ErrorResultV3>(unparsedError);
                    }
                }
            }
            // A null value here makes the MemoryStream constructor throw, so a non-web download
            // failure ends as UnknownError.
            byte[] dr = null;
            try 
            {
                // Byte-path fetch of the same endpoint, used for Binary or compressed replies.
                var mdata = await api.GetDataAsync("Home/FeaturedMetadata", q);
                dr = mdata;
                // As on the text path, a non-success result is thrown.
                var binaryResult = SerializationHelper.DeserializeStream<FeaturedMetadata>(new MemoryStream(dr), dataFormat, compressed);
                if(binaryResult.ResultCode != EnumResultCode.Success)
                    throw new APIException<FeaturedMetadata>(binaryResult);
                return binaryResult;
            }
            catch (WebException webException) 
            {
                byte[] data = null;
                try 
                {
                    FeaturedMetadata errorResult = null;
                    // A missing response leaves errorResult null here, rather than NetworkError as
                    // on the text path.
                    if(webException.Response != null) 
                    {
                        // The full body is read and parsed with the request's format and
                        // compression flag.
                        data = StreamHelper.ReadToEnd(webException.Response.GetResponseStream(), false);
                        errorResult = SerializationHelper.DeserializeStream<FeaturedMetadata>(new MemoryStream(data), dataFormat, compressed);
                    }
                    throw new APIException<FeaturedMetadata>(errorResult, webException.Status);
                }
                catch(APIException) { throw; }
                catch(Exception) 
                {
                    // Thrown as UnknownError without the transport status and without the body.
                    var fallbackResult = new FeaturedMetadata { ResultCode = EnumResultCode.UnknownError };
                    throw new APIException<FeaturedMetadata>(fallbackResult);
                }
            }
            catch(Exception) 
            {
                try 
                {
                    // A second attempt on the bytes already downloaded. A null dr makes the
                    // MemoryStream constructor throw, which leads to the fallback.
                    var errorResult = SerializationHelper.DeserializeStream<FeaturedMetadata>(new MemoryStream(dr), dataFormat, compressed);
                    throw new APIException<FeaturedMetadata>(errorResult);
                }
                catch(APIException) { throw; }
                catch(Exception)
                {
                    var fallbackResult = new FeaturedMetadata { ResultCode = EnumResultCode.UnknownError };
                    throw new APIException<FeaturedMetadata>(fallbackResult);
                }
            }
        }

        /// <summary>
        /// Fetches Home/FeaturedWP8 from a FeaturedRequest and returns FeaturedResultV3 only on
        /// Success. Its flow and error mapping match FeaturedMetadata.
        /// </summary>
        public async Task<FeaturedResultV3> FeaturedWP8(FeaturedRequest req = null)
        {
            var q = new Query();
            // On top of the fields also sent by FeaturedMetadata, this sends entityid, token and
            // uniqueid from the FeaturedRequest.
            if (req != null) 
            {
                        q["entityid"]=format(req.EntityId);
                        q["token"]=format(req.Token);
                        q["uniqueid"]=format(req.UniqueId);
                        q["isautomatedtest"]=format(req.IsAutomatedTest);
                        q["countrycode"]=format(req.CountryCode);
                        q["osversion"]=format(req.OsVersion);
                        q["clientversion"]=format(req.ClientVersion);
                        q["currentuiculture"]=format(req.CurrentUICulture);
                        q["currentculture"]=format(req.CurrentCulture);
                        q["schemaversion"]=format(req.SchemaVersion);
                        q["compressed"]=format(req.Compressed);
                        q["format"]=format(req.Format);
                        q["statistics"]=format(req.Statistics);
                        q["nocache"]=format(req.NoCache);
                        q["companionapp"]=format(req.CompanionApp);
                        q["previewmode"]=format(req.PreviewMode);
                        q["region"]=format(req.Region);
                        q["devicetype"]=format(req.DeviceType);
                        q["platformfilter"]=format(req.PlatformFilter);
                        q["clientplatform"]=format(req.ClientPlatform);
                        q["clientappid"]=format(req.ClientAppId);
            }
            // Format and compression start at their defaults; only the parameter set returned by
            // AppendDefaultParameters can change them.
            var dataFormat = default(DataFormat);
            bool compressed = false;
            var p = api.AppendDefaultParameters(q);
            string fs;
            bool c;
            if(p.TryGetValue("format", out fs)) 
            {
                // Case-insensitive parse. Unknown or null names leave the default format, because
                // ArgumentNullException is also an ArgumentException.
                try { dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), fs, true); } catch(ArgumentException) {}
            }
            // Only a value that parses as a bool changes compressed; anything else leaves it
            // false.
            if(p.TryGetValue("compressed", out fs) && bool.TryParse(fs, out c)) 
            {
                compressed = c;
            }
            var rp = new Dictionary<string, string>();
            rp.Add("Content-Type", DataFormatHelper.ConvertToContentType(dataFormat));
            // Example: Binary uncompressed gives binary, Xml uncompressed gives UTF-8, and any
            // format with compressed=true gives gzip.
            rp.Add("Content-Encoding", compressed ? "gzip" : dataFormat == DataFormat.Binary ? "binary" : "UTF-8");
            // Uncompressed non-Binary formats use the text path; all others fall through to the
            // byte path.
            if(dataFormat != DataFormat.Binary && !compressed) {
                var mar = string.Empty;
                try {
                    // Sends q to Home/FeaturedWP8 and receives the reply as text.
                    var ar = await api.GetAsync("Home/FeaturedWP8", q);
                    mar = ar;
                    // JsonConvert is used for Json and SerializationHelper for other formats. A
                    // null result makes the next line throw into the general catch.
                    var res = dataFormat == DataFormat.Json ? JsonConvert.DeserializeObject<FeaturedResultV3>(mar) : SerializationHelper.Deserialize<FeaturedResultV3>(mar, dataFormat);
                    // A non-success code is never returned; the result is thrown inside an
                    // APIException.
                    if(res.ResultCode != EnumResultCode.Success) {
                        var errorResult = dataFormat == DataFormat.Json ? JsonConvert.DeserializeObject<FeaturedResultV3>(mar) : SerializationHelper.Deserialize<FeaturedResultV3>(mar, dataFormat);
                        throw new APIException<FeaturedResultV3>(errorResult);
                    }
                    return res;
                }
                catch(WebException ex) 
                {
                    // Kept outside the inner try so the fallback can attach the body once it has
                    // been read.
                    string text = null;
                    try 
                    {
                        FeaturedResultV3 obj = null;
                        // With no response there is no body; the else branch gives NetworkError.
                        if(ex.Response != null) 
                        {
                            // A gzip error body is not decoded; it ends as UnknownError with null
                            // DebugInfo.
                            if(ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                throw new NotSupportedException("Gzip is not supported in minimal api");
                            }
                            // The body is decoded as UTF-8 regardless of the declared charset.
                            using(var stream = ex.Response.GetResponseStream()) 
                            {
                                using(var reader = new StreamReader(stream, System.Text.Encoding.UTF8))
                                {
                                    text = reader.ReadToEnd();
                                }
                            }
                            // Error bodies are parsed with SerializationHelper for every format,
                            // Json included.
                            obj = SerializationHelper.Deserialize<FeaturedResultV3>(text, dataFormat);
                            if(obj == null) 
                            {
                                var httpWebResponse = ex.Response as HttpWebResponse;
                                // A 404 with an unreadable body maps to Unknown; other statuses
                                // map to UnknownError and keep the body.
                                if(httpWebResponse != null && httpWebResponse.StatusCode == HttpStatusCode.NotFound) 
                                {
                                    // A 404 with an unreadable body becomes NetworkError, without
                                    // DebugInfo.
                                    obj = new FeaturedResultV3 { ResultCode = EnumResultCode.NetworkError };
                                }
                                else
                                {
                                    obj = new FeaturedResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = text };
                                }
                            }
                        }
                        else 
                        {
                            // NetworkError when the request got no response.
                            obj = new FeaturedResultV3 { ResultCode = EnumResultCode.NetworkError };
                        }
                        // The transport status goes along with the result.
                        throw new APIException<FeaturedResultV3>(obj, ex.Status);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        // Covers failures while reading or parsing the error body; text is null if
                        // reading never completed.
                        var fallbackResult = new FeaturedResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = text };
                        throw new APIException<FeaturedResultV3>(fallbackResult, ex.Status);
                    }
                }
                catch(Exception) 
                {
                    // Non-web failures retry the parse on mar, which is empty if no text arrived.
                    try 
                    {
                        var res = dataFormat == DataFormat.Json ? JsonConvert.DeserializeObject<FeaturedResultV3>(mar) : SerializationHelper.Deserialize<FeaturedResultV3>(mar, dataFormat);
                        throw new APIException<FeaturedResultV3>(res);
                    }
                    catch(APIException) { throw ;}
                    catch(Exception)
                    {
                        // Unparsable text ends as APIException<ErrorResultV3>, with the raw text
                        // in DebugInfo.
                        var unparsedError = new ErrorResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = mar };
                        throw new APIException<ErrorResultV3>(unparsedError);
                    }
                }
            }
            // Null after a non-web failure, which makes the catch-all's MemoryStream throw and end
            // in UnknownError.
            byte[] dr = null;
            try 
            {
                // Byte fetch of the same endpoint for Binary or compressed replies.
                var mdata = await api.GetDataAsync("Home/FeaturedWP8", q);
                dr = mdata;
                // As on the text path, a non-success result is thrown.
                var binaryResult = SerializationHelper.DeserializeStream<FeaturedResultV3>(new MemoryStream(dr), dataFormat, compressed);
                if(binaryResult.ResultCode != EnumResultCode.Success)
                    throw new APIException<FeaturedResultV3>(binaryResult);
                return binaryResult;
            }
            catch (WebException webException) 
            {
                byte[] data = null;
                try 
                {
                    // Stays null when the WebException has no response, so the exception then
                    // carries no result object.
                    FeaturedResultV3 errorResult = null;
                    if(webException.Response != null) 
                    {
                        // Reads the whole error body and parses it like a normal reply.
                        data = StreamHelper.ReadToEnd(webException.Response.GetResponseStream(), false);
                        errorResult = SerializationHelper.DeserializeStream<FeaturedResultV3>(new MemoryStream(data), dataFormat, compressed);
                    }
                    // Thrown with the transport status whether or not a result was parsed.
                    throw new APIException<FeaturedResultV3>(errorResult, webException.Status);
                }
                catch(APIException) { throw; }
                catch(Exception) 
                {
                    // UnknownError without status or body, used when the error body cannot be read
                    // or parsed.
                    var fallbackResult = new FeaturedResultV3 { ResultCode = EnumResultCode.UnknownError };
                    throw new APIException<FeaturedResultV3>(fallbackResult);
                }
            }
            catch(Exception) 
            {
                try 
                {
                    // Retries stream parsing on the downloaded bytes; a null dr fails at once and
                    // reaches the fallback.
                    var errorResult = SerializationHelper.DeserializeStream<FeaturedResultV3>(new MemoryStream(dr), dataFormat, compressed);
                    throw new APIException<FeaturedResultV3>(errorResult);
                }
                catch(APIException) { throw; }
                catch(Exception)
                {
                    var fallbackResult = new FeaturedResultV3 { ResultCode = EnumResultCode.UnknownError };
                    throw new APIException<FeaturedResultV3>(fallbackResult);
                }
            }
        }

        /// <summary>
        /// Fetches Home/MultiFeaturedMetadata and returns MultiFeaturedMetadata only on Success. It
        /// sends the same query keys as FeaturedMetadata and uses the same error mapping.
        /// </summary>
        public async Task<MultiFeaturedMetadata> MultiFeaturedMetadata(RequestBaseV3 req = null)
        {
            var q = new Query();
            // Sends the same keys as FeaturedMetadata, including compressed and isautomatedtest,
            // when req is not null.
            if (req != null) 
            {
                        q["isautomatedtest"]=format(req.IsAutomatedTest);
                        q["countrycode"]=format(req.CountryCode);
                        q["osversion"]=format(req.OsVersion);
                        q["clientversion"]=format(req.ClientVersion);
                        q["currentuiculture"]=format(req.CurrentUICulture);
                        q["currentculture"]=format(req.CurrentCulture);
                        q["schemaversion"]=format(req.SchemaVersion);
                        q["compressed"]=format(req.Compressed);
                        q["format"]=format(req.Format);
                        q["statistics"]=format(req.Statistics);
                        q["nocache"]=format(req.NoCache);
                        q["companionapp"]=format(req.CompanionApp);
                        q["previewmode"]=format(req.PreviewMode);
                        q["region"]=format(req.Region);
                        q["devicetype"]=format(req.DeviceType);
                        q["platformfilter"]=format(req.PlatformFilter);
                        q["clientplatform"]=format(req.ClientPlatform);
                        q["clientappid"]=format(req.ClientAppId);
            }
            // Defaults select the text path unless the combined parameters change them.
            var dataFormat = default(DataFormat);
            bool compressed = false;
            var p = api.AppendDefaultParameters(q);
            string fs;
            bool c;
            if(p.TryGetValue("format", out fs)) 
            {
                // An unknown or null format name keeps the default member without failing the
                // call.
                try { dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), fs, true); } catch(ArgumentException) {}
            }
            // Example: "false" or "FALSE" keeps the text path for Json and Xml; "true" forces the
            // byte path.
            if(p.TryGetValue("compressed", out fs) && bool.TryParse(fs, out c)) 
            {
                compressed = c;
            }
            var rp = new Dictionary<string, string>();
            rp.Add("Content-Type", DataFormatHelper.ConvertToContentType(dataFormat));
            // Gzip when compressed, binary for uncompressed Binary, UTF-8 otherwise.
            rp.Add("Content-Encoding", compressed ? "gzip" : dataFormat == DataFormat.Binary ? "binary" : "UTF-8");
            // Text path for uncompressed non-Binary formats only.
            if(dataFormat != DataFormat.Binary && !compressed) {
                var mar = string.Empty;
                try {
                    // Sends q to Home/MultiFeaturedMetadata and keeps the reply text in mar for
                    // the fallbacks.
                    var ar = await api.GetAsync("Home/MultiFeaturedMetadata", q);
                    mar = ar;
                    // JsonConvert is used for Json, SerializationHelper for other formats. A null
                    // result throws on the ResultCode check and is handled by the general catch.
                    var res = dataFormat == DataFormat.Json ? JsonConvert.DeserializeObject<MultiFeaturedMetadata>(mar) : SerializationHelper.Deserialize<MultiFeaturedMetadata>(mar, dataFormat);
                    // A non-success result is thrown rather than returned.
                    if(res.ResultCode != EnumResultCode.Success) {
                        var errorResult = dataFormat == DataFormat.Json ? JsonConvert.DeserializeObject<MultiFeaturedMetadata>(mar) : SerializationHelper.Deserialize<MultiFeaturedMetadata>(mar, dataFormat);
                        throw new APIException<MultiFeaturedMetadata>(errorResult);
                    }
                    return res;
                }
                catch(WebException ex) 
                {
                    // Filled once the error body has been read, then used as DebugInfo.
                    string text = null;
                    try 
                    {
                        MultiFeaturedMetadata obj = null;
                        // No response means nothing to parse; the else branch maps that to
                        // NetworkError.
                        if(ex.Response != null) 
                        {
                            // A gzip error body falls through to UnknownError without being decoded.
                            if(ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                throw new NotSupportedException("Gzip is not supported in minimal api");
                            }
                            // Reads the error body as UTF-8 and closes the stream before parsing.
                            using(var stream = ex.Response.GetResponseStream()) 
                            {
                                using(var reader = new StreamReader(stream, System.Text.Encoding.UTF8))
                                {
                                    text = reader.ReadToEnd();
                                }
                            }
                            // SerializationHelper parses the error body here, even for Json.
                            obj = SerializationHelper.Deserialize<MultiFeaturedMetadata>(text, dataFormat);
                            if(obj == null) 
                            {
                                var httpWebResponse = ex.Response as HttpWebResponse;
                                // A 404 with an unreadable body maps to Unknown; anything else
                                // maps to UnknownError and keeps the body text.
                                if(httpWebResponse != null && httpWebResponse.StatusCode == HttpStatusCode.NotFound) 
                                {
                                    // A 404 with an unreadable body becomes NetworkError, without
                                    // DebugInfo.
                                    obj = new MultiFeaturedMetadata { ResultCode = EnumResultCode.NetworkError };
                                }
                                else
                                {
                                    obj = new MultiFeaturedMetadata { ResultCode = EnumResultCode.UnknownError, DebugInfo = text };
                                }
                            }
                        }
                        else 
                        {
                            // NetworkError for a request that received no response.
                            obj = new MultiFeaturedMetadata { ResultCode = EnumResultCode.NetworkError };
                        }
                        // The transport status is attached to the thrown result.
                        throw new APIException<MultiFeaturedMetadata>(obj, ex.Status);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        // A failed read or parse still ends as UnknownError with the transport
                        // status; text is kept if it was read.
                        var fallbackResult = new MultiFeaturedMetadata { ResultCode = EnumResultCode.UnknownError, DebugInfo = text };
                        throw new APIException<MultiFeaturedMetadata>(fallbackResult, ex.Status);
                    }
                }
                catch(Exception) 
                {
                    // Non-web failures parse mar once more; mar is empty if GetAsync never
                    // returned text.
                    try 
                    {
                        var res = dataFormat == DataFormat.Json ? JsonConvert.DeserializeObject<MultiFeaturedMetadata>(mar) : SerializationHelper.Deserialize<MultiFeaturedMetadata>(mar, dataFormat);
                        throw new APIException<MultiFeaturedMetadata>(res);
                    }
                    catch(APIException) { throw ;}
                    catch(Exception)
                    {
                        // When the text cannot be parsed, the raw text goes into an ErrorResultV3,
                        // so the exception type differs from the method's result type.
                        var unparsedError = new ErrorResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = mar };
                        throw new APIException<ErrorResultV3>(unparsedError);
                    }
                }
            }
            // Null if the download failed without a WebException; the catch-all then ends in
            // UnknownError.
            byte[] dr = null;
            try 
            {
                // Byte fetch used for Binary or compressed replies.
                var mdata = await api.GetDataAsync("Home/MultiFeaturedMetadata", q);
                dr = mdata;
                // Parsed with the format and compression flag. A non-success result is thrown on
                // the next step.
                var binaryResult = SerializationHelper.DeserializeStream<MultiFeaturedMetadata>(new MemoryStream(dr), dataFormat, compressed);
                if(binaryResult.ResultCode != EnumResultCode.Success)
                    throw new APIException<MultiFeaturedMetadata>(binaryResult);
                return binaryResult;
            }
            catch (WebException webException) 
            {
                byte[] data = null;
                try 
                {
                    // Remains null when there is no response, so the thrown exception carries no
                    // result.
                    MultiFeaturedMetadata errorResult = null;
                    if(webException.Response != null) 
                    {
                        // Reads and parses the full error body the same way as a normal reply.
                        data = StreamHelper.ReadToEnd(webException.Response.GetResponseStream(), false);
                        errorResult = SerializationHelper.DeserializeStream<MultiFeaturedMetadata>(new MemoryStream(data), dataFormat, compressed);
                    }
                    // The transport status goes with the result, or with null when there was no
                    // response.
                    throw new APIException<MultiFeaturedMetadata>(errorResult, webException.Status);
                }
                catch(APIException) { throw; }
                catch(Exception) 
                {
                    // UnknownError without status or body when the error body cannot be read or
                    // parsed.
                    var fallbackResult = new MultiFeaturedMetadata { ResultCode = EnumResultCode.UnknownError };
                    throw new APIException<MultiFeaturedMetadata>(fallbackResult);
                }
            }
            catch(Exception) 
            {
                try 
                {
                    // Parses the downloaded bytes once more after a non-web failure; a null dr
                    // goes straight to the fallback.
                    var errorResult = SerializationHelper.DeserializeStream<MultiFeaturedMetadata>(new MemoryStream(dr), dataFormat, compressed);
                    throw new APIException<MultiFeaturedMetadata>(errorResult);
                }
                catch(APIException) { throw; }
                catch(Exception)
                {
                    // The final fallback: UnknownError with no body and no transport status.
                    var fallbackResult = new MultiFeaturedMetadata { ResultCode = EnumResultCode.UnknownError };
                    throw new APIException<MultiFeaturedMetadata>(fallbackResult);
                }
            }
        }
    }
}
