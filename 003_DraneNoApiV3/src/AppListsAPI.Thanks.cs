/*
 * Fetches one page of the users who thanked an app list by sending the request's fields as query
 * parameters to the AppLists/GetThanks endpoint through the shared api client. The format and
 * compression values, read after the default parameters are appended, decide which of two paths
 * runs. One path deserializes a string response. The other deserializes a byte stream that may be
 * compressed. On both paths, a result whose ResultCode is not Success, a WebException or any other
 * failure ends as an APIException carrying a result object, so callers receive data only on
 * success.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Raldavan.Common;
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;
using Raldavan.Common.Threading;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.REST;
using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
using DataFormatHelper = DraneNo.WindowsPhone8.Model.REST.DataFormatHelper;

#endregion

namespace DraneNo.ApiV3
{
    public partial class AppListsAPI : DraneNoAPIV3Base
    {
        #region GetThanks

        /// <summary>
        /// Returns the deserialized page only when its ResultCode is Success; every other outcome
        /// throws an APIException, whose payload is a ListResultV3 of UserV3 except in one
        /// text-path fallback that carries an ErrorResultV3.
        /// </summary>
        public async Task<ListResultV3<UserV3>> GetThanksAsync(SingleAppListDetailsRequest req)
        {
            // When req is null no request fields are added, and the call still goes out with only
            // the default parameters.
            var query = new Query();
            if (req != null)
            {
                // Each value goes through this.format, so the query holds only strings; these
                // three fields choose the list and which page of thanks comes back.
                query["applistid"] = this.format(req.AppListId);
                query["thankspagesize"] = this.format(req.ThanksPageSize);
                query["thankspageindex"] = this.format(req.ThanksPageIndex);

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

            // Json and uncompressed are the values kept when no override below applies.
            var format = DataFormat.Json;
            var compressed = false;

            // Append Default parameters, adds a few extra parameters that are common across the API
            var parameters = api.AppendDefaultParameters(query);

            // Format
            string override_str;
            // The format override is parsed case-insensitively, so "binary" or "BINARY" both match
            // Binary; a name that is not a DataFormat member makes Enum.Parse throw
            // ArgumentException, which is swallowed so Json stays in effect.
            if (parameters.TryGetValue("format", out override_str))
            {
                try
                {
                    format = (DataFormat)Enum.Parse(typeof(DataFormat), override_str, true);
                }
                catch (ArgumentException)
                {
                }
            }

            // Compressed
            bool override_bool;
            // Compression is switched on only when the value parses as a bool, such as "true" or
            // "False"; a value like "1" fails TryParse and leaves compressed false.
            if (parameters.TryGetValue("compressed", out override_str) && bool.TryParse(override_str, out override_bool))
            {
                compressed = override_bool;
            }

            var headers = new Dictionary<string, string>
                {
                    {"Content-Type", DataFormatHelper.ConvertToContentType(format)},
                    {
                        "Content-Encoding",
                        compressed
                            ? "gzip"
                            : (format == DataFormat.Binary
                                   ? "binary"
                                   : "UTF-8")
                    }
                };
            
            // Not binary or compressed then we can use the string version
            if (format != DataFormat.Binary && !compressed)
            {

                // Declared outside the try so the general catch below can still try to deserialize
                // whatever text arrived before the failure.
                var responseResult = string.Empty;

                try
                {
                    // Original JSON string from the server for future parsing/debugging
                    var response = await api.GetAsync("AppLists/GetThanks", query);
                    responseResult = response;

                    var result = SerializationHelper.Deserialize<ListResultV3<UserV3>>(responseResult, format);
                    // A non-Success code thrown here is not a WebException, so it reaches the
                    // general catch below, which deserializes responseResult again and rethrows it
                    // as an APIException with status Success.
                    if (result.ResultCode != EnumResultCode.Success)
                    {
                        var fail = SerializationHelper.Deserialize<ListResultV3<UserV3>>(responseResult, format);
                        throw new APIException<ListResultV3<UserV3>>(fail, WebExceptionStatus.Success);
                    }

                    return result;
                }
                catch (WebException ex)
                {
                    // Kept outside the inner try so the fallback handler can put the raw error
                    // body, which may be HTML, into DebugInfo.
                    string response = null;
                    try
                    {
                        ListResultV3<UserV3> error = null;
                        if (ex.Response != null)
                        {
                            bool gZipEncoding = false;
                            // Only a Content-Encoding value of exactly gzip switches on
                            // decompression; any other value means the stream is read as plain
                            // UTF-8 text.
                            if (ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                gZipEncoding = true;
                            }
                            using (Stream fromServer = ex.Response.GetResponseStream())
                            using (Stream decompressed = (gZipEncoding ? new GZipStream(fromServer, Raldavan.Common.Serialization.CompressionMode.Decompress) : fromServer))
                            using (var reader = new StreamReader(decompressed, Encoding.UTF8))
                            {
                                response = reader.ReadToEnd();

                            }
                            // The error body is expected to be a serialized ListResultV3 in the
                            // same format as a normal response, so a failure reported by the
                            // server keeps its own ResultCode.
                            error = SerializationHelper.Deserialize<ListResultV3<UserV3>>(response, format);
                            if (error == null)
                            {
                                // If the body did not deserialize to a result, a 404 is reported
                                // as NetworkError, and any other status as UnknownError with the
                                // raw body kept in DebugInfo.
                                if (ex.Response as HttpWebResponse != null && (ex.Response as HttpWebResponse).StatusCode == System.Net.HttpStatusCode.NotFound)
                                {
                                    error = new ListResultV3<UserV3>
                                        {
                                            ResultCode = EnumResultCode.NetworkError
                                        };
                                }
                                else
                                {
                                    error = new ListResultV3<UserV3>
                                        {
                                            ResultCode = EnumResultCode.UnknownError,
                                            DebugInfo = response
                                        };
                                }
                                
                            }

                        }
                        else
                        {
                            // A WebException without a response means no HTTP reply was received,
                            // which is reported as NetworkError.
                            error = new ListResultV3<UserV3>
                                {
                                    ResultCode = EnumResultCode.NetworkError
                                };
                        }

                        // Thrown inside this inner try, so the APIException catch just below
                        // passes it on unchanged with the WebException's status.
                        throw new APIException<ListResultV3<UserV3>>(
                            error,
                            ex.Status
                            );
                    }
                    catch (APIException)
                    {
                        // Rethrows the APIException built above so the general catch below does
                        // not replace it with a UnknownError.
                        throw;
                    }
                    catch (Exception)
                    {
                        // Might have HTML in here as the connection dropped abruptly
                        throw new APIException<ListResultV3<UserV3>>(
                            new ListResultV3<UserV3>
                                {
                                    ResultCode = EnumResultCode.UnknownError,
                                    DebugInfo = response
                                },
                            ex.Status);
                    }
                }
                catch (Exception ex)
                {
                    // Handles every failure other than WebException, including the APIException
                    // raised above for a non-Success code; if deserializing responseResult throws,
                    // the last catch reports UnknownError with the raw text.
                    try
                    {
                        // Attempt to deserialize, maybe our the response was still read
                        var error = SerializationHelper.Deserialize<ListResultV3<UserV3>>(responseResult, format);
                        throw new APIException<ListResultV3<UserV3>>(error, WebExceptionStatus.Success);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // Unlike the other handlers, this wraps an ErrorResultV3, so a caller
                        // matching only the ListResultV3 form of APIException will not catch this
                        // case.
                        throw new APIException<ErrorResultV3>(
                            new ErrorResultV3
                                {
                                    ResultCode = EnumResultCode.UnknownError,
                                    DebugInfo = responseResult
                                },
                            WebExceptionStatus.Success
                            );
                    }
                }
            }

            // Otherwise we need to deal with the raw data and decompress if necessary
            byte[] responseBytes = null;

            // Binary or compressed responses take this path, which fetches raw bytes instead of a
            // string.
            try
            {
                // Original data from the server for future deserialization/debugging
                var response = await api.GetDataAsync("AppLists/GetThanks", query);
                // Stored outside the try so the general catch can retry deserialization; if
                // GetDataAsync itself failed, responseBytes is still null, new MemoryStream
                // throws, and the call ends with UnknownError.
                responseBytes = response;

                // DeserializeStream receives the compressed flag, so decompression is left to the
                // serializer and is not done here.
                var binaryResult = SerializationHelper.DeserializeStream<ListResultV3<UserV3>>(new MemoryStream(responseBytes),
                                                                                              format, compressed);
                // As on the text path, this APIException falls to the general catch below, which
                // deserializes the same bytes again and rethrows.
                if (binaryResult.ResultCode != EnumResultCode.Success)
                    throw new APIException<ListResultV3<UserV3>>(binaryResult, WebExceptionStatus.Success);
                return binaryResult;
            }
            catch (WebException ex)
            {
                byte[] errorBytes = null;
                try
                {
                    ListResultV3<UserV3> error = null;
                    if (ex.Response != null)
                    {
                        // Unlike the text path, the error body goes to DeserializeStream with the
                        // request's format and compressed flag, and the Content-Encoding header is
                        // not checked.
                        errorBytes = StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
                        error = SerializationHelper.DeserializeStream<ListResultV3<UserV3>>(
                            new MemoryStream(errorBytes), format, compressed);
                    }

                    // When there is no response, error stays null and the APIException carries a
                    // null result with the WebException's status.
                    throw new APIException<ListResultV3<UserV3>>(
                        error,
                        ex.Status
                        );
                }
                catch (APIException)
                {
                    throw;
                }
                catch (Exception)
                {
                    // Reading or deserializing the error body failed, so only an UnknownError
                    // result remains.
                    throw new APIException<ListResultV3<UserV3>>(
                        new ListResultV3<UserV3>
                            {
                                ResultCode = EnumResultCode.UnknownError
                            },
                        WebExceptionStatus.Success
                        );
                }
            }
            catch (Exception)
            {
                // Retries deserialization of any bytes already received before giving up with
                // UnknownError.
                try
                {
                    // Attempt to deserialize, maybe our the response was still read
                    var error = SerializationHelper.DeserializeStream<ListResultV3<UserV3>>(new MemoryStream(responseBytes),
                                                                                            format, compressed);
                    // Reached after a non-Success result or any failure that is not a
                    // WebException; a result that deserializes is rethrown as an APIException.
                    throw new APIException<ListResultV3<UserV3>>(error, WebExceptionStatus.Success);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (Exception)
                {
                    // Deserializing the stored bytes failed as well, so the call ends with a bare
                    // UnknownError.
                    throw new APIException<ListResultV3<UserV3>>(
                        new ListResultV3<UserV3>
                            {
                                ResultCode = EnumResultCode.UnknownError
                            },
                        WebExceptionStatus.Success
                        );
                }
            }
        }

        #endregion
    }
}
