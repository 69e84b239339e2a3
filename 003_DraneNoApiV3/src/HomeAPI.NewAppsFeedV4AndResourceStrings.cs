/*
 * Calls two Home endpoints. GetNewAppsFeed builds a query from the request object and reads the
 * reply format and compression from the parameters returned by api.AppendDefaultParameters. Binary
 * or compressed replies are decoded from bytes and all other replies from text. Every failure or
 * non-success result code surfaces as an APIException that carries a result object and a
 * WebExceptionStatus. GetResourceStrings builds a country query the same way, sends it and returns
 * nothing from the reply.
 */
using System;
using System.Linq;
using System.Net;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Raldavan.Common;
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.REST;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using System.IO;
using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
using DataFormatHelper = DraneNo.WindowsPhone8.Model.REST.DataFormatHelper;

namespace DraneNo.ApiV3
{
    public partial class HomeAPI : DraneNoAPIV3Base
    {
        /// <summary>
        /// Returns the decoded feed only when its ResultCode is Success and throws APIException in
        /// every other outcome, so callers never receive a failed feed as a return value.
        /// </summary>
        public async Task<NewAppsFeedV4> GetNewAppsFeed(UserFeedRequestV3 req)
        {
            // build query
            Query q = new Query();
            // With a null request no request-specific keys are set, and only what
            // AppendDefaultParameters adds is sent.
            if (req != null)
            {
                q["pageindex"] = format(req.PageIndex);
                q["pagesize"] = format(req.PageSize);
                q["userid"] = format(req.UserId);
                q["querytoken"] = format(req.QueryToken);
                q["continuationtoken"] = format(req.ContinuationToken);
                q["pregenerated"] = format(req.Pregenerated);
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

            // Xml stays the format unless the parameters hold a "format" value that Enum.Parse
            // accepts.
            DataFormat localFormat = DataFormat.Xml;
            bool isCompressed = false;

            // Format and compression are read from this returned dictionary, not from q, so values
            // it supplies decide how the reply is decoded.
            Dictionary<string, string> resultParameters = api.AppendDefaultParameters(q);
            string value;
            if (resultParameters.TryGetValue("format", out value))
            {
                try
                {
                    // Parsing ignores case, so "binary" and "Binary" both select
                    // DataFormat.Binary, and an unknown name raises ArgumentException, which
                    // leaves Xml in place.
                    localFormat = (DataFormat) Enum.Parse(typeof (DataFormat), value, true);
                }
                catch (ArgumentException)
                {
                }
            }

            bool compressed;
            // A missing or unparsable "compressed" value, such as "yes", leaves isCompressed
            // false.
            if (resultParameters.TryGetValue("compressed", out value) && Boolean.TryParse(value, out compressed))
                isCompressed = compressed;

            // Pass content type and encoding along with request:
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Content-Type", DataFormatHelper.ConvertToContentType(localFormat));
            // Compression takes priority: with compressed true the encoding is gzip for any
            // format. Binary without compression gives "binary", and every other case gives
            // "UTF-8".
            headers.Add("Content-Encoding", isCompressed ? "gzip" : localFormat == DataFormat.Binary ? "binary" : "UTF-8");

            // Binary or gzip replies are read as raw bytes, since decoding them as a string
            // would corrupt the payload; only plain text formats take the string path below.
            if (localFormat == DataFormat.Binary || isCompressed)
            {
                byte[] data = null;
                try
                {
                    // query
                    data = await api.GetDataAsync("Home/NewAppsFeedGrouped", q);
                    // unwrap result, which may be compressed
                    NewAppsFeedV4 feed = SerializationHelper.DeserializeStream<NewAppsFeedV4>(new MemoryStream(data), localFormat, isCompressed);
                    // This APIException is raised inside the try, so the generic catch below takes
                    // it, decodes data a second time and throws a new APIException with status
                    // Success.
                    if (feed.ResultCode != EnumResultCode.Success)
                        throw new APIException<NewAppsFeedV4>(feed, WebExceptionStatus.Success);
                    return feed;
                }
                catch (WebException wex)
                {
                    try
                    {
                        NewAppsFeedV4 res = null;
                        // With a response present, the error body is decoded with the same format
                        // and compression flags as a successful reply.
                        if (wex.Response != null)
                        {
                            data = StreamHelper.ReadToEnd(wex.Response.GetResponseStream(), false);
                            res = SerializationHelper.DeserializeStream<NewAppsFeedV4>(new MemoryStream(data), localFormat, isCompressed);
                        }
                        else
                        {
                            // No response object means nothing could be read, so the result is
                            // reported as NetworkError.
                            res = new NewAppsFeedV4() { ResultCode = EnumResultCode.NetworkError };
                        }

                        // The status is taken from the WebException, which lets callers tell
                        // transport failures apart from server-reported errors.
                        throw new APIException<NewAppsFeedV4>(res, wex.Status);
                    }
                    catch (APIException)
                    {
                        // Rethrow so the APIException built just above is not swallowed by the
                        // generic catch and replaced with a UnknownError.
                        throw;
                    }
                    catch (Exception)
                    {
                        // Any failure while reading or decoding the error body becomes a
                        // UnknownError result, reported with status Success rather than the
                        // web status.
                        throw new APIException<NewAppsFeedV4>(new NewAppsFeedV4() { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // If the request itself threw, data is still null here, so the
                        // MemoryStream constructor throws and the inner catch turns it into a
                        // UnknownError result.
                        NewAppsFeedV4 res = SerializationHelper.DeserializeStream<NewAppsFeedV4>(new MemoryStream(data), localFormat, isCompressed);
                        throw new APIException<NewAppsFeedV4>(res, WebExceptionStatus.Success);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<NewAppsFeedV4>(new NewAppsFeedV4() { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
                    }
                }
            }
            else
            {
                string s = String.Empty;
                try
                {
                    // query the api
                    s = await api.GetAsync("Home/NewAppsFeedGrouped", q);
                    // build the result object
                    NewAppsFeedV4 feed = SerializationHelper.Deserialize<NewAppsFeedV4>(s, localFormat);
                    // A reply that parses but reports a failure code is turned into an exception
                    // here.
                    if (feed.ResultCode != EnumResultCode.Success)
                    {
                        NewAppsFeedV4 res = SerializationHelper.Deserialize<NewAppsFeedV4>(s, localFormat);
                        // This exception is caught by the generic catch below, which parses s
                        // again and rethrows it with status Success.
                        throw new APIException<NewAppsFeedV4>(res);
                    }

                    return feed;
                }
                catch (WebException wex)
                {
                    // Clearing s makes the UnknownError fallbacks below carry either the error
                    // body text or null as DebugInfo, never the earlier reply.
                    s = null;
                    // try to serialize result from web exception response stream
                    try
                    {
                        NewAppsFeedV4 res;
                        if (wex.Response != null)
                        {
                            bool bGzip = false;

                            // The error body is decompressed only when the response itself
                            // declares gzip, whatever the request's compressed flag says.
                            if (wex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                bGzip = true;
                            }

                            using (Stream rs = wex.Response.GetResponseStream())
                            {
                                // A null resource in a using statement is allowed, so the non-gzip
                                // path simply disposes nothing here.
                                using (GZipStream decompressionStream = (bGzip ? new GZipStream(rs, CompressionMode.Decompress) : null))
                                {
                                    using (StreamReader rd = new StreamReader(bGzip ? decompressionStream : rs, Encoding.UTF8))
                                    {
                                        s = rd.ReadToEnd();
                                    }
                                }
                            }

                            // A null result is treated as an unparsable body and mapped below by
                            // HTTP status.
                            res = SerializationHelper.Deserialize<NewAppsFeedV4>(s, localFormat);
                            // if serialization failed it may be just an http error that the server failed to handle (404's tend to have no response stream)
                            if (res == null)
                            {
                                HttpWebResponse hwr = wex.Response as HttpWebResponse;
                              
                                // For example, a 404 whose body does not parse becomes
                                // NetworkError, while a 500 with unparsable text becomes
                                // UnknownError with that text in DebugInfo.
                                if (hwr != null && hwr.StatusCode == HttpStatusCode.NotFound) {
                                    res = new NewAppsFeedV4() { ResultCode = EnumResultCode.NetworkError};
                                }
                                else {
                                    res = new NewAppsFeedV4() { ResultCode = EnumResultCode.UnknownError, DebugInfo = s };
                                }
                            }
                        }
                        else
                        {
                            // No response at all (for example a connection failure) is also
                            // reported as NetworkError, paired with the WebException status.
                            res = new NewAppsFeedV4() { ResultCode = EnumResultCode.NetworkError};
                        }

                        throw new APIException<NewAppsFeedV4>(res, wex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<NewAppsFeedV4>(new NewAppsFeedV4() { ResultCode = EnumResultCode.UnknownError, DebugInfo = s }, wex.Status);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // Here s holds the reply text when the request itself succeeded, for
                        // example after the non-success exception thrown above, so the same result
                        // is rethrown with status Success.
                        NewAppsFeedV4 res = SerializationHelper.Deserialize<NewAppsFeedV4>(s, localFormat);
                        throw new APIException<NewAppsFeedV4>(res, WebExceptionStatus.Success);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // When even that parse fails, the fallback is an APIException over an
                        // ErrorResultV3 holding the raw reply text as DebugInfo.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3() { ResultCode = EnumResultCode.UnknownError, DebugInfo = s }, WebExceptionStatus.Success);
                    }
                }
            }
        }
        /// <summary>
        /// Sends the resource string request and awaits it; any exception from GetAsync reaches the
        /// caller unchanged, since nothing here catches it.
        /// </summary>
        public async Task GetResourceStrings(string country)
        {
            Query q = new Query();
            // A null country leaves the key out of the query rather than sending an empty value.
            if (country != null)
            {               
                q["country"] = format(country);
            }
            DataFormat localFormat = DataFormat.Xml;
            bool isCompressed = false;
            // add defaults
            Dictionary<string, string> resultParameters = api.AppendDefaultParameters(q);
            string value;
            if (resultParameters.TryGetValue("format", out value))
            {
                try
                {
                    // As in GetNewAppsFeed, an unrecognised format name is ignored and Xml
                    // remains.
                    localFormat = (DataFormat)Enum.Parse(typeof(DataFormat), value, true);
                }
                catch (ArgumentException)
                {
                }
            }

            if (resultParameters.TryGetValue("compressed", out value))
            {
                bool compressed;
                if (Boolean.TryParse(value, out compressed))
                    isCompressed = compressed;
            }

            // The reply text is awaited but not returned or stored, so callers only learn whether
            // the request completed without throwing.
            await api.GetAsync("Home/ResourceStrings", q);
        }
    }
}
