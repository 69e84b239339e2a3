/*
 * Adds two paged leaderboard calls to the partial HomeAPI class: one fetches the first page and
 * the other fetches later pages. Both follow the same steps. Each copies the request's fields into
 * a Query and merges in api's default parameters, which decide the data format and whether the
 * response is compressed. The request then goes through either the text call GetAsync or the byte
 * call GetDataAsync. A result is returned only when its ResultCode is Success. Any failure inside
 * the request-and-decode step leaves the method as an APIException wrapping a result, which comes
 * from the decoded body or is built as NetworkError or UnknownError.
 */
namespace DraneNo.ApiV3
{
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
    /// Provides access to the DraneNo API
    /// </summary>
    public partial class HomeAPI : DraneNoAPIV3Base
    {
        /// <summary>
        /// Returns xbox live special leaderboard based on specified parameters.
        /// </summary>
        /// <param name="req">result LeaderBoard based on specified parameters.</param>
        public async Task<LeaderBoardResultV4> LeaderboardPagedAsync(LeaderBoardRequestV3 req)
        {
            // A null req leaves param empty. A non-null req writes all 24 keys below, and each
            // value goes through format whatever the property holds.
            var param = new Query();
            if (req != null)
            {
                param["pagesize"] = format(req.PageSize);
                param["leaderboardversion"] = format(req.LeaderBoardVersion);
                param["token"] = format(req.Token);
                param["uniqueid"] = format(req.UniqueId);
                param["countrycode"] = format(req.CountryCode);
                param["osversion"] = format(req.OsVersion);
                param["clientversion"] = format(req.ClientVersion);
                param["currentuiculture"] = format(req.CurrentUICulture);
                param["currentculture"] = format(req.CurrentCulture);
                param["schemaversion"] = format(req.SchemaVersion);
                // This key is read back after the defaults are merged, to choose how the response
                // body is decoded.
                param["format"] = format(req.Format);
                param["networkinterfacetype"] = format(req.NetworkInterfaceType);
                param["screenpixelheight"] = format(req.ScreenPixelHeight);
                param["screenpixelwidth"] = format(req.ScreenPixelWidth);
                param["statistics"] = format(req.Statistics);
                param["nocache"] = format(req.NoCache);
                param["companionapp"] = format(req.CompanionApp);
                param["previewmode"] = format(req.PreviewMode);
                param["deviceid"] = format(req.DeviceId);
                param["region"] = format(req.Region);
                param["devicetype"] = format(req.DeviceType);
                param["platformfilter"] = format(req.PlatformFilter);
                param["clientplatform"] = format(req.ClientPlatform);
                param["clientappid"] = format(req.ClientAppId);
            }

            // These defaults hold whenever the merged parameters lack the key or hold a value that
            // does not parse.
            var dataFormat = DataFormat.Xml;
            var isCompressed = false;

            // The merged dictionary is consulted only to read format and compressed. The request
            // itself is sent with param.
            var parameters = api.AppendDefaultParameters(param);
            string value;
            // Examples: "binary" or "BINARY" gives DataFormat.Binary, which takes the byte path. A
            // null value raises ArgumentNullException, a subclass of ArgumentException, so it is
            // swallowed too. A numeric string is cast to the enum even when no member has that
            // value.
            if (parameters.TryGetValue("format", out value))
            {
                try
                {
                    // Parsing ignores case. An unknown name throws ArgumentException, which is
                    // swallowed so the format stays Xml.
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), value, true);
                }
                catch (ArgumentException)
                {} //default to Xml
            }

            // bool.TryParse accepts "true" or "False" in any case. A value such as "1" or "yes"
            // fails and leaves isCompressed false.
            if (parameters.TryGetValue("compressed", out value))
            {
                bool hasValue;
                if (bool.TryParse(value, out hasValue))
                {
                    isCompressed = hasValue;
                }
            }

            var headers = new Dictionary<string, string>();
            // Content-Encoding is derived as follows: compressed gives "gzip"; uncompressed Binary
            // gives "binary"; any other format gives "UTF-8".
            headers.Add("Content-Type", DataFormatHelper.ConvertToContentType(dataFormat));
            headers.Add("Content-Encoding", isCompressed ? "gzip" : (dataFormat == DataFormat.Binary ? "binary" : "UTF-8"));

