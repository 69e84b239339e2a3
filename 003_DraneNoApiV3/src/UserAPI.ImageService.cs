/*
 * Sends a profile image for the signed-in user to the User/Image endpoint and returns the reply
 * decoded as an EntityChangedResultV3<UserV3>. The request's properties become query values. The
 * parameters returned by AppendDefaultParameters then pick the response format and compression,
 * and that choice selects one of two paths. The byte path posts through PostDataAsync and decodes
 * a stream; the text path posts through PostAsync and decodes a string. Both paths write the image
 * into a memory buffer first and send the image's own content type. Failures inside the
 * send-and-decode steps are rethrown as an APIException whose result carries a ResultCode
 * describing what went wrong.
 */
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.REST;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Raldavan.Common;
using Raldavan.Common.REST;
using System.Net;
using Raldavan.Common.Serialization;
using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
using DataFormatHelper = DraneNo.WindowsPhone8.Model.REST.DataFormatHelper;

namespace DraneNo.ApiV3
{
    /// <summary>
    /// A class to support the API User Image functions
    /// </summary>
    public partial class UserAPI : DraneNoAPIV3Base
    {
        /// <summary>
        /// Uploads a profile avatar image for signed in user
        /// </summary>
        /// <param name="req">A parameter request object</param>
        /// <param name="notifyAfterBytes">send notification for notifyAfterBytes * chunkTimeout</param>
        /// <param name="notification">notification handler</param>
        /// <param name="chunkTimeout">send notification for notifyAfterBytes * chunkTimeout</param>
        /// <returns>A Async Task</returns>
        public async Task<EntityChangedResultV3<UserV3>> UploadImageAsync(UploadImageRequest req,
            int notifyAfterBytes = 128, Action<long, long> notification = null, int chunkTimeout = 500)
        {
            // With a null req the query stays empty, and only the binary or compressed path avoids
            // dereferencing req.Image.
            var query = new Query();
            // Each request property is passed through this.format and stored under a fixed
            // lowercase key. The image itself goes in as the body entry and is also written to the
            // post stream below.
            if (req != null)
            {
                query["body"] = this.format(req.Image);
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

            // These defaults, JSON text with no compression, hold whenever the parameters give no
            // usable format or compressed value.
            DataFormat responseFormat = DataFormat.Json;
            bool responseCompressed = false;

            // The format and compressed choices are read from what AppendDefaultParameters
            // returns, while query itself is what gets sent.
            var parameters = this.api.AppendDefaultParameters(query);
            if (parameters.TryGetValue("format", out string str)) // Builds format enum mapping
            {
                try
                {
                    // Parsing ignores case, so a value of json maps to DataFormat.Json. A name the
                    // enum does not define raises ArgumentException, which is swallowed and leaves
                    // the Json default.
                    responseFormat = (DataFormat)Enum.Parse(typeof(DataFormat), str, true);
                }
                catch (ArgumentException)
                {

                }
            }

            // bool.TryParse accepts only true or false in any case, so a value such as 1 or yes
            // leaves responseCompressed false.
            if (parameters.TryGetValue("compressed", out str) && bool.TryParse(str, out bool compressed))
            {
                responseCompressed = compressed;
            }

            // Content-Encoding is chosen in order: gzip when compressed, else binary for the
            // Binary format, else UTF-8. For example, Json uncompressed gives UTF-8 and Binary
            // compressed gives gzip. The Content-Type set here is replaced by the image's content
            // type before either post.
            var headers = new Dictionary<string, string>()
            {
                { "Content-Type", responseFormat.ConvertToContentType() },
                { "Content-Encoding", responseCompressed ? "gzip" : (responseFormat == DataFormat.Binary ? "binary" : "UTF-8") }
            };

            // This path posts the image as the text path does and reads the answer as bytes.
            if (responseFormat == DataFormat.Binary || responseCompressed)
            {
                // Declared outside the try so the general catch below can try again to decode
                // whatever bytes arrived; it stays null if the post itself failed.
                byte[] resultBytes = null;
                try
                {
                    using (var reqStream = new MemoryStream())
                    {
                        // The image writes itself into a buffer, and the buffer's array is then
                        // wrapped in a fresh stream at position zero, so the upload reads from the
                        // start.
                        req.Image.WriteToStream(reqStream);
                        headers["Content-Type"] = req.Image.ContentType;
                        // Progress is reported through notification, paced by the caller's
                        // notifyAfterBytes and chunkTimeout.
                        resultBytes = await this.api.PostDataAsync("User/Image", query, headers, new MemoryStream(reqStream.ToArray()), notifyAfterBytes, notification, chunkTimeout);
                    }
                    // Decoding uses the chosen format and the compressed flag, so gzip bytes are
                    // inflated before being read. A decode failure lands in the general catch, not
                    // the WebException one.
                    return SerializationHelper.DeserializeStream<EntityChangedResultV3<UserV3>>(new MemoryStream(resultBytes), responseFormat, responseCompressed);
                }
                catch (WebException ex)
                {
                    byte[] result = null;
                    try
                    {
                        EntityChangedResultV3<UserV3> wex = null;
                        if (ex.Response != null)
                        {
                            // The whole error body is read and decoded like a success reply, so a
                            // server result in the agreed format reaches the caller with the
                            // WebException's own status.
                            result = ex.Response.GetResponseStream().ReadToEnd(false);
                            wex = SerializationHelper.DeserializeStream<EntityChangedResultV3<UserV3>>(new MemoryStream(result), responseFormat, responseCompressed);
                        }

                        // An undecodable error or a missing response becomes UnknownError with
                        // UnknownError, losing the original status.
                        if (wex != null)
                            throw new APIException<EntityChangedResultV3<UserV3>>(wex, ex.Status);
                        throw new APIException<EntityChangedResultV3<UserV3>>(new EntityChangedResultV3<UserV3>() { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.UnknownError);
                    }
                    catch (APIException)
                    {
                        // An APIException built just above passes through unchanged instead of
                        // being wrapped again by the clause below.
                        throw;
                    }
                    catch (Exception)
                    {
                        // Failures while reading or decoding the error body, such as a malformed
                        // payload, collapse to a generic UnknownError.
                        throw new APIException<EntityChangedResultV3<UserV3>>(new EntityChangedResultV3<UserV3>() { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.UnknownError);
                    }
                }
                catch (Exception)
                {
                    // Reached for failures other than WebException, including a decode error at
                    // the success return. Throws from the WebException handler do not arrive here,
                    // because sibling catch clauses do not see each other's exceptions.
                    try
                    {
                        // A second decode of the same bytes; any failure here gives a generic
                        // UnknownError.
                        var base64Result = SerializationHelper.DeserializeStream<EntityChangedResultV3<UserV3>>(new MemoryStream(resultBytes), responseFormat, responseCompressed);
                        // Even a successful decode here is thrown rather than returned, tagged
                        // with status UnknownError.
                        if (base64Result != null)
                            throw new APIException<EntityChangedResultV3<UserV3>>(base64Result, WebExceptionStatus.UnknownError);
                        throw new APIException<EntityChangedResultV3<UserV3>>(new EntityChangedResultV3<UserV3>() { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.UnknownError);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // If resultBytes is still null, as when the post threw, the MemoryStream
                        // constructor throws and the method ends here with UnknownError.
                        throw new APIException<EntityChangedResultV3<UserV3>>(new EntityChangedResultV3<UserV3>() { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.UnknownError);
                    }
                }
            }
            else
            {
                // Starts empty so every error branch can copy the text received so far into
                // DebugInfo; it stays empty if nothing was read.
                var result = string.Empty;
                try
                {
                    using (var reqStream = new MemoryStream())
                    {
                        req.Image.WriteToStream(reqStream);
                        headers["Content-Type"] = req.Image.ContentType;
                        // postStream is disposed once PostAsync completes and the upload has been
                        // sent.
                        using (var postStream = new MemoryStream(reqStream.ToArray()))
                        {
                            // The two null arguments are passed through as given, and the reply
                            // comes back as a single string.
                            result = await this.api.PostAsync("User/Image", query, null, null, headers,
                                postStream, notifyAfterBytes, notification, chunkTimeout);
                        }
                    }

                    // Text decoding uses only the format; compression plays no part here because
                    // this branch runs only when responseCompressed is false.
                    return SerializationHelper.Deserialize<EntityChangedResultV3<UserV3>>(result, responseFormat);
                }
                catch (WebException ex)
                {
                    try
                    {
                        EntityChangedResultV3<UserV3> wex = null;
                        if (ex.Response != null)
                        {
                            // Unlike UpdateInstalledAppsAsync, Content-Encoding is not checked
                            // here, so a gzip error reply is read as UTF-8 text and will likely
                            // fall to UnknownError.
                            using (var reader = new StreamReader(ex.Response.GetResponseStream(), System.Text.Encoding.UTF8))
                            {
                                result = reader.ReadToEnd();
                            }

                            // A null decode result is mapped just below; a decode that throws goes
                            // to the generic clause, which keeps the raw text.
                            wex = SerializationHelper.Deserialize<EntityChangedResultV3<UserV3>>(result, responseFormat);

                            // An undecodable error body becomes NotFound on HTTP 404, otherwise
                            // UnknownError with the raw text in DebugInfo.
                            if (wex == null)
                            {
                                var httpResponse = ex.Response as HttpWebResponse;
                                // The as cast yields null for a response that is not HTTP, and
                                // that case takes the UnknownError branch.
                                if ((httpResponse != null) && (httpResponse.StatusCode == System.Net.HttpStatusCode.NotFound))
                                {
                                    wex = new EntityChangedResultV3<UserV3>
                                    {
                                        ResultCode = EnumResultCode.NetworkError
                                    };
                                }
                                else
                                {
                                    wex = new EntityChangedResultV3<UserV3>
                                    {
                                        ResultCode = EnumResultCode.UnknownError,
                                        DebugInfo = result
                                    };
                                }
                            }
                        }
                        else
                        {
                            // With no response object to read, the result is NetworkError and the
                            // WebException status is kept.
                            wex = new EntityChangedResultV3<UserV3>
                            {
                                ResultCode = EnumResultCode.NetworkError
                            };
                        }

                        // The WebException's own status travels with whichever result was built on
                        // this path.
                        throw new APIException<EntityChangedResultV3<UserV3>>(wex, ex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // Whatever text was read before the failure is kept in DebugInfo, and the
                        // original WebException status is preserved.
                        throw new APIException<EntityChangedResultV3<UserV3>>(new EntityChangedResultV3<UserV3> { ResultCode = EnumResultCode.UnknownError, DebugInfo = result }, ex.Status);
                    }

                }
                catch (Exception)
                {
                    // The response as received, do not correspond to the request format.
                    //   This may be an error as sent from one of the other end-point systems
                    //   that are not API aware (i.e. HTML).
                    try
                    {
                        // Decodes the same text once more. If that returns null, the exception is
                        // still thrown, carrying a null result.
                        var errorResult = SerializationHelper.Deserialize<EntityChangedResultV3<UserV3>>(result, responseFormat);
                        throw new APIException<EntityChangedResultV3<UserV3>>(errorResult, WebExceptionStatus.UnknownError);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // This last fallback throws APIException<ErrorResultV3>, a different
                        // closed generic type from the other branches, so a caller catching only
                        // APIException<EntityChangedResultV3<UserV3>> will not catch it.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = result }, WebExceptionStatus.UnknownError);
                    }
                }
            }
        }
    }
}
