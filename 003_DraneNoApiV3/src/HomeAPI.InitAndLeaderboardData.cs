/*
 * Fetches home-screen init data and leaderboard data from the service, and turns every non-success
 * outcome into an APIException. Both methods copy request fields into a Query and let
 * api.AppendDefaultParameters supply the effective format and compression. They then take one of
 * two paths: a text read through GetAsync when the format is not Binary and compression is off, or
 * a byte read through GetDataAsync otherwise. On each path a WebException's response body is
 * parsed into a typed result where possible, and any other failure re-parses the data already
 * received. A result is returned only when its ResultCode is Success.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.REST;
using Raldavan.Common;
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;
using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
using DataFormatHelper = DraneNo.WindowsPhone8.Model.REST.DataFormatHelper;

namespace DraneNo.ApiV3
{
    public partial class HomeAPI : DraneNoAPIV3Base
    {
        /// <summary>
        /// Calls "Home/Init" and returns the parsed InitResultV3. Every failure, including a
        /// well-formed reply whose ResultCode is not Success, is thrown as an APIException.
        /// </summary>
        public async Task<InitResultV3> GetInit(PersonalizedRequest req)
        {
            var qry = new Query();
            // With a null request the query stays empty, so only the parameters added by
            // AppendDefaultParameters reach the format and compression checks below.
            if (req != null)
            {
                qry["token"] = format(req.Token);
                qry["uniqueid"] = format(req.UniqueId);
                qry["countrycode"] = format(req.CountryCode);
                qry["osversion"] = format(req.OsVersion);
                qry["clientversion"] = format(req.ClientVersion);
                qry["currentuiculture"] = format(req.CurrentUICulture);
                qry["currentculture"] = format(req.CurrentCulture);
                qry["schemaversion"] = format(req.SchemaVersion);
                // This value is read back through allParameters below to choose the wire format,
                // so it controls which parsing path runs.
                qry["format"] = format(req.Format);
                qry["networkinterfacetype"] = format(req.NetworkInterfaceType);
                qry["screenpixelheight"] = format(req.ScreenPixelHeight);
                qry["screenpixelwidth"] = format(req.ScreenPixelWidth);
                qry["statistics"] = format(req.Statistics);
                qry["nocache"] = format(req.NoCache);
                qry["companionapp"] = format(req.CompanionApp);
                qry["previewmode"] = format(req.PreviewMode);
                qry["deviceid"] = format(req.DeviceId);
                qry["region"] = format(req.Region);
                qry["devicetype"] = format(req.DeviceType);
                qry["platformfilter"] = format(req.PlatformFilter);
                qry["clientplatform"] = format(req.ClientPlatform);
                qry["clientappid"] = format(req.ClientAppId);
            }
            DataFormat dataFormat = DataFormat.Json;
            bool compressed = false;
            // Format and compression are read from the merged parameters, so a default can decide
            // them even when the request leaves them unset.
            var allParameters = api.AppendDefaultParameters(qry);
            string str;
            if (allParameters.TryGetValue("format", out str))
            {
                try
                {
                    // The parse ignores case, so "binary" selects Binary. An unknown name throws
                    // ArgumentException, and a null value throws ArgumentNullException, which
                    // derives from it. Either is swallowed and Json is kept.
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), str, true);
                }
                catch (ArgumentException) { }
            }
            if (allParameters.TryGetValue("compressed", out str))
            {
                bool b;
                // Only strings bool.TryParse accepts, such as "true" or "False", change the flag.
                // A value like "1" fails and leaves compressed false.
                if (bool.TryParse(str, out b))
                    compressed = b;
            }

            Dictionary<string, string> resultHeaders = null;
            resultHeaders = new Dictionary<string, string>();
            // Example: format Json with compressed true gives Content-Encoding "gzip". Binary with
            // compressed false gives "binary". Json with compressed false gives "UTF-8".
            resultHeaders.Add("Content-Type", DataFormatHelper.ConvertToContentType(dataFormat));
            resultHeaders.Add("Content-Encoding", (compressed ? "gzip" :
                (dataFormat == DataFormat.Binary ? "binary" : "UTF-8")));

            // Compression alone is enough to leave the text path. Json with compressed true still
            // goes through GetDataAsync and the stream deserializer.
            if (dataFormat != DraneNo.WindowsPhone8.Model.REST.DataFormat.Binary && !compressed)
            {
                string resultString = string.Empty;
                InitResultV3 result = null;
                try
                {
                    // resultString stays empty if this call fails, and the fallback catch below
                    // then tries to parse that empty string.
                    resultString = await api.GetAsync("Home/Init", qry);
                    result = SerializationHelper.Deserialize<InitResultV3>(resultString, dataFormat);
                    // A null result makes this access throw NullReferenceException. That
                    // exception, like the APIException thrown here, is not a WebException, so both
                    // land in the general catch below.
                    if (result.ResultCode != EnumResultCode.Success)
                    {
                        InitResultV3 errorResult = SerializationHelper.Deserialize<InitResultV3>(resultString, dataFormat);
                        throw new APIException<InitResultV3>(errorResult);
                    }
                }
                catch (WebException wex)
                {
                    // An exception thrown from inside this catch block is not seen by the sibling
                    // catch (Exception) below, so whatever is built here reaches the caller
                    // unchanged.
                    string errorBody = null;
                    try
                    {
                        InitResultV3 errorResult = null;
                        if (wex.Response != null)
                        {
                            bool isGzip = false;
                            // The header must match "gzip" exactly. Any other value, including one
                            // with different casing, is read as plain UTF-8 text.
                            if (wex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                                isGzip = true;

                            using (Stream responseStream = wex.Response.GetResponseStream())
                            using (Stream responseInnerStream = (isGzip ? new GZipStream(responseStream, CompressionMode.Decompress) : responseStream))
                            using (StreamReader reader = new StreamReader(responseInnerStream, Encoding.UTF8))
                            {
                                errorBody = reader.ReadToEnd();
                            }
                            // A body that parses to null is told apart by status: 404 maps to
                            // Unknown, and any other status maps to UnknownError with the raw
                            // text kept for debugging.
                            errorResult = SerializationHelper.Deserialize<InitResultV3>(errorBody, dataFormat);
                            if (errorResult == null)
                            {
                                HttpWebResponse hwr = wex.Response as HttpWebResponse;
                                // Going by the code, a 404 with an unparseable body yields
                                // NetworkError without DebugInfo, and every other status yields
                                // UnknownError carrying the body.
                                if (hwr != null && hwr.StatusCode == HttpStatusCode.NotFound)
                                    errorResult = new InitResultV3 { ResultCode = EnumResultCode.NetworkError };
                                else
                                    errorResult = new InitResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = errorBody };
                            }
                        }
                        else
                            errorResult = new InitResultV3 { ResultCode = EnumResultCode.NetworkError };

                        // Thrown inside the inner try, and the catch (APIException) clause passes
                        // it straight out. Any other failure while reading or parsing the body
                        // becomes UnknownError.
                        throw new APIException<InitResultV3>(errorResult, wex.Status);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        // errorBody is still null here if reading the stream failed, so DebugInfo
                        // is set only when the failure came after the body was read.
                        throw new APIException<InitResultV3>(new InitResultV3
                        {
                            ResultCode = EnumResultCode.UnknownError,
                            DebugInfo = errorBody
                        }, wex.Status);
                    }
                }
                catch (Exception)
                {
                    // Reached by the non-success throw above and by any parse failure. The text
                    // received is deserialized again, and a fresh exception is built from it.
                    try
                    {
                        InitResultV3 errorResult = SerializationHelper.Deserialize<InitResultV3>(resultString, dataFormat);
                        throw new APIException<InitResultV3>(errorResult);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        // This wraps an ErrorResultV3 rather than an InitResultV3, so a caller
                        // catching only APIException<InitResultV3> does not see this case.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3
                        {
                            ResultCode = EnumResultCode.UnknownError,
                            DebugInfo = resultString
                        });
                    }
                }
                return result;
            }
            else
            {
                byte[] resultData = null;
                try
                {
                    // The raw bytes are kept in resultData so the general catch below can parse
                    // them again.
                    resultData = await api.GetDataAsync("Home/Init", qry);
                    // As on the text path, a non-success reply is thrown, not returned.
                    InitResultV3 result = DraneNo.WindowsPhone8.Model.REST.SerializationHelper.DeserializeStream<InitResultV3>(
                        new System.IO.MemoryStream(resultData), dataFormat, compressed);
                    if (result.ResultCode != EnumResultCode.Success)
                        throw new APIException<InitResultV3>(result, WebExceptionStatus.Success);
                    return result;
                }
                catch (WebException wex)
                {
                    byte[] errorData = null;
                    try
                    {
                        InitResultV3 errorResult = null;
                        if (wex.Response != null)
                        {
                            // The bytes are read as received. Decompression is left to
                            // DeserializeStream, driven by the requested compressed flag and not
                            // by the response's Content-Encoding header.
                            errorData = StreamHelper.ReadToEnd(wex.Response.GetResponseStream(), false);
                            errorResult = SerializationHelper.DeserializeStream<InitResultV3>(new MemoryStream(errorData), dataFormat, compressed);
                        }
                        else
                        {
                            errorResult = new InitResultV3 { ResultCode = EnumResultCode.NetworkError };
                        }
                        throw new APIException<InitResultV3>(errorResult, wex.Status);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        // Unlike the text path, this fallback reports WebExceptionStatus.Success
                        // instead of wex.Status, and it carries no DebugInfo.
                        throw new APIException<InitResultV3>(new InitResultV3
                        {
                            ResultCode = EnumResultCode.UnknownError
                        }, WebExceptionStatus.Success);
                    }
                }
                catch (Exception)
                {
                    // The non-success throw above also lands here, so a failing reply is
                    // deserialized a second time from resultData before being rethrown.
                    try
                    {
                        // resultData is null if GetDataAsync itself failed. The MemoryStream
                        // constructor then throws, and the catch below reports UnknownError.
                        InitResultV3 errorResult = SerializationHelper.DeserializeStream<InitResultV3>(new MemoryStream(resultData), dataFormat, compressed);
                        throw new APIException<InitResultV3>(errorResult, WebExceptionStatus.Success);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        throw new APIException<InitResultV3>(new InitResultV3
                        {
                            ResultCode = EnumResultCode.UnknownError
                        }, WebExceptionStatus.Success);
                    }
                }
            }
        }

        /// <summary>
        /// Calls "Home/LeaderBoards" with the same format selection and error handling as GetInit.
        /// It returns a LeaderBoardResultV4 only on Success.
        /// </summary>
        public async Task<LeaderBoardResultV4> GetLeaderBoardData(LeaderBoardRequestV3 req)
        {
            // req is dereferenced here with no null check, so a null request throws
            // NullReferenceException before any request is made. Compared with GetInit, the query
            // also carries pagesize and leaderboardversion.
            var qry = new Query
            {
                {"token", format(req.Token)},
                {"uniqueid", format(req.UniqueId)},
                {"countrycode", format(req.CountryCode)},
                {"osversion", format(req.OsVersion)},
                {"clientversion", format(req.ClientVersion)},
                {"currentuiculture", format(req.CurrentUICulture)},
                {"currentculture", format(req.CurrentCulture)},
                {"schemaversion", format(req.SchemaVersion)},
                {"format", format(req.Format)},
                {"networkinterfacetype", format(req.NetworkInterfaceType)},
                {"screenpixelheight", format(req.ScreenPixelHeight)},
                {"screenpixelwidth", format(req.ScreenPixelWidth)},
                {"statistics", format(req.Statistics)},
                {"nocache", format(req.NoCache)},
                {"companionapp", format(req.CompanionApp)},
                {"previewmode", format(req.PreviewMode)},
                {"deviceid", format(req.DeviceId)},
                {"region", format(req.Region)},
                {"pagesize", format(req.PageSize)},
                {"leaderboardversion", format(req.LeaderBoardVersion)},
                {"devicetype", format(req.DeviceType)},
                {"platformfilter", format(req.PlatformFilter)},
                {"clientplatform", format(req.ClientPlatform)},
                {"clientappid", format(req.ClientAppId)},
            };
            DataFormat dataFormat = DataFormat.Json;
            bool compressed = false;
            var allParameters = api.AppendDefaultParameters(qry);
            string str;
            // Same case-insensitive parse as in GetInit: an unknown or null format falls back to
            // Json.
            if (allParameters.TryGetValue("format", out str))
            {
                try
                {
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), str, true);
                }
                catch (ArgumentException) { }
            }
            if (allParameters.TryGetValue("compressed", out str))
            {
                bool b;
                if (bool.TryParse(str, out b))
                    compressed = b;
            }

            Dictionary<string, string> resultHeaders = null;
            resultHeaders = new Dictionary<string, string>();
            resultHeaders.Add("Content-Type", DataFormatHelper.ConvertToContentType(dataFormat));
            resultHeaders.Add("Content-Encoding", (compressed ? "gzip" :
                (dataFormat == DataFormat.Binary ? "binary" : "UTF-8")));

            // Binary or compressed replies take the byte path. Everything else is read as a
            // string.
            if (dataFormat != DraneNo.WindowsPhone8.Model.REST.DataFormat.Binary && !compressed)
            {
                string resultString = string.Empty;
                LeaderBoardResultV4 result = null;
                try
                {
                    // If this call throws anything other than WebException, resultString is still
                    // empty for the fallback parse.
                    resultString = await api.GetAsync("Home/LeaderBoards", qry);
                    result = SerializationHelper.Deserialize<LeaderBoardResultV4>(resultString, dataFormat);
                    if (result.ResultCode != EnumResultCode.Success)
                    {
                        LeaderBoardResultV4 errorResult = SerializationHelper.Deserialize<LeaderBoardResultV4>(resultString, dataFormat);
                        throw new APIException<LeaderBoardResultV4>(errorResult);
                    }
                }
                catch (WebException wex)
                {
                    string errorBody = null;
                    try
                    {
                        LeaderBoardResultV4 errorResult = null;
                        if (wex.Response != null)
                        {
                            bool isGzip = false;
                            if (wex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                                isGzip = true;

                            using (Stream responseStream = wex.Response.GetResponseStream())
                            using (Stream responseInnerStream = (isGzip ? new GZipStream(responseStream, CompressionMode.Decompress) : responseStream))
                            using (StreamReader reader = new StreamReader(responseInnerStream, Encoding.UTF8))
                            {
                                errorBody = reader.ReadToEnd();
                                // Here the body is parsed inside the using block, while the
                                // response stream is still open. A parse exception is caught below
                                // with errorBody already set.
                                errorResult = SerializationHelper.Deserialize<LeaderBoardResultV4>(errorBody, dataFormat);
                                if (errorResult == null)
                                {
                                    HttpWebResponse hwr = wex.Response as HttpWebResponse;
                                    if (hwr != null && hwr.StatusCode == HttpStatusCode.NotFound)
                                        errorResult = new LeaderBoardResultV4 { ResultCode = EnumResultCode.NetworkError };
                                    else
                                        errorResult = new LeaderBoardResultV4 { ResultCode = EnumResultCode.UnknownError, DebugInfo = errorBody };
                                }
                            }
                        }
                        else
                            errorResult = new LeaderBoardResultV4 { ResultCode = EnumResultCode.NetworkError };

                        // This throw sits inside the inner try, so it reaches the caller through
                        // the catch (APIException) clause. It carries wex.Status, for example a
                        // protocol error for an HTTP error reply.
                        throw new APIException<LeaderBoardResultV4>(errorResult, wex.Status);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        throw new APIException<LeaderBoardResultV4>(new LeaderBoardResultV4
                        {
                            ResultCode = EnumResultCode.UnknownError,
                            DebugInfo = errorBody
                        }, wex.Status);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // Reached by the non-success throw above and by a null result.
                        // resultString is deserialized again to build the thrown exception.
                        LeaderBoardResultV4 errorResult = SerializationHelper.Deserialize<LeaderBoardResultV4>(resultString, dataFormat);
                        throw new APIException<LeaderBoardResultV4>(errorResult);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        // As in GetInit, this fallback wraps ErrorResultV3, so its type differs
                        // from the other failures this method throws.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3
                        {
                            ResultCode = EnumResultCode.UnknownError,
                            DebugInfo = resultString
                        });
                    }
                }
                return result;
            }
            else
            {
                byte[] resultData = null;
                try
                {
                    // On success resultData holds the full reply, and the general catch below
                    // reuses it.
                    resultData = await api.GetDataAsync("Home/LeaderBoards", qry);
                    // As on the text path, a non-success reply is thrown, not returned.
                    LeaderBoardResultV4 result = DraneNo.WindowsPhone8.Model.REST.SerializationHelper.DeserializeStream<LeaderBoardResultV4>(
                        new System.IO.MemoryStream(resultData), dataFormat, compressed);
                    if (result.ResultCode != EnumResultCode.Success)
                        throw new APIException<LeaderBoardResultV4>(result, WebExceptionStatus.Success);
                    return result;
                }
                catch (WebException wex)
                {
                    byte[] errorData = null;
                    try
                    {
                        LeaderBoardResultV4 errorResult = null;
                        if (wex.Response != null)
                        {
                            // The error body is read raw. DeserializeStream applies the same
                            // dataFormat and compressed settings as for a success reply.
                            errorData = StreamHelper.ReadToEnd(wex.Response.GetResponseStream(), false);
                            errorResult = SerializationHelper.DeserializeStream<LeaderBoardResultV4>(new MemoryStream(errorData), dataFormat, compressed);
                        }
                        else
                        {
                            errorResult = new LeaderBoardResultV4 { ResultCode = EnumResultCode.NetworkError };
                        }
                        throw new APIException<LeaderBoardResultV4>(errorResult, wex.Status);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        throw new APIException<LeaderBoardResultV4>(new LeaderBoardResultV4
                        {
                            ResultCode = EnumResultCode.UnknownError
                        }, WebExceptionStatus.Success);
                    }
                }
                catch (Exception)
                {
                    // Covers both the non-success throw above and a failed deserialization, each
                    // rethrown with WebExceptionStatus.Success.
                    try
                    {
                        // resultData is null when the request itself failed. The MemoryStream
                        // constructor throws, and the catch below reports UnknownError.
                        LeaderBoardResultV4 errorResult = SerializationHelper.DeserializeStream<LeaderBoardResultV4>(new MemoryStream(resultData), dataFormat, compressed);
                        throw new APIException<LeaderBoardResultV4>(errorResult, WebExceptionStatus.Success);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        throw new APIException<LeaderBoardResultV4>(new LeaderBoardResultV4
                        {
                            ResultCode = EnumResultCode.UnknownError
                        }, WebExceptionStatus.Success);
                    }
                }
            }
        }

    }
}
