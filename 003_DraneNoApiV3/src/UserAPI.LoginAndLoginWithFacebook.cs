/*
 * Sends login requests to the User/Login and User/LoginWithFacebook endpoints and returns the
 * parsed result on success, raising APIException for anything else. Each method builds a query
 * from the request, merges in the api object's default parameters, and reads "format" and
 * "compressed" from the merged pairs to choose a transport. With a non-Binary, uncompressed format
 * it fetches a string with GetAsync and deserializes it. Otherwise it fetches bytes with
 * GetDataAsync and deserializes them with SerializationHelper.DeserializeStream. On either path,
 * failures become an APIException carrying a result object: a parsed error body where possible,
 * code -1 when no response came back, and UnknownError when nothing can be parsed.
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

namespace DraneNo.ApiV3 {
    public partial class UserAPI : DraneNoAPIV3Base {
        /// <summary>
        /// Returns the user result only when its ResultCode is Success. Every other outcome,
        /// including a non-success code in a well-formed reply, leaves as an exception, so callers
        /// read failures from the exception's payload.
        /// </summary>
        public async Task<EntityResultV3<UserV3>> Login(LoginRequest req) {
            // A null request is allowed here and sends an empty query, leaving all parameters to
            // the defaults that AppendDefaultParameters adds.
            var urlParam = req == null ? new Query() : new Query {
                {"username", format(req.Username)},
                {"passwordhash", format(req.PasswordHash)},
                {"followerspagesize", format(req.FollowersPageSize)},
                {"followerspageindex", format(req.FollowersPageIndex)},
                {"followeduserspagesize", format(req.FollowedUsersPageSize)},
                {"followeduserspageindex", format(req.FollowedUsersPageIndex)},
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
                {"devicetype", format(req.DeviceType)},
                {"platformfilter", format(req.PlatformFilter)},
                {"clientplatform", format(req.ClientPlatform)},
                {"clientappid", format(req.ClientAppId)}
            };

            // Json and uncompressed are the fallbacks. They hold when the merged pairs lack a key
            // or carry a value that does not parse.
            var dataFormat = DataFormat.Json;
            var compressed = false;
            // Format and compression are read from the merged pairs rather than from urlParam. A
            // default supplied by the api object can therefore decide the transport even when the
            // request left it unset.
            var pairs = api.AppendDefaultParameters(urlParam);
            string strFormat;
            if (pairs.TryGetValue("format", out strFormat)) {
                try {
                    // The parse ignores case, so "json" and "JSON" both map to DataFormat.Json. An
                    // unknown name throws ArgumentException, which is swallowed and leaves Json in
                    // place.
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), strFormat, true);
                } catch(ArgumentException) {}
            }
            string compressedParameter;
            if (pairs.TryGetValue("compressed", out compressedParameter)) {
                bool tempCompressed;
                // Boolean.TryParse accepts only "true" or "false" in any case. A value such as "1"
                // fails and compressed stays false.
                if (Boolean.TryParse(compressedParameter, out tempCompressed)) {
                    compressed = tempCompressed;
                }
            }

            // Content-Encoding is derived as gzip when compressed, otherwise binary for the Binary
            // format and UTF-8 for every other format.
            var headers = new Dictionary<string, string> {
                {"Content-Type", DataFormatHelper.ConvertToContentType(dataFormat)},
                {"Content-Encoding", compressed ? "gzip" : (dataFormat == DataFormat.Binary ? "binary" : "UTF-8")}
            };

            // The string path is taken only for a non-Binary format with compression off. For
            // example, format=json with compressed=true skips to the byte path below.
            if (dataFormat != DataFormat.Binary && !compressed) {
                // rstr starts empty so the generic handler below has a defined value to parse and
                // report even when GetAsync threw before assigning it.
                var rstr = string.Empty;
                try {
                    rstr = await api.GetAsync("User/Login", urlParam);
                    var result = rstr.Deserialize<EntityResultV3<UserV3>>(dataFormat);
                    // A non-success code raises APIException inside the try. The WebException
                    // handler does not catch it, but the generic handler below does: it parses
                    // rstr again and rethrows a new APIException carrying the same parsed result.
                    if (result.ResultCode != EnumResultCode.Success) {
                        var fResult = rstr.Deserialize<EntityResultV3<UserV3>>(dataFormat);
                        throw new APIException<EntityResultV3<UserV3>>(fResult);
                    }
                    return result;
                }
                catch (WebException wEx) {
                    // wResp is declared outside the inner try so the fallback handler can still
                    // put any text it managed to read into DebugInfo. If reading failed first,
                    // DebugInfo is null.
                    string wResp = null;
                    try {
                        EntityResultV3<UserV3> result = null;
                        if (wEx.Response != null) {
                            // Error bodies sent with a gzip Content-Encoding header are
                            // decompressed before they are read as UTF-8 text. Any other body is
                            // read straight from the response stream.
                            var g = wEx.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip";
                            using (var respStream = wEx.Response.GetResponseStream()) {
                                using (Stream s = (g) ? new GZipStream(respStream, CompressionMode.Decompress) : respStream) {
                                    using (var sr = new StreamReader(s, Encoding.UTF8)) {
                                        wResp = sr.ReadToEnd();
                                    }
                                }
                            }
                            result = wResp.Deserialize<EntityResultV3<UserV3>>(dataFormat);
                            // A null result means the error body did not deserialize into a result
                            // object. The HTTP status then decides which synthetic code is used.
                            if (result == null) {
                                var resp = wEx.Response as HttpWebResponse;
                                if (resp != null && resp.StatusCode == HttpStatusCode.NotFound) {

                                    // A 404 whose body does not parse is reported as code -1, the
                                    // same code used when no response arrived at all.
                                    result = new EntityResultV3<UserV3> {
                                        ResultCode = (EnumResultCode) (-1)
                                    };
                                }
                                else {
                                    result = new EntityResultV3<UserV3> {
                                        ResultCode = EnumResultCode.UnknownError,
                                        DebugInfo = wResp
                                    };
                                }
                            }
                        } else {
                            // A WebException without a response, such as a failed connection, has
                            // no body to parse and is reported as code -1.
                            result = new EntityResultV3<UserV3> {
                                ResultCode = (EnumResultCode) (-1)
                            };
                        }
                        // The WebException's status is attached so callers can tell transport
                        // failures apart from server-reported errors.
                        throw new APIException<EntityResultV3<UserV3>>(result, wEx.Status);
                    }
                    catch (APIException) {
                        // Rethrowing here keeps the APIException built just above from being
                        // caught by the next handler and replaced with UnknownError.
                        throw;
                    }
                    catch (Exception) {
                        // Any failure while reading or parsing the error body ends here as
                        // UnknownError, still carrying the transport status.
                        throw new APIException<EntityResultV3<UserV3>>(
                            new EntityResultV3<UserV3> {ResultCode = EnumResultCode.UnknownError, DebugInfo = wResp},
                            wEx.Status);
                    }
                }
                catch (Exception) {
                    try {
                        // This re-parses whatever text was received. A parsed result is rethrown
                        // as an APIException, and a parse failure falls to UnknownError.
                        var result = rstr.Deserialize<EntityResultV3<UserV3>>(dataFormat);
                        throw new APIException<EntityResultV3<UserV3>>(result);
                    }
                    catch (APIException) {
                        throw;
                    }
                    catch (Exception) {
                        // This fallback carries ErrorResultV3 rather than the user result type.
                        // The raw response text travels in its DebugInfo.
                        throw new APIException<ErrorResultV3>(
                            new ErrorResultV3 {ResultCode = EnumResultCode.UnknownError, DebugInfo = rstr});
                    }
                }
            }
            // byteArray stays null if GetDataAsync throws. The generic handler below depends on
            // that.
            byte[] byteArray = null;
            try {
                byteArray = await api.GetDataAsync("User/Login", urlParam);
                // The compressed flag is passed through so the helper is told whether the bytes
                // need decompressing before they are deserialized.
                var result = SerializationHelper.DeserializeStream<EntityResultV3<UserV3>>(new MemoryStream(byteArray), dataFormat, compressed);
                if (result.ResultCode != EnumResultCode.Success) {
                    // As on the string path, this exception is caught by the generic handler
                    // below. It re-deserializes the non-null byteArray and throws again with the
                    // same result.
                    throw new APIException<EntityResultV3<UserV3>>(result);
                }
                return result;
            }
            catch (WebException wEx) {
                try {
                    EntityResultV3<UserV3> result = null;
                    if (wEx.Response != null) {
                        // Unlike the string path, the Content-Encoding header is not consulted
                        // here. The body is decoded with the same format and compressed flag as a
                        // successful reply.
                        byte[] wResp = StreamHelper.ReadToEnd(wEx.Response.GetResponseStream(), false);
                        result = SerializationHelper.DeserializeStream<EntityResultV3<UserV3>>(new MemoryStream(wResp), dataFormat, compressed);
                    } else {
                        result = new EntityResultV3<UserV3> {
                            ResultCode = (EnumResultCode) (-1)
                        };
                    }
                    // result carries code -1 when the exception had no response.
                    throw new APIException<EntityResultV3<UserV3>>(result, wEx.Status);
                }
                catch (APIException) {
                    throw;
                }
                catch (Exception) {
                    // An unreadable or unparsable error body yields UnknownError with no DebugInfo
                    // and no transport status.
                    throw new APIException<EntityResultV3<UserV3>>(new EntityResultV3<UserV3> {ResultCode = EnumResultCode.UnknownError});
                }
            }
            catch (Exception) {
                // This handler receives both the non-success APIException from the try block and
                // any other exception it raised.
                try {
                    // byteArray is null if GetDataAsync threw. The MemoryStream constructor then
                    // throws ArgumentNullException, which ends in UnknownError.
                    var result = SerializationHelper.DeserializeStream<EntityResultV3<UserV3>>(new MemoryStream(byteArray), dataFormat, compressed);
                    throw new APIException<EntityResultV3<UserV3>>(result);
                }
                catch (APIException) {
                    throw;
                }
                catch (Exception) {
                    throw new APIException<EntityResultV3<UserV3>>(new EntityResultV3<UserV3> {
                        ResultCode = EnumResultCode.UnknownError
                    });
                }
            }
        }

        /// <summary>
        /// req is dereferenced directly when the query is built, so a null request throws before
        /// any call is made. On success the result is a RegisterResultV3 rather than a user result.
        /// </summary>
        public async Task<RegisterResultV3> LoginWithFacebook(LoginWithFacebookRequest req) {
            // The Facebook token is sent twice: formatted under "facebooktoken" and unformatted
            // under "token".
            var urlParam = new Query {
                {"facebooktoken", format(req.FacebookToken)},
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
                {"devicetype", format(req.DeviceType)},
                {"platformfilter", format(req.PlatformFilter)},
                {"clientplatform", format(req.ClientPlatform)},
                {"clientappid", format(req.ClientAppId)},
                {"token", req.FacebookToken }
            };

            var dataFormat = DataFormat.Json;
            var compressed = false;
            // As in Login, format and compression come from the merged default pairs, and the same
            // parsing fallbacks apply.
            var pairs = api.AppendDefaultParameters(urlParam);
            string strFormat;
            if (pairs.TryGetValue("format", out strFormat)) {
                try {
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), strFormat, true);
                }
                catch (ArgumentException) { }
            }
            string compressedParameter;
            if (pairs.TryGetValue("compressed", out compressedParameter)) {
                bool tempCompressed;
                if (Boolean.TryParse(compressedParameter, out tempCompressed)) {
                    compressed = tempCompressed;
                }
            }

            var headers = new Dictionary<string, string> {
                {"Content-Type", DataFormatHelper.ConvertToContentType(dataFormat)},
                {"Content-Encoding", compressed ? "gzip" : (dataFormat == DataFormat.Binary ? "binary" : "UTF-8")}
            };

            // The same rule as Login applies: only a non-Binary, uncompressed format takes the
            // string path.
            if (dataFormat != DataFormat.Binary && !compressed) {
                var rstr = string.Empty;
                try {
                    rstr = await api.GetAsync("User/LoginWithFacebook", urlParam);
                    var result = rstr.Deserialize<RegisterResultV3>(dataFormat);
                    // A non-success code is caught by the generic handler below. It re-parses rstr
                    // and rethrows the same result inside a new APIException.
                    if (result.ResultCode != EnumResultCode.Success) {
                        var fResult = rstr.Deserialize<RegisterResultV3>(dataFormat);
                        throw new APIException<RegisterResultV3>(fResult);
                    }
                    return result;
                }
                catch (WebException wEx) {
                    string wResp = null;
                    try {
                        RegisterResultV3 result = null;
                        if (wEx.Response != null) {
                            // The response stream is wrapped in a GZipStream only when the error
                            // response declares gzip Content-Encoding, and it is then read as
                            // UTF-8 text.
                            var respStream = wEx.Response.GetResponseStream();
                            var g = wEx.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip";
                            Stream s = (g) ? new GZipStream(respStream, CompressionMode.Decompress) : respStream;
                            using (var sr = new StreamReader(s, Encoding.UTF8)) {
                                wResp = sr.ReadToEnd();
                            }
                            result = wResp.Deserialize<RegisterResultV3>(dataFormat);
                            // With no parsable body, a 404 maps to code -1. Any other status maps
                            // to UnknownError with the raw text.
                            if (result == null) {
                                var resp = wEx.Response as HttpWebResponse;
                                if (resp != null && resp.StatusCode == HttpStatusCode.NotFound) {

                                    result = new RegisterResultV3 {
                                        ResultCode = (EnumResultCode) (-1)
                                    };
                                }
                                else {
                                    result = new RegisterResultV3 {
                                        ResultCode = EnumResultCode.UnknownError,
                                        DebugInfo = wResp
                                    };
                                }
                            }
                        }
                        else {
                            // With no response at all, the result gets code -1 in the same way as
                            // Login.
                            result = new RegisterResultV3 {
                                ResultCode = (EnumResultCode) (-1)
                            };
                        }
                        throw new APIException<RegisterResultV3>(result, wEx.Status);
                    }
                    catch (APIException) {
                        throw;
                    }
                    catch (Exception) {
                        // Failures while reading or parsing the error body are reported as
                        // UnknownError with any text already read and the transport status.
                        throw new APIException<RegisterResultV3>(
                            new RegisterResultV3 {ResultCode = EnumResultCode.UnknownError, DebugInfo = wResp},
                            wEx.Status);
                    }
                }
                catch (Exception) {
                    try {
                        var result = rstr.Deserialize<RegisterResultV3>(dataFormat);
                        throw new APIException<RegisterResultV3>(result);
                    }
                    catch (APIException) {
                        throw;
                    }
                    catch (Exception) {
                        // The payload type here is ErrorResultV3, not RegisterResultV3, and the
                        // raw text is kept in DebugInfo.
                        throw new APIException<ErrorResultV3>(
                            new ErrorResultV3 {ResultCode = EnumResultCode.UnknownError, DebugInfo = rstr});
                    }
                }
            }
            byte[] byteArray = null;
            try {
                // The byte path mirrors Login's byte path, with the Facebook endpoint and
                // RegisterResultV3 in place of the user result.
                byteArray = await api.GetDataAsync("User/LoginWithFacebook", urlParam);
                var result = SerializationHelper.DeserializeStream<RegisterResultV3>(new MemoryStream(byteArray), dataFormat, compressed);
                if (result.ResultCode != EnumResultCode.Success) {
                    throw new APIException<RegisterResultV3>(result);
                }
                return result;
            }
            catch (WebException wEx) {
                try {
                    RegisterResultV3 result = null;
                    if (wEx.Response != null) {
                        // The error body bytes are deserialized with the same format and
                        // compressed flag as a successful reply, regardless of the response
                        // headers.
                        byte[] wResp = StreamHelper.ReadToEnd(wEx.Response.GetResponseStream());
                        result = SerializationHelper.DeserializeStream<RegisterResultV3>(new MemoryStream(wResp), dataFormat,
                            compressed);
                    }
                    else {
                        result = new RegisterResultV3 {
                            ResultCode = (EnumResultCode) (-1)
                        };
                    }
                    throw new APIException<RegisterResultV3>(result, wEx.Status);
                }
                catch (APIException) {
                    throw;
                }
                catch (Exception) {
                    // A failure to read or parse the error bytes yields UnknownError without the
                    // transport status.
                    throw new APIException<RegisterResultV3>(new RegisterResultV3 {ResultCode = EnumResultCode.UnknownError});
                }
            }
            catch (Exception) {
                // This handler receives both the non-success APIException thrown in the try block
                // and any other exception raised there.
                try {
                    // If GetDataAsync threw, byteArray is null and this line throws. The handler
                    // below then reports UnknownError.
                    var result = SerializationHelper.DeserializeStream<RegisterResultV3>(new MemoryStream(byteArray), dataFormat, compressed);
                    throw new APIException<RegisterResultV3>(result);
                }
                catch (APIException) {
                    throw;
                }
                catch (Exception) {
                    throw new APIException<RegisterResultV3>(new RegisterResultV3 {
                        ResultCode = EnumResultCode.UnknownError
                    });
                }
            }
        }
    }
}