            // The text path runs only for an uncompressed, non-Binary format. Xml with
            // compressed=true, or Binary with either flag, goes to the byte path.
            if (dataFormat != DataFormat.Binary && !isCompressed)
            {
                var resultString = string.Empty;
                try
                {
                    // A WebException from here goes to the handler below. Any other exception
                    // reaches the catch-all with resultString still empty.
                    resultString = await api.GetAsync("Home/LeaderboardPaged", param);
                    LeaderBoardResultV4 ret = SerializationHelper.Deserialize<LeaderBoardResultV4>(resultString, dataFormat);
                     // APIException<T> is an Exception, so this throw is caught by the catch
                     // (Exception) further down. That handler decodes resultString again and
                     // throws a new APIException from the result.
                     if (ret.ResultCode != EnumResultCode.Success) 
                     { 
                         LeaderBoardResultV4 err = SerializationHelper.Deserialize<LeaderBoardResultV4>(resultString, dataFormat); 
                         throw new APIException<LeaderBoardResultV4>(err); 
                     } 
                     return ret;
                }
                catch (WebException ex)
                {
                    // Declared outside the try so the fallback handler can put whatever body was
                    // read into DebugInfo.
                    string webResponse = null;
                    try
                    {
                        LeaderBoardResultV4 err = null;
                        if (ex.Response != null)
                        {
                            bool gzip = false;
                            // This is exact string equality, so only the lowercase value "gzip"
                            // turns on decompression.
                            if(ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                                 gzip = true;
                            using (var stream = ex.Response.GetResponseStream())
                            { 

                             // Without gzip, bodyStream is the same object as stream. Both using
                             // blocks then dispose it, and Stream allows a repeated Dispose.
                             using (var bodyStream = gzip ? new GZipStream(stream, CompressionMode.Decompress) : stream) 
                             { 

                             using (var reader = new StreamReader(bodyStream, Encoding.UTF8)) 
                             { 

                             webResponse = reader.ReadToEnd(); 
                             } 

                             } 

                             }
                            // The error body is decoded with the format chosen for the request.
                            // The response's content type is not consulted.
                            err = SerializationHelper.Deserialize<LeaderBoardResultV4>(webResponse, dataFormat);
                            // When the error body does not deserialize to a result, the HTTP
                            // status decides the code. A 404 maps to NetworkError, and
                            // anything else maps to UnknownError with the raw body kept in
                            // DebugInfo.
                            if (err == null)
                            {
                                var resp = ex.Response as HttpWebResponse;
                                if (resp != null && resp.StatusCode == HttpStatusCode.NotFound)
                                {
                                    err = new LeaderBoardResultV4() {ResultCode = EnumResultCode.NetworkError};
                                }
                                else
                                {
                                    err = new LeaderBoardResultV4()
                                    {
                                        ResultCode = EnumResultCode.UnknownError,
                                        DebugInfo = webResponse
                                    };
                                }
                            }
                        }
                        else
                        {
                            // A WebException with no response, such as a failed connection, is
                            // reported as NetworkError rather than UnknownError.
                            err = new LeaderBoardResultV4() { ResultCode = EnumResultCode.NetworkError };
                        }
                        // ex.Status goes with the result, so callers can tell a protocol error
                        // from a connection failure even when the code is the same.
                        throw new APIException<LeaderBoardResultV4>(err, ex.Status);
                    }
                    catch (APIException)
                    {
                        // Passes the APIException built above through unchanged. Without this, the
                        // catch (Exception) below would replace it with UnknownError.
                        throw;
                    }
                    catch (Exception)
                    {
                        // Any failure while reading or decoding the error body becomes
                        // UnknownError. DebugInfo holds whatever text was read, which is
                        // null if reading failed first.
                        throw new APIException<LeaderBoardResultV4>(new LeaderBoardResultV4()
                                { 
                                    ResultCode = EnumResultCode.UnknownError, 
                                    DebugInfo = webResponse 
                                }, 
                            ex.Status);
                    }
                }
                catch (Exception) 
                {
                    try
                    {
                        // resultString is either empty (GetAsync threw something other than a
                        // WebException) or the body that failed to decode or carried a non-success
                        // code.
                        LeaderBoardResultV4 err = SerializationHelper.Deserialize<LeaderBoardResultV4>(resultString, dataFormat);
                        throw new APIException<LeaderBoardResultV4>(err);
                    }
                    catch (APIException)
                    {
                        // Lets the exception thrown just above escape. Otherwise the next handler
                        // would relabel it UnknownError.
                        throw;
                    }
                    catch (Exception)
                    {
                        // This fallback wraps an ErrorResultV3, not a LeaderBoardResultV4, so a
                        // caller catching only APIException<LeaderBoardResultV4> will not match
                        // it.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3() { ResultCode = EnumResultCode.UnknownError, DebugInfo = resultString });
                    }
                }
            }
            else 
            {
                // This stays null if GetDataAsync throws, so the catch-all below fails on new
                // MemoryStream(null) and falls through to UnknownError.
                byte[] resultData = null;
                try
                {
                    // GetDataAsync returns raw bytes. DeserializeStream receives isCompressed and
                    // handles decompression itself.
                    resultData = await api.GetDataAsync("Home/LeaderboardPaged", param);
                    LeaderBoardResultV4 ret = SerializationHelper.DeserializeStream<LeaderBoardResultV4>(new MemoryStream(resultData), dataFormat, isCompressed);
                    // As on the text path, this exception is caught by the catch (Exception)
                    // below, which decodes resultData again before rethrowing.
                    if (ret.ResultCode != EnumResultCode.Success)
                        throw new APIException<LeaderBoardResultV4>(ret);
                    return ret;
                }
                catch (WebException ex)
                {
                    try
                    {
                        LeaderBoardResultV4 err = null;
                        if (ex.Response != null)
                        {
                            // The error bytes are decoded with the request's isCompressed flag.
                            // Unlike the text path, this path does not look at the response's
                            // Content-Encoding header.
                            byte[] errorData = StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
                            err = SerializationHelper.DeserializeStream<LeaderBoardResultV4>(new MemoryStream(errorData), dataFormat, isCompressed);
                        }
                        else
                        {
                            // With no response at all, the caller is told NetworkError.
                            err = new LeaderBoardResultV4() { ResultCode = EnumResultCode.NetworkError };
                        }

                        // Carries the web status so callers can tell what kind of transport
                        // failure produced the result.
                        throw new APIException<LeaderBoardResultV4>(err, ex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // Reading or decoding the error body failed. The caller gets a bare
                        // UnknownError with no DebugInfo and no web status.
                        throw new APIException<LeaderBoardResultV4>(new LeaderBoardResultV4() { ResultCode = EnumResultCode.UnknownError });
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // A bad success payload is decoded a second time here; if that also fails,
                        // the outer handler reports UnknownError.
                        LeaderBoardResultV4 err = SerializationHelper.DeserializeStream<LeaderBoardResultV4>(new MemoryStream(resultData), dataFormat, isCompressed);
                        throw new APIException<LeaderBoardResultV4>(err);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<LeaderBoardResultV4>(new LeaderBoardResultV4() { ResultCode = EnumResultCode.UnknownError });
                    }
                }
            }
        }


        /// <summary>
        /// Returns xbox live special leaderboard next set of results based on specified parameters.
        /// <br />Note: Call <see cref="HomeAPI.LeaderboardPagedAsync"/> then <see cref="HomeAPI.LeaderboardMorePagedAsync"/> multiple times to retrieve the rest of the results.
        /// <br />If the server is updating the LeaderBoard, call <see cref="HomeAPI.LeaderboardPagedAsync"/> to start over.
        /// </summary>
        /// <param name="req">result LeaderBoard based on specified parameters.</param>
        public async Task<LeaderBoardResultV4> LeaderboardMorePagedAsync(LeaderBoardMoreRequestV3 req)
        {
            // Builds the same 24 query keys as LeaderboardPagedAsync, taken from a
            // LeaderBoardMoreRequestV3. Only the endpoint differs.
            var param = new Query();
            if (req != null)
            {
                param["pagesize"] = format(req.PageSize);
                param["leaderboardversion"] = format(req.LeaderBoardVersion);
                param["token"] = format(req.Token);
                param["uniqueid"] = format(req.UniqueId);
                param["countrycode"] = format(req.CountryCode);
                param["osversion"] = format(req.OsVersion);
                param["clientversion"] = format(req.ClientVersion);
                param["currentuiculture"] = format(req.CurrentUICulture);
                param["currentculture"] = format(req.CurrentCulture);
                param["schemaversion"] = format(req.SchemaVersion);
                param["format"] = format(req.Format);
                param["networkinterfacetype"] = format(req.NetworkInterfaceType);
                param["screenpixelheight"] = format(req.ScreenPixelHeight);
                param["screenpixelwidth"] = format(req.ScreenPixelWidth);
                param["statistics"] = format(req.Statistics);
                param["nocache"] = format(req.NoCache);
                param["companionapp"] = format(req.CompanionApp);
                param["previewmode"] = format(req.PreviewMode);
                param["deviceid"] = format(req.DeviceId);
                param["region"] = format(req.Region);
                param["devicetype"] = format(req.DeviceType);
                param["platformfilter"] = format(req.PlatformFilter);
                param["clientplatform"] = format(req.ClientPlatform);
                param["clientappid"] = format(req.ClientAppId);
            }

            var dataFormat = DataFormat.Xml;
            var isCompressed = false;

            // As in the first method, the merged parameters only choose format and compression,
            // and the request is sent with param.
            var parameters = api.AppendDefaultParameters(param);
            string value;
            if (parameters.TryGetValue("format", out value))
            {
                try
                {
                    // Matching ignores case. An unknown name, or a null value through
                    // ArgumentNullException, leaves dataFormat at Xml.
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), value, true);
                }
                catch (ArgumentException)
                { } //default to Xml
            }

