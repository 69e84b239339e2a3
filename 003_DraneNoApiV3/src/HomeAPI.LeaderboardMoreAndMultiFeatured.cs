/*
 * Adds two HTTP GET calls to HomeAPI: a paged leaderboard fetch from Home/LeaderboardPagedMore and
 * a metadata fetch from Home/MultiFeaturedMetadata. Each call copies the request's properties into
 * a Query. It then reads the format and compressed flag from the dictionary that
 * base.api.AppendDefaultParameters returns and picks one of two paths: a byte path (GetDataAsync
 * plus DeserializeStream) or a string path (GetAsync plus Deserialize). Every failure comes out as
 * an APIException whose payload is either decoded from the server's error body or built locally
 * with UnknownError or UndefinedError. The format and compressed values must be settled before
 * either path runs, because the same pair decodes both success and error bodies.
 */
namespace DraneNo.ApiV3
{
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
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Threading.Tasks;

    public partial class HomeAPI : DraneNoAPIV3Base
    {
        /// <summary>
        /// Returns the next leaderboard page on success. A transport error, a non-Success
        /// ResultCode from the server or a decoding failure is thrown as an exception instead, so
        /// callers read error details from the APIException payload.
        /// </summary>
        public async Task<LeaderBoardResultV4> GetLeaderBoardPagedMoreAsync(LeaderBoardMoreRequestV3 req)
        {
            Query query = new Query();
            // With a null request nothing is added, and the call relies on whatever
            // AppendDefaultParameters supplies.
            if (req != null)
            {
                // Keys are the lowercase server parameter names. Each property goes through
                // base.format, so the Query holds only formatted values.
                query["category"] = base.format(req.Category);
                query["interval"] = base.format(req.Interval);
                query["pagesize"] = base.format(req.PageSize);
                query["pageindex"] = base.format(req.PageIndex);
                query["leaderboardversion"] = base.format(req.LeaderBoardVersion);
                query["token"] = base.format(req.Token);
                query["uniqueid"] = base.format(req.UniqueId);
                query["countrycode"] = base.format(req.CountryCode);
                query["osversion"] = base.format(req.OsVersion);
                query["clientversion"] = base.format(req.ClientVersion);
                query["currentuiculture"] = base.format(req.CurrentUICulture);
                query["currentculture"] = base.format(req.CurrentCulture);
                query["schemaversion"] = base.format(req.SchemaVersion);
                query["format"] = base.format(req.Format);
                query["networkinterfacetype"] = base.format(req.NetworkInterfaceType);
                query["screenpixelheight"] = base.format(req.ScreenPixelHeight);
                query["screenpixelwidth"] = base.format(req.ScreenPixelWidth);
                query["statistics"] = base.format(req.Statistics);
                query["nocache"] = base.format(req.NoCache);
                query["companionapp"] = base.format(req.CompanionApp);
                query["previewmode"] = base.format(req.PreviewMode);
                query["deviceid"] = base.format(req.DeviceId);
                query["region"] = base.format(req.Region);
                query["devicetype"] = base.format(req.DeviceType);
                query["platformfilter"] = base.format(req.PlatformFilter);
                query["clientplatform"] = base.format(req.ClientPlatform);
                query["clientappid"] = base.format(req.ClientAppId);
            }
            // Json and uncompressed are the fallbacks when the parameters carry no usable format
            // or compressed value.
            DataFormat format = DataFormat.Json;
            bool compressed = false;
            // The returned dictionary only decides how to decode the response. The request calls
            // below are made with query.
            Dictionary<string, string> parameters = base.api.AppendDefaultParameters(query);
            string parameterValue = null;
            if (parameters.TryGetValue("format", out parameterValue))
            {
                try
                {
                    // Parsing ignores case, so "binary" yields DataFormat.Binary. An unknown name
                    // throws ArgumentException, which is swallowed, and format stays Json.
                    format = (DataFormat) Enum.Parse(typeof(DataFormat), parameterValue, true);
                }
                catch (ArgumentException)
                {
                }
            }
            bool parsedCompressed;
            // compressed changes only when the value parses as a bool. "True" or "false" work,
            // while "1" or "yes" leave it false.
            if (parameters.TryGetValue("compressed", out parameterValue) && bool.TryParse(parameterValue, out parsedCompressed))
            {
                compressed = parsedCompressed;
            }
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Content-Type", DataFormatHelper.ConvertToContentType(format));
            // For example, format Json with compressed true gives gzip; Binary without compression
            // gives binary; anything else gives UTF-8.
            headers.Add("Content-Encoding", compressed ? "gzip" : ((format == DataFormat.Binary) ? "binary" : "UTF-8"));
            LeaderBoardResultV4 rs = null;
            // Binary payloads and gzip bodies both need raw bytes, so this branch bypasses the
            // string reader below. It either returns or throws and never falls through.
            if ((format == DataFormat.Binary) || compressed)
            {
                byte[] responseData = null;
                try
                {
                    responseData = await base.api.GetDataAsync("Home/LeaderboardPagedMore", query);
                    return (LeaderBoardResultV4) SerializationHelper.DeserializeStream<LeaderBoardResultV4>(new MemoryStream(responseData), format, compressed);
                }
                catch (WebException ex)
                {
                    try
                    {
                        rs = null;
                        // An error response with a body is decoded with the same format and
                        // compression as a success. With no response, rs stays null and the
                        // APIException carries null plus the transport status.
                        if (ex.Response != null)
                        {
                            byte[] errorData = StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
                            rs = (LeaderBoardResultV4) SerializationHelper.DeserializeStream<LeaderBoardResultV4>(new MemoryStream(errorData), format, compressed);
                        }
                        throw new APIException<LeaderBoardResultV4>(rs, ex.Status);
                    }
                    catch (APIException)
                    {
                        // Rethrowing keeps the APIException just built from being replaced by the
                        // generic UnknownError wrapper below.
                        throw;
                    }
                    catch (Exception)
                    {
                        // Reached when reading or decoding the error body fails. The payload then
                        // holds only UnknownError, and the status passed is
                        // WebExceptionStatus.Success rather than ex.Status.
                        throw new APIException<LeaderBoardResultV4>(new LeaderBoardResultV4 { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // For non-web failures the bytes are decoded a second time to build the
                        // payload. If GetDataAsync itself failed, responseData is still null, new
                        // MemoryStream(null) throws ArgumentNullException, and the inner catch
                        // reports UnknownError.
                        LeaderBoardResultV4 result = (LeaderBoardResultV4) SerializationHelper.DeserializeStream<LeaderBoardResultV4>(new MemoryStream(responseData), format, compressed);
                        throw new APIException<LeaderBoardResultV4>(result, WebExceptionStatus.Success);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<LeaderBoardResultV4>(new LeaderBoardResultV4 { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
                    }
                }
            }
            // String path, used for uncompressed non-binary formats such as Json.
            string responseString = string.Empty;
            try
            {
                responseString = await base.api.GetAsync("Home/LeaderboardPagedMore", query, null, null);
                rs = (LeaderBoardResultV4) SerializationHelper.Deserialize<LeaderBoardResultV4>(responseString, format);
                // A body that decodes but reports any ResultCode other than Success counts as a
                // failure. The body is decoded again into a fresh object for the exception.
                if (rs.ResultCode != EnumResultCode.Success)
                {
                    LeaderBoardResultV4 resultObj = (LeaderBoardResultV4) SerializationHelper.Deserialize<LeaderBoardResultV4>(responseString, format);
                    // This throw happens inside the try, so the catch clauses below receive it
                    // before it leaves the method.
                    throw new APIException<LeaderBoardResultV4>(resultObj, WebExceptionStatus.Success);
                }
            }
            catch (WebException ex)
            {
                // Cleared so that the DebugInfo fallbacks below hold only text read from the error
                // response.
                responseString = null;
                try
                {
                    LeaderBoardResultV4 errorResult = null;
                    if (ex.Response != null)
                    {
                        bool isGZip = false;
                        // Error bodies are read as text here, and only a gzip Content-Encoding
                        // header selects decompression. Any other value, or a missing header,
                        // reads the stream as plain UTF-8.
                        if (ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                        {
                            isGZip = true;
                        }
                        using (Stream responseStream = ex.Response.GetResponseStream())
                        {
                            using (Stream srmTemp = isGZip ? new GZipStream(responseStream, CompressionMode.Decompress) : responseStream)
                            {
                                using (StreamReader sr = new StreamReader(srmTemp, Encoding.UTF8))
                                {
                                    responseString = sr.ReadToEnd();
                                }
                            }
                        }
                        errorResult = (LeaderBoardResultV4) SerializationHelper.Deserialize<LeaderBoardResultV4>(responseString, format);
                        // When the body does not decode to a result, a 404 becomes UndefinedError.
                        // Any other status, or a response that is not an HttpWebResponse, becomes
                        // UnknownError with the raw body kept in DebugInfo.
                        if (errorResult == null)
                        {
                            HttpWebResponse webResponse = ex.Response as HttpWebResponse;
                            if ((webResponse == null) || (webResponse.StatusCode != HttpStatusCode.NotFound))
                            {
                                errorResult = new LeaderBoardResultV4
                                {
                                    ResultCode = EnumResultCode.UnknownError,
                                    DebugInfo = responseString
                                };
                            }
                            else
                            {
                                errorResult = new LeaderBoardResultV4 {
                                    ResultCode = EnumResultCode.UndefinedError
                                };
                            }
                        }
                    }
                    else
                    {
                        // No response object at all yields UndefinedError, while ex.Status still
                        // records the transport reason.
                        errorResult = new LeaderBoardResultV4 {
                            ResultCode = EnumResultCode.UndefinedError
                        };
                    }
                    throw new APIException<LeaderBoardResultV4>(errorResult, ex.Status);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (Exception)
                {
                    // Failures while reading or decoding the error body land here. DebugInfo holds
                    // any text read before the failure, or null.
                    throw new APIException<LeaderBoardResultV4>(new LeaderBoardResultV4 { ResultCode = EnumResultCode.UnknownError, DebugInfo = responseString }, ex.Status);
                }
            }
            catch (Exception)
            {
                try
                {
                    // Handles failures other than WebException, such as a decoding error or a null
                    // rs at the ResultCode check, by decoding responseString once more for the
                    // payload.
                    LeaderBoardResultV4 result = (LeaderBoardResultV4) SerializationHelper.Deserialize<LeaderBoardResultV4>(responseString, format);
                    throw new APIException<LeaderBoardResultV4>(result, WebExceptionStatus.Success);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (Exception)
                {
                    // If that decoding also fails, the exception carries an ErrorResultV3 with the
                    // raw text instead of a leaderboard result, so handlers must allow for both
                    // payload types.
                    throw new APIException<ErrorResultV3>(new ErrorResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = responseString }, WebExceptionStatus.Success);
                }
            }
            // Reached only on the string path, after rs decoded with ResultCode Success.
            return rs;
        }

        /// <summary>
        /// Follows the same flow as the leaderboard call, against Home/MultiFeaturedMetadata and
        /// with the base request type. It sends category, subcategory, server, session and
        /// operating-system parameters, but no interval, page index or leaderboard version.
        /// </summary>
        public async Task<MultiFeaturedMetadata> GetMultiFeaturedMetadataAsync(RequestBaseV3 req)
        {
            Query query = new Query();
            // A null req leaves the query empty, so only default parameters apply.
            if (req != null)
            {
                query["category"] = base.format(req.Category);
                query["format"] = base.format(req.Format);
                query["networkinterfacetype"] = base.format(req.NetworkInterfaceType);
                query["operatingsystem"] = base.format(req.OperatingSystem);
                query["platformfilter"] = base.format(req.PlatformFilter);
                query["pagesize"] = base.format(req.PageSize);
                query["schemaversion"] = base.format(req.SchemaVersion);
                query["screenpixelheight"] = base.format(req.ScreenPixelHeight);
                query["screenpixelwidth"] = base.format(req.ScreenPixelWidth);
                query["server"] = base.format(req.Server);
                query["sessionid"] = base.format(req.SessionId);
                query["statistics"] = base.format(req.Statistics);
                query["subcategory"] = base.format(req.SubCategory);
                query["token"] = base.format(req.Token);
                query["uniqueid"] = base.format(req.UniqueId);
                query["countrycode"] = base.format(req.CountryCode);
                query["osversion"] = base.format(req.OsVersion);
                query["clientversion"] = base.format(req.ClientVersion);
                query["currentuiculture"] = base.format(req.CurrentUICulture);
                query["currentculture"] = base.format(req.CurrentCulture);
                query["nocache"] = base.format(req.NoCache);
                query["companionapp"] = base.format(req.CompanionApp);
                query["previewmode"] = base.format(req.PreviewMode);
                query["deviceid"] = base.format(req.DeviceId);
                query["region"] = base.format(req.Region);
                query["devicetype"] = base.format(req.DeviceType);
                query["clientplatform"] = base.format(req.ClientPlatform);
                query["clientappid"] = base.format(req.ClientAppId);
            }
            // Format and compression resolve exactly as in the leaderboard call: Json and
            // uncompressed are the fallbacks, and an unparsable format name is ignored.
            DataFormat format = DataFormat.Json;
            bool compressed = false;
            Dictionary<string, string> parameters = base.api.AppendDefaultParameters(query);
            string parameterValue = null;
            if (parameters.TryGetValue("format", out parameterValue))
            {
                try
                {
                    format = (DataFormat) Enum.Parse(typeof(DataFormat), parameterValue, true);
                }
                catch (ArgumentException)
                {
                }
            }
            bool parsedCompressed;
            if (parameters.TryGetValue("compressed", out parameterValue) && bool.TryParse(parameterValue, out parsedCompressed))
            {
                compressed = parsedCompressed;
            }
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Content-Type", DataFormatHelper.ConvertToContentType(format));
            headers.Add("Content-Encoding", compressed ? "gzip" : ((format == DataFormat.Binary) ? "binary" : "UTF-8"));
            MultiFeaturedMetadata metadata = null;
            // Binary or compressed responses take the byte path, which returns or throws and never
            // reaches the string path.
            if ((format == DataFormat.Binary) || compressed)
            {
                byte[] responseData = null;
                try
                {
                    responseData = await base.api.GetDataAsync("Home/MultiFeaturedMetadata", query);
                    return (MultiFeaturedMetadata) SerializationHelper.DeserializeStream<MultiFeaturedMetadata>(new MemoryStream(responseData), format, compressed);
                }
                catch (WebException ex)
                {
                    try
                    {
                        metadata = null;
                        if (ex.Response != null)
                        {
                            // The error body overwrites responseData, and it is decoded with the
                            // same format and compression flags as a success body.
                            responseData = StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
                            metadata = (MultiFeaturedMetadata) SerializationHelper.DeserializeStream<MultiFeaturedMetadata>(new MemoryStream(responseData), format, compressed);
                        }
                        // metadata stays null when the exception has no response, and the
                        // APIException then carries null with ex.Status.
                        throw new APIException<MultiFeaturedMetadata>(metadata, ex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<MultiFeaturedMetadata>(new MultiFeaturedMetadata { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // A failure before responseData was assigned leaves it null. MemoryStream
                        // then throws, which yields an UnknownError payload.
                        MultiFeaturedMetadata result = (MultiFeaturedMetadata) SerializationHelper.DeserializeStream<MultiFeaturedMetadata>(new MemoryStream(responseData), format, compressed);
                        throw new APIException<MultiFeaturedMetadata>(result, WebExceptionStatus.Success);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<MultiFeaturedMetadata>(new MultiFeaturedMetadata { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
                    }
                }
            }
            string responseString = null;
            try
            {
                responseString = await base.api.GetAsync("Home/MultiFeaturedMetadata", query, null, null);
                metadata = (MultiFeaturedMetadata) SerializationHelper.Deserialize<MultiFeaturedMetadata>(responseString, format);
                // A decodable body with a non-Success ResultCode becomes an APIException carrying
                // a freshly decoded copy.
                if (metadata.ResultCode != EnumResultCode.Success)
                {
                    MultiFeaturedMetadata metadataObj = (MultiFeaturedMetadata) SerializationHelper.Deserialize<MultiFeaturedMetadata>(responseString, format);
                    throw new APIException<MultiFeaturedMetadata>(metadataObj, WebExceptionStatus.Success);
                }
            }
            catch (WebException ex)
            {
                responseString = null;
                try
                {
                    MultiFeaturedMetadata errorResult = null;
                    if (ex.Response != null)
                    {
                        bool isGZip = false;
                        // Only a gzip Content-Encoding triggers decompression of the error body.
                        // Everything else is read as UTF-8 text.
                        if (ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                        {
                            isGZip = true;
                        }
                        using (Stream responseStream = ex.Response.GetResponseStream())
                        {
                            using (Stream srmTemp = isGZip ? new GZipStream(responseStream, CompressionMode.Decompress) : responseStream)
                            {
                                using (StreamReader sr = new StreamReader(srmTemp, Encoding.UTF8))
                                {
                                    responseString = sr.ReadToEnd();
                                }
                            }
                        }
                        errorResult = (MultiFeaturedMetadata) SerializationHelper.Deserialize<MultiFeaturedMetadata>(responseString, format);
                        // An undecodable error body maps a 404 to UndefinedError and any other
                        // status to UnknownError, with the raw text in DebugInfo.
                        if (errorResult == null)
                        {
                            HttpWebResponse webResponse = ex.Response as HttpWebResponse;
                            if ((webResponse == null) || (webResponse.StatusCode != HttpStatusCode.NotFound))
                            {
                                errorResult = new MultiFeaturedMetadata {
                                    ResultCode = EnumResultCode.UnknownError,
                                    DebugInfo = responseString
                                };
                            }
                            else
                            {
                                errorResult = new MultiFeaturedMetadata {
                                    ResultCode = EnumResultCode.UndefinedError
                                };
                            }
                        }
                    }
                    else
                    {
                        // No response object gives UndefinedError, with ex.Status as the transport
                        // reason.
                        errorResult = new MultiFeaturedMetadata {
                            ResultCode = EnumResultCode.UndefinedError
                        };
                    }
                    throw new APIException<MultiFeaturedMetadata>(errorResult, ex.Status);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (Exception)
                {
                    throw new APIException<MultiFeaturedMetadata>(new MultiFeaturedMetadata { ResultCode = EnumResultCode.UnknownError, DebugInfo = responseString }, ex.Status);
                }
            }
            catch (Exception)
            {
                try
                {
                    // Covers a null metadata at the ResultCode check and other non-web failures by
                    // decoding the text once more.
                    MultiFeaturedMetadata result = (MultiFeaturedMetadata) SerializationHelper.Deserialize<MultiFeaturedMetadata>(responseString, format);
                    throw new APIException<MultiFeaturedMetadata>(result, WebExceptionStatus.Success);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (Exception)
                {
                    // The payload falls back to ErrorResultV3 here, so handlers must expect either
                    // payload type.
                    throw new APIException<ErrorResultV3>(new ErrorResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = responseString }, WebExceptionStatus.Success);
                }
            }
            // Reached only when the string path decoded a result whose ResultCode is Success.
            return metadata;
        }
    }
}
