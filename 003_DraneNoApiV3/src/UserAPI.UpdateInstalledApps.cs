/*
 * Reports the user's installed apps to the User/UpdateInstalledApps endpoint and returns the
 * server's BaseResultV3, turning failures in the call and the decode into APIException. Request
 * properties are formatted into query values. The parameters returned by AppendDefaultParameters
 * pick the response format and compression, and that choice sends the call down one of two paths.
 * The byte path issues a GET through GetDataAsync with the query alone, while the text path posts
 * the serialized request body with its own content type and progress notification. Error bodies
 * are decoded in the chosen format, and the text path inflates them first when the server marks
 * them gzip.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Raldavan.Common;
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;
using DraneNo.WindowsPhone8.Model.REST;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using System.IO;
using System.Threading.Tasks;
using System.Text;
using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
using DataFormatHelper = DraneNo.WindowsPhone8.Model.REST.DataFormatHelper;

namespace DraneNo.ApiV3
{
    /// <summary>
    /// A class to support the API User functions
    /// </summary>
	public partial class UserAPI : DraneNoAPIV3Base
	{
        /// <summary>
        /// Update user's installed apps
        /// </summary>
        /// <param name="req"></param>
        /// <param name="notifyAfterBytes">send notification for notifyAfterBytes * chunkTimeout</param>
        /// <param name="notification">notification handler</param>
        /// <param name="chunkTimeout">send notification for notifyAfterBytes * chunkTimeout</param>
        /// <returns></returns>
        public async Task<BaseResultV3> UpdateInstalledAppsAsync(UpdateInstalledAppsRequest req,
            int notifyAfterBytes = 128, Action<long, long> notification = null, int chunkTimeout = 500)
        {
            var query = new Query();
            // With req null the query stays empty, and the text path then fails on req.Body inside
            // its try, ending in the generic catch below.
            if (req != null)
            {
                // The body entry holds the formatted request body, and the same Body object is
                // also streamed as the post content on the text path.
                query["body"] = this.format(req.Body);
                query["token"] = this.format(req.Token);
                query["uniqueid"] = this.format(req.UniqueId);
                query["countrycode"] = this.format(req.CountryCode);
                query["osversion"] = this.format(req.OsVersion);
                query["clientversion"] = this.format(req.ClientVersion);
                query["currentuiculture"] = this.format(req.CurrentUICulture);
                query["currentculture"] = this.format(req.CurrentCulture);
                query["schemaversion"] = this.format(req.SchemaVersion);
                query["format"] = this.format(req.Format);
                query["networkinterfacetype"] = this.format(req.NetworkInterfaceType);
                query["screenpixelheight"] = this.format(req.ScreenPixelHeight);
                query["screenpixelwidth"] = this.format(req.ScreenPixelWidth);
                query["statistics"] = this.format(req.Statistics);
                query["nocache"] = this.format(req.NoCache);
                query["companionapp"] = this.format(req.CompanionApp);
                query["previewmode"] = this.format(req.PreviewMode);
                query["deviceid"] = this.format(req.DeviceId);
                query["region"] = this.format(req.Region);
                query["devicetype"] = this.format(req.DeviceType);
                query["platformfilter"] = this.format(req.PlatformFilter);
                query["clientplatform"] = this.format(req.ClientPlatform);
                query["clientappid"] = this.format(req.ClientAppId);
            }

            // These stay Json and uncompressed unless the returned parameters say otherwise.
            DataFormat responseFormat = DataFormat.Json;
            bool responseCompressed = false;

            // The format and compressed choices come from what AppendDefaultParameters returns,
            // while query itself is what gets sent.
            var parameters = this.api.AppendDefaultParameters(query);
            if (parameters.TryGetValue("format", out string str)) // Builds format enum mapping
            {
                try
                {
                    // The parse ignores case. An unknown name throws ArgumentException, which is
                    // swallowed so Json stays.
                    responseFormat = (DataFormat)Enum.Parse(typeof(DataFormat), str, true);
                }
                catch (ArgumentException)
                {

                }
            }

            // Only a value that bool.TryParse accepts, true or false in any case, changes the
            // flag.
            if (parameters.TryGetValue("compressed", out str) && bool.TryParse(str, out bool compressed))
            {
                responseCompressed = compressed;
            }


            // For example, Binary without compression gives Content-Encoding binary, any
            // compressed format gives gzip, and Json alone gives UTF-8. The text path replaces
            // Content-Type with the body's own type.
            var headers = new Dictionary<string, string>()
            {
                { "Content-Type", responseFormat.ConvertToContentType() },
                { "Content-Encoding", responseCompressed ? "gzip" : (responseFormat == DataFormat.Binary ? "binary" : "UTF-8") }
            };

            if (responseFormat == DataFormat.Binary || responseCompressed)
            {
                // Kept outside the try so the general catch can attempt a second decode of the
                // same bytes.
                byte[] resultBytes = null;
                try
                {
                    // This path issues a GET with the query only; no headers, body or progress
                    // arguments are passed, so the notification callback is not called here.
                    resultBytes = await this.api.GetDataAsync("User/UpdateInstalledApps", query);
                    // Bytes are decoded in the chosen format and inflated first when
                    // responseCompressed is set; a decode failure goes to the general catch.
                    return SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(resultBytes), responseFormat, responseCompressed);
                }
                catch (WebException ex)
                {
                    byte[] result = null;
                    try
                    {
                        BaseResultV3 wex = null;
                        if (ex.Response != null)
                        {
                            // The error body is read in full and decoded exactly like a success
                            // reply.
                            result = ex.Response.GetResponseStream().ReadToEnd(false);
                            wex = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(result), responseFormat, responseCompressed);
                        }

                        // A null decode result or a missing response both end as UnknownError with
                        // UnknownError, dropping the original status.
                        if (wex != null)
                            throw new APIException<BaseResultV3>(wex, ex.Status);
                        throw new APIException<BaseResultV3>(new BaseResultV3() { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.UnknownError);
                    }
                    catch (APIException)
                    {
                        // Rethrows the APIException just built rather than letting the next clause
                        // wrap it again.
                        throw;
                    }
                    catch (Exception)
                    {
                        // Any error while reading or decoding the error body becomes UnknownError.
                        throw new APIException<BaseResultV3>(new BaseResultV3() { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.UnknownError);
                    }
                }
                catch (Exception)
                {
                    // Runs for failures other than WebException, from the GET or the decode. When
                    // resultBytes is still null, the MemoryStream constructor throws and the last
                    // clause yields UnknownError.
                    try
                    {
                        // Any other failure retries the decode on the same bytes; if it fails
                        // again, a generic UnknownError is thrown.
                        var base64Result = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(resultBytes), responseFormat, responseCompressed);
                        // A result that does decode is still thrown with status UnknownError
                        // rather than returned.
                        if (base64Result != null)
                            throw new APIException<BaseResultV3>(base64Result, WebExceptionStatus.UnknownError);
                        throw new APIException<BaseResultV3>(new BaseResultV3() { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.UnknownError);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<BaseResultV3>(new BaseResultV3() { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.UnknownError);
                    }
                }
            }
            else
            {
                // Kept outside the try so every error branch can copy the received text into
                // DebugInfo.
                var result = string.Empty;
                try
                {
                    // The body serializes into a buffer, and a fresh stream over its array is
                    // posted so reading starts at position zero.
                    using (var reqStream = new MemoryStream())
                    {
                        req.Body.WriteToStream(reqStream);
                        headers["Content-Type"] = req.Body.ContentType;
                        using (var postStream = new MemoryStream(reqStream.ToArray()))
                        {
                            result = await this.api.PostAsync("User/UpdateInstalledApps", query, null, null, headers,
                                postStream, notifyAfterBytes, notification, chunkTimeout);
                        }
                    }

                    // Text decoding uses the format only; this branch runs only when
                    // responseCompressed is false.
                    return SerializationHelper.Deserialize<BaseResultV3>(result, responseFormat);
                }
                catch (WebException ex)
                {
                    try
                    {
                        BaseResultV3 wex = null;
                        if (ex.Response != null)
                        {
                            bool errorCompressed = false;
                            // The header comparison is exact and case-sensitive, so only the value
                            // gzip turns on decompression. Any other value, or a missing header,
                            // is read as plain text.
                            if (ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                errorCompressed = true;
                            }

                            // The readers stack up as the raw response, optional GZip inflation,
                            // then UTF-8 text; disposing the reader closes the streams beneath it.
                            using (var responseStream = ex.Response.GetResponseStream())
                            using (var decodedStream = errorCompressed ? new GZipStream(responseStream, CompressionMode.Decompress) : responseStream)
                            using (var reader = new StreamReader(decodedStream, Encoding.UTF8))
                            {
                                result = reader.ReadToEnd();
                            }

                            // A null result is mapped below; a throw here falls to the clause that
                            // keeps the raw text.
                            wex = SerializationHelper.Deserialize<BaseResultV3>(result, responseFormat);
                            // When the error body does not decode to a result, an HTTP 404 becomes
                            // NotFound and anything else becomes UnknownError with the raw text
                            // kept in DebugInfo.
                            if (wex == null)
                            {
                                var httpResponse = ex.Response as HttpWebResponse;
                                // A response that is not HTTP casts to null and therefore gets
                                // UnknownError with the raw text.
                                if ((httpResponse != null) && (httpResponse.StatusCode == System.Net.HttpStatusCode.NotFound))
                                {
                                    wex = new BaseResultV3
                                    {
                                        ResultCode = EnumResultCode.NetworkError
                                    };
                                }
                                else
                                {
                                    wex = new BaseResultV3
                                    {
                                        ResultCode = EnumResultCode.UnknownError,
                                        DebugInfo = result
                                    };
                                }
                            }
                        }
                        else
                        {
                            // No response object means there is nothing to read, so the result is
                            // NetworkError.
                            wex = new BaseResultV3
                            {
                                ResultCode = EnumResultCode.NetworkError
                            };
                        }

                        // The original WebException status is passed on with whichever result was
                        // built.
                        throw new APIException<BaseResultV3>(wex, ex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // Keeps whatever text was read along with the original WebException
                        // status.
                        throw new APIException<BaseResultV3>(new BaseResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = result }, ex.Status);
                    }

                }
                catch (Exception)
                {
                    // The response as received, do not correspond to the request format.
                    //   This may be an error as sent from one of the other end-point systems
                    //   that are not API aware (i.e. HTML).
                    try
                    {
                        // Decodes the same text again; a null result is still thrown inside the
                        // exception.
                        var errorResult = SerializationHelper.Deserialize<BaseResultV3>(result, responseFormat);
                        throw new APIException<BaseResultV3>(errorResult, WebExceptionStatus.UnknownError);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // This last fallback throws APIException<ErrorResultV3>, not
                        // APIException<BaseResultV3>, so a caller catching only the latter will
                        // not catch it.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = result }, WebExceptionStatus.UnknownError);
                    }
                }
            }
        }
    }
}