            if (parameters.TryGetValue("compressed", out value))
            {
                bool hasValue;
                // Only strings that bool.TryParse accepts change the flag. For example, "True"
                // sets it and "1" leaves it false.
                if (bool.TryParse(value, out hasValue))
                {
                    isCompressed = hasValue;
                }
            }

            var headers = new Dictionary<string, string>();
            headers.Add("Content-Type", DataFormatHelper.ConvertToContentType(dataFormat));
            // For example, compressed Xml yields "gzip" and uncompressed Binary yields "binary".
            headers.Add("Content-Encoding", isCompressed ? "gzip" : (dataFormat == DataFormat.Binary ? "binary" : "UTF-8"));

            // Binary or compressed responses skip this branch and are read as bytes in the else
            // branch.
            if (dataFormat != DataFormat.Binary && !isCompressed)
            {
                var resultString = string.Empty;
                try
                {
                    // A WebException goes to the handler below, and any other failure reaches the
                    // catch-all.
                    resultString = await api.GetAsync("Home/LeaderboardMorePaged", param);
                    LeaderBoardResultV4 ret = SerializationHelper.Deserialize<LeaderBoardResultV4>(resultString, dataFormat);
                     // The thrown APIException is caught by the later catch (Exception), which
                     // decodes resultString again and throws anew.
                     if (ret.ResultCode != EnumResultCode.Success) 
                     { 
                         LeaderBoardResultV4 err = SerializationHelper.Deserialize<LeaderBoardResultV4>(resultString, dataFormat); 
                         throw new APIException<LeaderBoardResultV4>(err); 
                     } 
                     return ret;
                }
                catch (WebException ex)
                {
                    // Kept outside the try so the fallback can report any partly read body.
                    string webResponse = null;
                    try
                    {
                        LeaderBoardResultV4 err = null;
                        if (ex.Response != null)
                        {
                            bool gzip = false;
                            // Only an exact "gzip" header value selects the GZipStream wrapper.
                            if(ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                                 gzip = true;
                            using (var stream = ex.Response.GetResponseStream())
                            { 

                             // When no gzip wrapper is made, stream and bodyStream are one object,
                             // disposed twice, which streams permit.
                             using (var bodyStream = gzip ? new GZipStream(stream, CompressionMode.Decompress) : stream) 
                             { 

                             using (var reader = new StreamReader(bodyStream, Encoding.UTF8)) 
                             { 

                             // The body is read as UTF-8 whatever charset the response declares.
                             webResponse = reader.ReadToEnd(); 
                             } 

                             } 

                             }
                            // The body is decoded with the request's chosen format, whatever the
                            // response's content type.
                            err = SerializationHelper.Deserialize<LeaderBoardResultV4>(webResponse, dataFormat);
                            // An undecodable error body falls back to the HTTP status: 404 gives
                            // NetworkError, and any other status gives
                            // UnknownError.
                            if (err == null)
                            {
                                var resp = ex.Response as HttpWebResponse;
                                if (resp != null && resp.StatusCode == HttpStatusCode.NotFound)
                                {
                                    err = new LeaderBoardResultV4() {ResultCode = EnumResultCode.NetworkError};
                                }
                                else
                                {
                                    err = new LeaderBoardResultV4()
                                    {
                                        ResultCode = EnumResultCode.UnknownError,
                                        DebugInfo = webResponse
                                    };
                                }
                            }
                        }
                        else
                        {
                            // With no response at all, the caller is told
                            // NetworkError.
                            err = new LeaderBoardResultV4() { ResultCode = EnumResultCode.NetworkError };
                        }
                        // The WebException's Status is kept with the result for the caller.
                        throw new APIException<LeaderBoardResultV4>(err, ex.Status);
                    }
                    catch (APIException)
                    {
                        // Lets the exception just thrown pass through instead of being relabelled
                        // UnknownError by the next handler.
                        throw;
                    }
                    catch (Exception)
                    {
                        // Reached when reading, decompressing or decoding the error body throws.
                        // DebugInfo is null if reading failed first.
                        throw new APIException<LeaderBoardResultV4>(new LeaderBoardResultV4()
                                { 
                                    ResultCode = EnumResultCode.UnknownError, 
                                    DebugInfo = webResponse 
                                }, 
                            ex.Status);
                    }
                }
                catch (Exception) 
                {
                    try
                    {
                        // resultString is empty if the call itself failed; otherwise it is the
                        // body that failed or carried a non-success code.
                        LeaderBoardResultV4 err = SerializationHelper.Deserialize<LeaderBoardResultV4>(resultString, dataFormat);
                        throw new APIException<LeaderBoardResultV4>(err);
                    }
                    catch (APIException)
                    {
                        // Rethrows the result-based exception built just above unchanged.
                        throw;
                    }
                    catch (Exception)
                    {
                        // Unlike the other failures, this one wraps an ErrorResultV3, so matching
                        // on APIException<LeaderBoardResultV4> alone misses it.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3() { ResultCode = EnumResultCode.UnknownError, DebugInfo = resultString });
                    }
                }
            }
            else 
            {
                byte[] resultData = null;
                try
                {
                    // Raw bytes are returned here, and decompression is left to DeserializeStream
                    // through isCompressed.
                    resultData = await api.GetDataAsync("Home/LeaderboardMorePaged", param);
                    LeaderBoardResultV4 ret = SerializationHelper.DeserializeStream<LeaderBoardResultV4>(new MemoryStream(resultData), dataFormat, isCompressed);
                    // The exception thrown here is caught by the outer catch (Exception), which
                    // decodes resultData a second time.
                    if (ret.ResultCode != EnumResultCode.Success)
                        throw new APIException<LeaderBoardResultV4>(ret);
                    return ret;
                }
                catch (WebException ex)
                {
                    try
                    {
                        LeaderBoardResultV4 err = null;
                        if (ex.Response != null)
                        {
                            // The error body overwrites resultData. If decoding then fails, the
                            // catch on this path still reports UnknownError with the web
                            // status.
                            resultData = StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
                            err = SerializationHelper.DeserializeStream<LeaderBoardResultV4>(new MemoryStream(resultData), dataFormat, isCompressed);
                        }
                        else
                        {
                            // No response object, for example after a failed connection, is
                            // reported as NetworkError.
                            err = new LeaderBoardResultV4() { ResultCode = EnumResultCode.NetworkError };
                        }

                        // ex.Status travels with the decoded result.
                        throw new APIException<LeaderBoardResultV4>(err, ex.Status);
                    }
                    catch (APIException)
                    {
                        // Keeps the exception built above from being turned into UnknownError.
                        throw;
                    }
                    catch (Exception)
                    {
                        // Unlike the first method's byte path, this fallback keeps ex.Status
                        // alongside UnknownError.
                        throw new APIException<LeaderBoardResultV4>(new LeaderBoardResultV4() { ResultCode = EnumResultCode.UnknownError }, ex.Status);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // resultData is null when GetDataAsync threw, so the MemoryStream
                        // constructor throws and the result becomes UnknownError.
                        LeaderBoardResultV4 err = SerializationHelper.DeserializeStream<LeaderBoardResultV4>(new MemoryStream(resultData), dataFormat, isCompressed);
                        throw new APIException<LeaderBoardResultV4>(err);
                    }
                    catch (APIException)
                    {
                        // Rethrows the exception built from the decoded payload unchanged.
                        throw;
                    }
                    catch (Exception)
                    {
                        // A payload that cannot be decoded, or a null resultData, ends as a bare
                        // UnknownError.
                        throw new APIException<LeaderBoardResultV4>(new LeaderBoardResultV4() { ResultCode = EnumResultCode.UnknownError });
                    }
                }
            }
        }

    }
}
