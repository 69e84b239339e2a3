/*
 * Registers an account with the V3 service through a GET call, either anonymously or from a
 * Facebook request, and returns the parsed RegisterResultV3. Both methods follow the same steps.
 * Request properties become query parameters, the base api appends its default parameters, and the
 * "format" and "compressed" defaults choose between a text path (GetAsync with string
 * deserialization) and a byte path (GetDataAsync with stream deserialization). A reply that parses
 * but has a ResultCode other than Success is thrown as an APIException instead of being returned.
 * Transport and parse failures are also turned into APIException, mostly with ResultCode
 * NetworkError, so callers deal with one exception family.
 */
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using Raldavan.Common;
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using DraneNo.WindowsPhone8.Model.REST;
using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
using DataFormatHelper = DraneNo.WindowsPhone8.Model.REST.DataFormatHelper;

namespace DraneNo.ApiV3
{
    /// <summary>
    /// Contains all calls in the User calling domain
    /// </summary>
    public partial class UserAPI : DraneNoAPIV3Base
    {
        /// <summary>
        /// Performs anonymous account registration.
        /// </summary>
        /// <param name="req">Request object</param>
        public async Task<RegisterResultV3> RegisterAnonymousAsync(PersonalizedRequest req)
        {
            // Each request property is passed through this.format and stored under a lowercase
            // key, so the query has the same key set on every call with a non-null request.
            var q = new Query();
            // With a null request the query stays empty here, and only what
            // AppendDefaultParameters adds reaches the server.
            if (req != null)
            {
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

            // Without overriding defaults, df is the enum's zero value and compressed is false,
            // and these two values alone pick the path below.
            DataFormat df = default(DataFormat);
            bool compressed = false;

            /* -- handle defaults - begin */
            var defaults = base.api.AppendDefaultParameters(q);
            string val = null;
            // The format default is parsed case-insensitively, so "binary" and "BINARY" both give
            // Binary. An unrecognised name throws ArgumentException, which is swallowed, and df
            // keeps its default.
            if (defaults.TryGetValue("format", out val))
            {
                try
                {
                    df = (DataFormat)Enum.Parse(typeof(DataFormat), val, true);
                }
                catch (ArgumentException)
                {
                }
            }
            // bool.TryParse accepts "true" or "False" in any case. Other text, such as "1" or
            // "yes", fails to parse and leaves compressed false.
            if (defaults.TryGetValue("compressed", out val))
            {
                bool l;
                if (bool.TryParse(val, out l))
                {
                    compressed = l;
                }
            }
            /* -- handle defaults - end */

            var additionalHeaders = new Dictionary<string, string>();
            additionalHeaders.Add("Content-Type", df.ConvertToContentType());
            additionalHeaders.Add("Content-Encoding", compressed ? "gzip" : df == DataFormat.Binary ? "binary" : "UTF-8");

            // The text path runs only for an uncompressed, non-Binary format. For example, Binary
            // with compressed false, or any format with compressed true, skips this block and
            // continues to the byte path below.
            if (df != DataFormat.Binary && compressed == false)
            {
                // responseStr starts empty so the general catch below can always pass it to the
                // deserializer, even when GetAsync failed before returning any text.
                string responseStr = string.Empty;
                try
                {
                    responseStr = await api.GetAsync("User/RegisterAnonymous", q, null, null);
                    RegisterResultV3 registerResult = SerializationHelper.Deserialize<RegisterResultV3>(responseStr, df);
                    if (registerResult.ResultCode != EnumResultCode.Success)
                    {
                        // This throw is inside the try, so the general catch further down handles
                        // it. That catch parses responseStr again and throws an equivalent
                        // APIException with status Success.
                        throw new APIException<RegisterResultV3>(SerializationHelper.Deserialize<RegisterResultV3>(responseStr, df), WebExceptionStatus.Success);
                    }
                    return registerResult;
                }
                catch (WebException wex)
                {
                    // debugInfo is declared outside the inner try so the fallback below can attach
                    // whatever body text was read before a failure.
                    string debugInfo = null;
                    try
                    {
                        RegisterResultV3 error = null;
                        if (wex.Response != null)
                        {
                            // The error body is decompressed only when the reply's
                            // Content-Encoding header is gzip. It is then read as UTF-8 text and
                            // parsed with the same df as a successful reply.
                            bool gzipped = wex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip";
                            using (var responseStream = wex.Response.GetResponseStream())
                            using (var stream = gzipped ? (Stream)new GZipStream(responseStream, CompressionMode.Decompress) : responseStream)
                            using (var reader = new StreamReader(stream, Encoding.UTF8))
                            {
                                debugInfo = reader.ReadToEnd();
                            }
                            error = SerializationHelper.Deserialize<RegisterResultV3>(debugInfo, df);
                            // If the body does not parse into a result, HTTP 404 maps to
                            // NetworkError. Any other status maps to Unknown, and the raw body is
                            // kept in DebugInfo for diagnosis.
                            if (error == null)
                            {
                                // Both branches set ResultCode to NetworkError and differ only in
                                // DebugInfo. For example, a 500 reply with an unparseable HTML
                                // page keeps that page as DebugInfo, while a 404 keeps nothing.
                                error = wex.Response is HttpWebResponse && ((HttpWebResponse)wex.Response).StatusCode == HttpStatusCode.NotFound ? new RegisterResultV3
                                {
                                    ResultCode = EnumResultCode.NetworkError
                                } : new RegisterResultV3
                                {
                                    ResultCode = EnumResultCode.NetworkError,
                                    DebugInfo = debugInfo
                                };
                            }
                        }
                        else
                        {
                            // No response means the request never got an HTTP reply, for example
                            // on a connection failure, and this is reported as NetworkError.
                            error = new RegisterResultV3
                            {
                                ResultCode = EnumResultCode.NetworkError
                            };
                        }

                        // The WebException status travels with the result, for example
                        // ProtocolError for an HTTP error reply, so callers can tell an error
                        // reply apart from a failed connection.
                        throw new APIException<RegisterResultV3>(error, wex.Status);
                    }
                    catch (APIException)
                    {
                        // Lets the APIException built above pass through unchanged. Without this
                        // clause, the catch below would replace it with a bare NetworkError
                        // result.
                        throw;
                    }
                    catch (Exception)
                    {
                        // Reached when reading, decompressing or parsing the error body throws.
                        // DebugInfo holds the body text if ReadToEnd completed, and null
                        // otherwise.
                        throw new APIException<RegisterResultV3>(new RegisterResultV3
                        {
                            ResultCode = EnumResultCode.NetworkError,
                            DebugInfo = debugInfo
                        }, wex.Status);
                    }
                }
                catch (Exception)
                {
                    // Catches everything else raised in the try above: the APIException for a
                    // non-Success code, a NullReferenceException when deserialization returned
                    // null, and any non-WebException failure from GetAsync.
                    try
                    {
                        // For a non-Success reply this rebuilds the same result from the same
                        // text. If GetAsync threw before returning, responseStr is still the empty
                        // string.
                        RegisterResultV3 error = SerializationHelper.Deserialize<RegisterResultV3>(responseStr, df);
                        throw new APIException<RegisterResultV3>(error, WebExceptionStatus.Success);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // When parsing again also throws, the last fallback wraps the raw text in
                        // an ErrorResultV3 with NetworkError instead of a RegisterResultV3.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3
                        {
                            ResultCode = EnumResultCode.NetworkError,
                            DebugInfo = responseStr
                        }, WebExceptionStatus.Success);
                    }
                }
            }
            // binaryData stays null until GetDataAsync returns. The general catch at the end of
            // this method depends on that when the call itself fails.
            byte[] binaryData = null;
            try
            {
                binaryData = await api.GetDataAsync("User/RegisterAnonymous", q);
                // The compressed flag tells the deserializer to unpack the bytes. As on the text
                // path, a reply with a result code other than Success is raised as an APIException.
                RegisterResultV3 binaryResult = SerializationHelper.DeserializeStream<RegisterResultV3>(new MemoryStream(binaryData), df, compressed);
                if (binaryResult.ResultCode != EnumResultCode.Success)
                {
                    throw new APIException<RegisterResultV3>(binaryResult, WebExceptionStatus.Success);
                }
                return binaryResult;
            }
            catch (WebException wex)
            {
                try
                {
                    RegisterResultV3 error = null;
                    if (wex.Response != null)
                    {
                        var errorResponse = wex.Response;
                        // The error bytes are read as they arrive, without checking
                        // Content-Encoding. As on success, only the compressed flag from the
                        // defaults decides whether they are unpacked.
                        binaryData = Raldavan.Common.StreamHelper.ReadToEnd(errorResponse.GetResponseStream(), false);
                        error = SerializationHelper.DeserializeStream<RegisterResultV3>(new MemoryStream(binaryData), df, compressed);
                    }
                    else
                    {
                        // No response is reported as NetworkError, as on the text path.
                        error = new RegisterResultV3
                        {
                            ResultCode = EnumResultCode.NetworkError
                        };
                    }

                    // As on the text path, this exception passes through the APIException rethrow
                    // below and keeps the WebException status.
                    throw new APIException<RegisterResultV3>(error, wex.Status);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (Exception)
                {
                    // Any failure while reading or parsing the binary error body becomes a plain
                    // NetworkError. Unlike the text path, the status here is Success and not
                    // wex.Status.
                    throw new APIException<RegisterResultV3>(new RegisterResultV3
                    {
                        ResultCode = EnumResultCode.NetworkError
                    }, WebExceptionStatus.Success);
                }
            }
            catch (Exception)
            {
                try
                {
                    // If GetDataAsync threw something other than a WebException, binaryData is
                    // still null, so new MemoryStream(null) throws ArgumentNullException and the
                    // catch below returns a plain NetworkError. For the non-Success throw above,
                    // parsing again rebuilds the same result.
                    RegisterResultV3 error = SerializationHelper.DeserializeStream<RegisterResultV3>(new MemoryStream(binaryData), df, compressed);
                    throw new APIException<RegisterResultV3>(error, WebExceptionStatus.Success);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (Exception)
                {
                    throw new APIException<RegisterResultV3>(new RegisterResultV3
                    {
                        ResultCode = EnumResultCode.NetworkError
                    }, WebExceptionStatus.Success);
                }
            }
        }

        /// <summary>
        /// Performs account registration with Facebook.
        /// </summary>
        /// <param name="req">Request object</param>
        public async Task<RegisterResultV3> RegisterWithFacebookAsync(RegisterWithFacebookRequest req)
        {
            // The query keys and their order are the same as in RegisterAnonymousAsync. The two
            // method bodies match apart from the endpoint path, User/RegisterWithFacebook.
            var q = new Query();
            // A null request sends only the default parameters that AppendDefaultParameters adds.
            if (req != null)
            {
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

            DataFormat df = default(DataFormat);
            bool compressed = false;

            /* -- handle defaults - begin */
            var defaults = base.api.AppendDefaultParameters(q);
            string val = null;
            if (defaults.TryGetValue("format", out val))
            {
                try
                {
                    // Parsing ignores case. An unknown format name is swallowed, and df keeps the
                    // enum's zero value.
                    df = (DataFormat)Enum.Parse(typeof(DataFormat), val, true);
                }
                catch (ArgumentException)
                {
                }
            }
            if (defaults.TryGetValue("compressed", out val))
            {
                bool l;
                // Only text that bool.TryParse accepts changes compressed. Anything else leaves
                // the text path available.
                if (bool.TryParse(val, out l))
                {
                    compressed = l;
                }
            }
            /* -- handle defaults - end */

            var additionalHeaders = new Dictionary<string, string>();
            additionalHeaders.Add("Content-Type", df.ConvertToContentType());
            additionalHeaders.Add("Content-Encoding", compressed ? "gzip" : df == DataFormat.Binary ? "binary" : "UTF-8");

            // As in the anonymous call, only an uncompressed, non-Binary format uses GetAsync.
            // Every other combination falls through to GetDataAsync.
            if (df != DataFormat.Binary && compressed == false)
            {
                string responseStr = string.Empty;
                try
                {
                    responseStr = await api.GetAsync("User/RegisterWithFacebook", q, null, null);
                    RegisterResultV3 registerResult = SerializationHelper.Deserialize<RegisterResultV3>(responseStr, df);
                    if (registerResult.ResultCode != EnumResultCode.Success)
                    {
                        // The general catch below handles this throw, parses responseStr again and
                        // throws an equivalent APIException with status Success.
                        throw new APIException<RegisterResultV3>(SerializationHelper.Deserialize<RegisterResultV3>(responseStr, df), WebExceptionStatus.Success);
                    }
                    return registerResult;
                }
                catch (WebException wex)
                {
                    string debugInfo = null;
                    try
                    {
                        RegisterResultV3 error = null;
                        if (wex.Response != null)
                        {
                            // The error body is unzipped only when its Content-Encoding header is
                            // gzip, then read as UTF-8 for parsing and DebugInfo.
                            bool gzipped = wex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip";
                            using (var responseStream = wex.Response.GetResponseStream())
                            using (var stream = gzipped ? (Stream)new GZipStream(responseStream, CompressionMode.Decompress) : responseStream)
                            using (var reader = new StreamReader(stream, Encoding.UTF8))
                            {
                                debugInfo = reader.ReadToEnd();
                            }
                            error = SerializationHelper.Deserialize<RegisterResultV3>(debugInfo, df);
                            // If the body does not parse, HTTP 404 maps to NetworkError. Any other
                            // status maps to Unknown, with the raw body kept in DebugInfo.
                            if (error == null)
                            {
                                // Both outcomes use NetworkError. Only a status other than 404
                                // keeps the unparseable body text as DebugInfo.
                                error = wex.Response is HttpWebResponse && ((HttpWebResponse)wex.Response).StatusCode == HttpStatusCode.NotFound ? new RegisterResultV3
                                {
                                    ResultCode = EnumResultCode.NetworkError
                                } : new RegisterResultV3
                                {
                                    ResultCode = EnumResultCode.NetworkError,
                                    DebugInfo = debugInfo
                                };
                            }
                        }
                        else
                        {
                            // No response means no HTTP reply was received, and this is reported
                            // as NetworkError.
                            error = new RegisterResultV3
                            {
                                ResultCode = EnumResultCode.NetworkError
                            };
                        }

                        // The exception carries wex.Status, so an HTTP error reply and a failed
                        // connection can be told apart.
                        throw new APIException<RegisterResultV3>(error, wex.Status);
                    }
                    catch (APIException)
                    {
                        // Rethrows the APIException from above so the catch below does not replace
                        // it.
                        throw;
                    }
                    catch (Exception)
                    {
                        // A failure while reading or parsing the error body yields NetworkError,
                        // with whatever text was read so far, or null.
                        throw new APIException<RegisterResultV3>(new RegisterResultV3
                        {
                            ResultCode = EnumResultCode.NetworkError,
                            DebugInfo = debugInfo
                        }, wex.Status);
                    }
                }
                catch (Exception)
                {
                    // Also receives the non-Success APIException and a NullReferenceException from
                    // a null parse result, and rebuilds the error from responseStr.
                    try
                    {
                        RegisterResultV3 error = SerializationHelper.Deserialize<RegisterResultV3>(responseStr, df);
                        throw new APIException<RegisterResultV3>(error, WebExceptionStatus.Success);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // When even that parse throws, the raw text is sent out inside an
                        // ErrorResultV3 with NetworkError.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3
                        {
                            ResultCode = EnumResultCode.NetworkError,
                            DebugInfo = responseStr
                        }, WebExceptionStatus.Success);
                    }
                }
            }
            // binaryData stays null if GetDataAsync fails, and the final catch relies on this.
            byte[] binaryData = null;
            try
            {
                binaryData = await api.GetDataAsync("User/RegisterWithFacebook", q);
                // The compressed flag tells the deserializer to unpack the bytes. As on the text
                // path, a reply with a result code other than Success is raised as an APIException.
                RegisterResultV3 binaryResult = SerializationHelper.DeserializeStream<RegisterResultV3>(new MemoryStream(binaryData), df, compressed);
                if (binaryResult.ResultCode != EnumResultCode.Success)
                {
                    throw new APIException<RegisterResultV3>(binaryResult, WebExceptionStatus.Success);
                }
                return binaryResult;
            }
            catch (WebException wex)
            {
                try
                {
                    RegisterResultV3 error = null;
                    if (wex.Response != null)
                    {
                        var errorResponse = wex.Response;
                        // The raw error bytes are unpacked only when the compressed default is
                        // true, whatever the reply headers say.
                        binaryData = Raldavan.Common.StreamHelper.ReadToEnd(errorResponse.GetResponseStream(), false);
                        error = SerializationHelper.DeserializeStream<RegisterResultV3>(new MemoryStream(binaryData), df, compressed);
                    }
                    else
                    {
                        error = new RegisterResultV3
                        {
                            ResultCode = EnumResultCode.NetworkError
                        };
                    }

                    // Passes through the APIException rethrow below with the WebException status
                    // kept.
                    throw new APIException<RegisterResultV3>(error, wex.Status);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (Exception)
                {
                    // Any exception while handling the binary error body becomes NetworkError with
                    // status Success.
                    throw new APIException<RegisterResultV3>(new RegisterResultV3
                    {
                        ResultCode = EnumResultCode.NetworkError
                    }, WebExceptionStatus.Success);
                }
            }
            catch (Exception)
            {
                try
                {
                    // A null binaryData makes the MemoryStream constructor throw
                    // ArgumentNullException, so a failed call without a WebException ends as a
                    // plain NetworkError.
                    RegisterResultV3 error = SerializationHelper.DeserializeStream<RegisterResultV3>(new MemoryStream(binaryData), df, compressed);
                    throw new APIException<RegisterResultV3>(error, WebExceptionStatus.Success);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (Exception)
                {
                    throw new APIException<RegisterResultV3>(new RegisterResultV3
                    {
                        ResultCode = EnumResultCode.NetworkError
                    }, WebExceptionStatus.Success);
                }
            }
        }
    }
}
