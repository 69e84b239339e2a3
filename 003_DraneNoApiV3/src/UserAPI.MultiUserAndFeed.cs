/*
 * Fetches one page of users by id and a user's feed from the V3 service, and both methods follow
 * the same sequence. Each builds a Query from its request, passes it to AppendDefaultParameters,
 * and reads the format and compressed values from the returned dictionary to choose a transport.
 * Text goes through GetAsync when the format is not Protocol and compression is off; otherwise
 * bytes go through GetDataAsync. A reply is returned only when its ResultCode is Success. Failures
 * during the request and parsing leave as an APIException whose payload is parsed from the
 * response where possible and is otherwise usually a new result carrying ResultCode -1 or
 * InternalError.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.Models.Responses;
using DraneNo.WindowsPhone8.Model.REST;
using Raldavan.Common;
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;
using DraneNo.WindowsPhone8.Model.Constants;

namespace DraneNo.ApiV3
{
    public partial class UserAPI : DraneNoAPIV3Base
    {
        /// <summary>
        /// Requests one page of users for the ids in q. Its properties are read without a null
        /// check, so q must not be null, unlike the request passed to FeedAsync.
        /// </summary>
        public async Task<ListResultV3<UserV3>> MultiUserAsync(MultiUserRequest q)
        {
            // The Format placed in the query is sent to the server, but the transport decision
            // below is made from the dictionary returned by AppendDefaultParameters.
            Query query = new Query()
            {
                {"pageindex", this.format(q.PageIndex)},
                {"pagesize", this.format(q.PageSize)},
                {"userids", this.format(q.UserIds)},
                //Inherited from RequestBaseV3
                {"format", this.format(q.Format)},
            };

            // Json and uncompressed are the fallbacks used when the defaults dictionary has no
            // usable format or compressed entry.
            DataFormat format = DataFormat.Json;
            bool compressed = false;

            Dictionary<string, string> defaultParamsDict = api.AppendDefaultParameters(query);
            string foundedValue;
            if (defaultParamsDict.TryGetValue("format", out foundedValue))
            {
                // Parsing ignores case, so "protocol" selects DataFormat.Protocol. A name that
                // matches no member throws ArgumentException, which is swallowed and leaves Json
                // in place.
                try { format = (DataFormat)Enum.Parse(typeof(DataFormat), foundedValue, true); }
                catch (ArgumentException) { }
            }

            // If the key is present but its value is not "true" or "false" in some casing,
            // TryParse writes false. A value such as "yes" therefore means uncompressed.
            if (defaultParamsDict.TryGetValue("compressed", out foundedValue)
                && bool.TryParse(foundedValue, out compressed))
            {

            }

            var headers = new Dictionary<string, string>
                      {
                          {"Content-Type", DataFormatHelper.ConvertToContentType(format)},
                          {
                              "Content-Encoding",
                              compressed
                                  ? "gzip"
                                  : format == DataFormat.Protocol ? "binary" : "UTF-8"
                              }, 
                      };
            // Declared outside the try so that the general catch can reparse whatever body was
            // received.
            string text = string.Empty;
            // Only the plain-text case uses GetAsync. Protocol format or a compressed reply is
            // fetched as raw bytes in the else branch so that the stream deserializer can handle
            // it.
            if (format != DataFormat.Protocol && compressed == false)
            {
                ListResultV3<UserV3> r = null;
                try
                {
                    text = await api.GetAsync(Routes.MultiUser, query);
                    r = SerializationHelper.Deserialize<ListResultV3<UserV3>>(text, format);
                    if (r.ResultCode != EnumResultCode.Success)
                    {
                        // This throw happens inside the try, so the general catch below intercepts
                        // it, deserializes text again and throws an equivalent APIException with
                        // status 0. The caller never receives a non-success result as a return
                        // value.
                        throw new APIException<ListResultV3<UserV3>>(SerializationHelper.Deserialize<ListResultV3<UserV3>>(text, format), 0);
                    }
                }
                catch (WebException err)
                {
                    // Stays null if the error body could not be read, and the InternalError
                    // fallback then carries a null DebugInfo.
                    string content = null;
                    try
                    {
                        ListResultV3<UserV3> errorObj = null;
                        if (err.Response != null)
                        {
                            bool isGzipStream = false;
                            // The error body is decompressed only when the server labels it gzip.
                            // The compressed flag is false on this path, so the header is the only
                            // signal.
                            if (err.Response.Headers["Content-Encoding"] == "gzip")
                            {
                                isGzipStream = true;
                            }
                            using (Stream stream = err.Response.GetResponseStream())
                            using (Stream decompressor = isGzipStream ? (Stream)new GZipStream(stream, CompressionMode.Decompress) : stream)
                            using (StreamReader sr = new StreamReader(decompressor, Encoding.UTF8))
                            {
                                content = sr.ReadToEnd();
                            }
                            // When the error body parses into the result type, the server's own
                            // ResultCode and details are kept. The objects built below are used
                            // only when parsing yields null.
                            errorObj = SerializationHelper.Deserialize<ListResultV3<UserV3>>(content, format);
                            if (errorObj == null)
                            {
                                HttpWebResponse errorResponse = err.Response as HttpWebResponse;
                                // A 404 with an unparsable body is reported as ResultCode -1, the
                                // same code used when no response arrived at all. Any other status
                                // keeps the raw body in DebugInfo.
                                if (errorResponse != null && errorResponse.StatusCode == HttpStatusCode.NotFound)
                                {
                                    errorObj = new ListResultV3<UserV3>() { ResultCode = (EnumResultCode)(-1) };
                                }
                                else
                                {
                                    errorObj = new ListResultV3<UserV3>() { ResultCode = EnumResultCode.InternalError, DebugInfo = content };
                                }

                            }

                        }
                        else
                        {
                            errorObj = new ListResultV3<UserV3>() { ResultCode = (EnumResultCode)(-1) };
                        }
                        // err.Status carries the WebExceptionStatus, which lets the caller tell,
                        // for example, a ProtocolError from a ConnectFailure.
                        throw new APIException<ListResultV3<UserV3>>(errorObj, err.Status);
                    }
                    catch (APIException)
                    {
                        // Lets the exception built above pass out unchanged instead of being
                        // replaced by the generic fallback in the next clause.
                        throw;
                    }
                    catch (Exception)
                    {
                        // Reached when reading, decompressing or parsing the error body itself
                        // fails.
                        var errobj = new ListResultV3<UserV3>() { ResultCode = EnumResultCode.InternalError, DebugInfo = content };
                        throw new APIException<ListResultV3<UserV3>>(errobj, err.Status);
                    }
                }
                catch (Exception)
                {
                    // Covers non-web failures from GetAsync, a failed parse, a null result read at
                    // r.ResultCode, and the non-success throw above. An exception thrown from the
                    // WebException clause never arrives here, because sibling catch clauses do not
                    // see each other's throws.
                    try
                    {
                        var errobj = SerializationHelper.Deserialize<ListResultV3<UserV3>>(text, format);
                        throw new APIException<ListResultV3<UserV3>>(errobj, 0);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // When text cannot be parsed, the payload type becomes ErrorResultV3, so a
                        // handler that catches only APIException<ListResultV3<UserV3>> will miss
                        // this case.
                        var errobj = new ErrorResultV3() { ResultCode = EnumResultCode.InternalError, DebugInfo = text };
                        throw new APIException<ErrorResultV3>(errobj, 0);
                    }
                }

                // Reached only with a Success result, since every other outcome of the try ends in
                // a throw.
                return r;
            }
            else
            {
                byte[] bytes = null;
                try
                {
                    // The compressed flag is passed along so that the stream deserializer knows
                    // how the payload was sent.
                    bytes = await api.GetDataAsync(Routes.MultiUser, query);
                    var r = SerializationHelper.DeserializeStream<ListResultV3<UserV3>>(new MemoryStream(bytes), format, compressed);
                    // As on the text path, a non-success code is thrown, not returned.
                    if (r.ResultCode != EnumResultCode.Success)
                    {
                        // As on the text path, this throw is caught by the general catch, which
                        // deserializes the bytes again and rethrows with status 0.
                        throw new APIException<ListResultV3<UserV3>>(r, 0);
                    }
                    return r;
                }
                catch (WebException err)
                {
                    byte[] content = null;
                    try
                    {
                        ListResultV3<UserV3> errorObj = null;
                        if (err.Response != null)
                        {
                            // Unlike the text path, the raw error bytes are read without checking
                            // Content-Encoding. They are decoded with the same format and
                            // compressed settings as a normal reply.
                            content = Raldavan.Common.StreamHelper.ReadToEnd(err.Response.GetResponseStream(), false);
                            errorObj = SerializationHelper.DeserializeStream<ListResultV3<UserV3>>(new MemoryStream(content), format, compressed);
                        }
                        // With no response, errorObj is still null here, so the exception carries
                        // a null payload together with err.Status.
                        throw new APIException<ListResultV3<UserV3>>(errorObj, err.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // A failure while reading or parsing the error bytes reports InternalError
                        // with status 0, whereas the text path keeps err.Status in the same
                        // situation.
                        throw new APIException<ListResultV3<UserV3>>(new ListResultV3<UserV3>() { ResultCode = EnumResultCode.InternalError }, 0);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // If GetDataAsync failed, bytes is still null, and new MemoryStream(null)
                        // throws ArgumentNullException. The next clauses turn that into an
                        // InternalError result.
                        var errobj = SerializationHelper.DeserializeStream<ListResultV3<UserV3>>(new MemoryStream(bytes), format, compressed);
                        throw new APIException<ListResultV3<UserV3>>(errobj, 0);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<ListResultV3<UserV3>>(new ListResultV3<UserV3>() { ResultCode = EnumResultCode.InternalError }, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Fetches the User/Feed route. A null req is accepted and sends only what
        /// AppendDefaultParameters adds. A non-null req contributes paging, tokens, identity,
        /// culture, device, screen and client fields.
        /// </summary>
        public async Task<MyFeedResult> FeedAsync(UserFeedRequestV3 req)
        {
            var query = new Query();
            if (req != null)
            {
                query.Add("pageindex", this.format(req.PageIndex));
                query.Add("pagesize", this.format(req.PageSize));
                query.Add("userid", this.format(req.UserId));
                query.Add("querytoken", this.format(req.QueryToken));
                query.Add("continuationtoken", this.format(req.ContinuationToken));
                query.Add("pregenerated", this.format(req.Pregenerated));
                query.Add("token", this.format(req.Token));
                query.Add("uniqueid", this.format(req.UniqueId));
                query.Add("countrycode", this.format(req.CountryCode));
                query.Add("osversion", this.format(req.OsVersion));
                query.Add("clientversion", this.format(req.ClientVersion));
                query.Add("currentuiculture", this.format(req.CurrentUICulture));
                query.Add("currentculture", this.format(req.CurrentCulture));
                query.Add("schemaversion", this.format(req.SchemaVersion));
                // Sent to the server as a parameter. As in MultiUserAsync, the transport choice
                // below comes from the defaults dictionary instead.
                query.Add("format", this.format(req.Format));
                query.Add("networkinterfacetype", this.format(req.NetworkInterfaceType));
                query.Add("screenpixelheight", this.format(req.ScreenPixelHeight));
                query.Add("screenpixelwidth", this.format(req.ScreenPixelWidth));
                query.Add("statistics", this.format(req.Statistics));
                query.Add("nocache", this.format(req.NoCache));
                query.Add("companionapp", this.format(req.CompanionApp));
                query.Add("previewmode", this.format(req.PreviewMode));
                query.Add("deviceid", this.format(req.DeviceId));
                query.Add("region", this.format(req.Region));
                query.Add("devicetype", this.format(req.DeviceType));
                query.Add("platformfilter", this.format(req.PlatformFilter));
                query.Add("clientplatform", this.format(req.ClientPlatform));
                query.Add("clientappid", this.format(req.ClientAppId));
            }
            DataFormat format = DataFormat.Json;
            bool compressed = false;
            // Uses the same selection as MultiUserAsync: format is parsed ignoring case with Json
            // as the fallback, and compressed is true only for a value that parses as true.
            var defaultParamsDict = this.api.AppendDefaultParameters(query);
            string foundValue;
            if (defaultParamsDict.TryGetValue("format", out foundValue))
            {
                try
                {
                    format = (DataFormat)Enum.Parse(typeof(DataFormat), foundValue, true);
                }
                catch (ArgumentException)
                {
                }
            }
            if (defaultParamsDict.TryGetValue("compressed", out foundValue) && bool.TryParse(foundValue, out compressed))
            {
            }
            var headers = new Dictionary<string, string>();
            headers.Add("Content-Type", DataFormatHelper.ConvertToContentType(format));
            headers.Add("Content-Encoding", compressed ? "gzip" : ((format == DataFormat.Protocol) ? "binary" : "UTF-8"));
            string text = string.Empty;
            // Only the uncompressed, non-Protocol case is read as text. Every other combination
            // falls through to the byte path after this block.
            if ((format != DataFormat.Protocol) && !compressed)
            {
                MyFeedResult result = null;
                try
                {
                    text = await this.api.GetAsync("User/Feed", query);
                    result = SerializationHelper.Deserialize<MyFeedResult>(text, format);
                    if (result.ResultCode != EnumResultCode.Success)
                    {
                        // The body is deserialized a second time for the exception. This throw is
                        // then caught by the general catch below, which parses text once more and
                        // rethrows with status 0.
                        MyFeedResult model = SerializationHelper.Deserialize<MyFeedResult>(text, format);
                        throw new APIException<MyFeedResult>(model, 0);
                    }
                }
                catch (WebException exception)
                {
                    string content = null;
                    try
                    {
                        MyFeedResult errorObj = null;
                        if (exception.Response != null)
                        {
                            bool isGzipStream = false;
                            // The HttpRequestHeader.ContentEncoding indexer resolves to the same
                            // Content-Encoding header that MultiUserAsync reads by name.
                            if (exception.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                isGzipStream = true;
                            }
                            using (Stream stream = exception.Response.GetResponseStream())
                            {
                                using (Stream decompressor = isGzipStream ? new GZipStream(stream, CompressionMode.Decompress) : stream)
                                {
                                    using (StreamReader reader = new StreamReader(decompressor, Encoding.UTF8))
                                    {
                                        content = reader.ReadToEnd();
                                    }
                                }
                            }
                            // A parsed error body keeps the server's ResultCode. The synthesized
                            // results below are used only when parsing yields null.
                            errorObj = SerializationHelper.Deserialize<MyFeedResult>(content, format);
                            if (errorObj == null)
                            {
                                HttpWebResponse response = exception.Response as HttpWebResponse;
                                // A 404 with an unparsable body maps to -1, matching the
                                // no-response case. Other statuses keep the raw body in DebugInfo.
                                if ((response != null) && (response.StatusCode == HttpStatusCode.NotFound))
                                {
                                    errorObj = new MyFeedResult
                                    {
                                        ResultCode = (EnumResultCode)(-1)
                                    };
                                }
                                else
                                {
                                    errorObj = new MyFeedResult
                                    {
                                        ResultCode = EnumResultCode.InternalError,
                                        DebugInfo = content
                                    };
                                }
                            }
                        }
                        else
                        {
                            errorObj = new MyFeedResult
                            {
                                ResultCode = (EnumResultCode)(-1)
                            };
                        }
                        // The WebExceptionStatus travels with the payload so that callers can tell
                        // network failures from server errors.
                        throw new APIException<MyFeedResult>(errorObj, exception.Status);
                    }
                    catch (APIException)
                    {
                        // Keeps the APIException just built from being replaced by the
                        // InternalError fallback that follows.
                        throw;
                    }
                    catch (Exception)
                    {
                        MyFeedResult fallbackResult = new MyFeedResult
                        {
                            ResultCode = EnumResultCode.InternalError,
                            DebugInfo = content
                        };
                        throw new APIException<MyFeedResult>(fallbackResult, exception.Status);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // Reached for non-web failures, parse failures, a null result and the
                        // non-success throw above, but not for exceptions raised in the
                        // WebException clause.
                        MyFeedResult errorResult = SerializationHelper.Deserialize<MyFeedResult>(text, format);
                        throw new APIException<MyFeedResult>(errorResult, 0);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // This fallback switches the payload type to ErrorResultV3, exactly as
                        // MultiUserAsync does.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3
                        {
                            ResultCode = EnumResultCode.InternalError,
                            DebugInfo = text
                        }, 0);
                    }
                }
                return result;
            }
            // Reached only for Protocol format or a compressed reply, because the text branch
            // always returns or throws.
            byte[] bytes = null;
            try
            {
                bytes = await this.api.GetDataAsync("User/Feed", query);
                MyFeedResult binaryResult = SerializationHelper.DeserializeStream<MyFeedResult>(new MemoryStream(bytes), format, compressed);
                // As on the text path, a non-success code is thrown, not returned.
                if (binaryResult.ResultCode != EnumResultCode.Success)
                {
                    // This throw is caught by the general catch below, which deserializes the
                    // bytes again and rethrows with status 0.
                    throw new APIException<MyFeedResult>(binaryResult, 0);
                }
                return binaryResult;
            }
            catch (WebException exception)
            {
                byte[] content = null;
                try
                {
                    MyFeedResult errorResult = null;
                    if (exception.Response != null)
                    {
                        // The error body is read raw, with no Content-Encoding check, and decoded
                        // with the reply's format and compressed settings. Without a response,
                        // errorResult stays null.
                        content = StreamHelper.ReadToEnd(exception.Response.GetResponseStream(), false);
                        errorResult = SerializationHelper.DeserializeStream<MyFeedResult>(new MemoryStream(content), format, compressed);
                    }
                    throw new APIException<MyFeedResult>(errorResult, exception.Status);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (Exception)
                {
                    // A failure while handling the error bytes gives InternalError with status 0,
                    // dropping the WebExceptionStatus.
                    throw new APIException<MyFeedResult>(new MyFeedResult
                    {
                        ResultCode = EnumResultCode.InternalError
                    }, 0);
                }
            }
            catch (Exception)
            {
                try
                {
                    // If GetDataAsync failed, bytes is still null, so the MemoryStream constructor
                    // throws ArgumentNullException and the InternalError fallback below is used.
                    MyFeedResult errorResult = SerializationHelper.DeserializeStream<MyFeedResult>(new MemoryStream(bytes), format, compressed);
                    throw new APIException<MyFeedResult>(errorResult, 0);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (Exception)
                {
                    throw new APIException<MyFeedResult>(new MyFeedResult
                    {
                        ResultCode = EnumResultCode.InternalError
                    }, 0);
                }
            }
        }
    }
}
