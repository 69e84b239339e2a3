/*
 * Sends two user requests, User/Register and User/LoginV2, and returns the reply as a
 * RegisterResultV3 only when its ResultCode is Success. Both methods work the same way. They fill
 * a Query from the request object, then read the wire format and the compression flag from the
 * dictionary that api.AppendDefaultParameters returns. Next they take either a text path
 * (GetAsync, then string deserialization) or a byte path (GetDataAsync, then stream
 * deserialization). Once the request is under way, a non-success code, a WebException or a parse
 * failure ends as an APIException that carries a result object and a WebExceptionStatus. Register
 * sends account fields on top of the token, device and client fields that LoginV2 also sends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Raldavan.Common;
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;
using DraneNo.WindowsPhone8.Model;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.REST;
using DraneNo.WindowsPhone8.Model.Models;
using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
using DataFormatHelper = DraneNo.WindowsPhone8.Model.REST.DataFormatHelper;

namespace DraneNo.ApiV3
{
    public partial class UserAPI : DraneNoAPIV3Base
    {
        /// <summary>
        /// Returns only a successful RegisterResultV3; any other outcome after the request is built
        /// is thrown, so callers read failure details from the APIException rather than from a
        /// return value.
        /// </summary>
        public async Task<RegisterResultV3> Register(RegisterRequest request)
        {
            // q is filled only for a non-null request; with a null request q stays empty, and
            // format and compression come only from what AppendDefaultParameters adds.
            Query q = new Query();
            if (request != null)
            {
                // Each value passes through this.format before it is stored, so the query holds
                // the text that format produces for that value, not the raw object.
                q["email"] = this.format((object)request.Email);
                q["passwordhash"] = this.format((object)request.PasswordHash);
                q["username"] = this.format((object)request.Username);
                q["displayname"] = this.format((object)request.DisplayName);
                q["birthdate"] = this.format((object)request.BirthDate);
                q["gender"] = this.format((object)request.Gender);
                q["description"] = this.format((object)request.Description);
                q["skipdefaultlists"] = this.format((object)request.SkipDefaultLists);

                #region PersonalizedRequest

                // These two entries are shared with LoginV2, which sends the same keys built the
                // same way.
                q["token"] = this.format((object)request.Token);
                q["uniqueid"] = this.format((object)request.UniqueId);

                #endregion

                #region RequestBaseV3

                // The client and device block is identical in both methods; the "format" entry set
                // here is one source for the format lookup after AppendDefaultParameters.
                q["countrycode"] = this.format((object)request.CountryCode);
                q["osversion"] = this.format((object)request.OsVersion);
                q["clientversion"] = this.format((object)request.ClientVersion);
                q["currentuiculture"] = this.format((object)request.CurrentUICulture);
                q["currentculture"] = this.format((object)request.CurrentCulture);
                q["schemaversion"] = this.format((object)request.SchemaVersion);
                q["format"] = this.format((object)request.Format);
                q["networkinterfacetype"] = this.format((object)request.NetworkInterfaceType);
                q["screenpixelheight"] = this.format((object)request.ScreenPixelHeight);
                q["screenpixelwidth"] = this.format((object)request.ScreenPixelWidth);
                q["statistics"] = this.format((object)request.Statistics);
                q["nocache"] = this.format((object)request.NoCache);
                q["companionapp"] = this.format((object)request.CompanionApp);
                q["previewmode"] = this.format((object)request.PreviewMode);
                q["deviceid"] = this.format((object)request.DeviceId);
                q["region"] = this.format((object)request.Region);
                q["devicetype"] = this.format((object)request.DeviceType);
                q["platformfilter"] = this.format((object)request.PlatformFilter);
                q["clientplatform"] = this.format((object)request.ClientPlatform);
                q["clientappid"] = this.format((object)request.ClientAppId);

                #endregion
            }
            // Xml without compression is the fallback when the merged parameters name no usable
            // format or compression value.
            var format = DataFormat.Xml;
            var compress = false;
            Dictionary<string, string> actualParameters = api.AppendDefaultParameters(q);
            string value;
            if (actualParameters.TryGetValue("format", out value))
            {
                try
                {
                    // The parse ignores case, so "json" or "JSON" both select the matching
                    // DataFormat member; an unknown name throws ArgumentException, which is
                    // swallowed so the Xml default stays.
                    format = (DataFormat)Enum.Parse(typeof(DataFormat), value, true);
                }
                catch (ArgumentException) { }
            }
            if (actualParameters.TryGetValue("compressed", out value))
            {
                bool c;
                // bool.TryParse accepts only true or false in any letter case, so "True" turns
                // compression on, while "1" or "yes" leave it off.
                if (bool.TryParse(value, out c))
                {
                    compress = c;
                }
            }

            Dictionary<string, string> headers = new Dictionary<string, string>()
            {
                { "Content-Type", DataFormatHelper.ConvertToContentType(format) },
                { "Content-Encoding", compress ? "gzip" : format == DataFormat.Binary ? "binary" : "UTF-8" }
            };
            // Only uncompressed non-binary formats use the string path; for example Xml with
            // compressed=true, or Binary with any setting, goes to the byte path below.
            if (format != DataFormat.Binary && !compress)
            {
                string json = string.Empty;
                try
                {
                    // The request goes out with q itself; actualParameters was used only to pick
                    // format and compression.
                    string result = await api.GetAsync("User/Register", q);

                    // json is kept outside the try so the catch-all below can retry
                    // deserialization on the same text.
                    json = result;

                    var markerResult = SerializationHelper.Deserialize<RegisterResultV3>(json, format);
                    // A non-success code is raised from inside this try, so unless it is a
                    // WebException it reaches the catch-all below, which deserializes json again
                    // and throws an APIException of the same type with Success status.
                    if (markerResult.ResultCode != EnumResultCode.Success)
                    {
                        var failedResult = SerializationHelper.Deserialize<RegisterResultV3>(json, format);
                        throw new APIException<RegisterResultV3>(failedResult, WebExceptionStatus.Success);
                    }
                    // Reached only when the server reported Success.
                    return markerResult;
                }
                catch (WebException ex)
                {
                    string errorResultJson = null;
                    try
                    {
                        RegisterResultV3 errorResult = null;
                        if (ex.Response != null)
                        {
                            var isCompressed = false;
                            // Only a Content-Encoding header exactly equal to "gzip" turns on
                            // decompression; any other value, or none, reads the body as plain
                            // text.
                            var response = ex.Response.Headers[HttpRequestHeader.ContentEncoding];
                            if (response == "gzip")
                            {
                                isCompressed = true;
                            }

                            // The error body is read in full before any parsing, so the text is
                            // still available as DebugInfo if parsing gives nothing.
                            using (var responseStream = ex.Response.GetResponseStream())
                            using (var rs = isCompressed ? new GZipStream(responseStream, CompressionMode.Decompress) as Stream : responseStream)
                            using (var sr = new StreamReader(rs))
                            {
                                errorResultJson = sr.ReadToEnd();
                            }

                            // The error body is parsed with the request's format, not with any
                            // content type the error response reports.
                            errorResult = SerializationHelper.Deserialize<RegisterResultV3>(errorResultJson, format);
                            // A body that parses to nothing is classed by HTTP status. A 404
                            // becomes NotFound. Anything else becomes UnknownError with the raw text
                            // kept for debugging.
                            if (errorResult == null)
                            {
                                HttpWebResponse buildResponse = ex.Response as HttpWebResponse;
                                if (buildResponse != null && buildResponse.StatusCode == HttpStatusCode.NotFound)
                                {
                                    // A 404 whose body parses to null gets NetworkError, the same
                                    // code used when there is no response at all; only the
                                    // attached ex.Status separates the two.
                                    errorResult = new RegisterResultV3() { ResultCode = EnumResultCode.NetworkError };
                                }
                                else
                                {
                                    errorResult = new RegisterResultV3() { ResultCode = EnumResultCode.UnknownError, DebugInfo = errorResultJson };
                                }
                            }
                        }
                        else
                        {
                            // No response object means nothing reached the client, so there is no
                            // body to parse.
                            errorResult = new RegisterResultV3() { ResultCode = EnumResultCode.NetworkError };
                        }
                        // The WebException status is passed on, unlike the success-path throws,
                        // which use WebExceptionStatus.Success.
                        throw new APIException<RegisterResultV3>(errorResult, ex.Status);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        // Reading or parsing the error body failed, so it is reported as UnknownError
                        // with whatever text was read, which may be null.
                        throw new APIException<RegisterResultV3>(new RegisterResultV3() { ResultCode = EnumResultCode.UnknownError, DebugInfo = errorResultJson }, ex.Status);
                    }
                }
                catch (Exception)
                {
                    // Catches every other exception from the try, including the non-success
                    // APIException thrown above and failures from GetAsync or deserialization.
                    try
                    {
                        // If GetAsync failed before json was set, this parses the initial empty
                        // string instead of a server reply.
                        var errorObject = SerializationHelper.Deserialize<RegisterResultV3>(json, format);

                        throw new APIException<RegisterResultV3>(errorObject, WebExceptionStatus.Success);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        // Only this fallback throws an APIException of ErrorResultV3 rather than
                        // RegisterResultV3, so a handler that matches just the RegisterResultV3
                        // form misses it.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3() { ResultCode = EnumResultCode.UnknownError, DebugInfo = json }, WebExceptionStatus.Success);
                    }
                }
            }
            else
            {
                byte[] data = null;

                try
                {
                    // The raw bytes are fetched because compressed or binary replies can't be read
                    // as plain text.
                    byte[] result = await api.GetDataAsync("User/Register", q);

                    // data is kept outside the try so the catch-all below can parse the same bytes
                    // again.
                    data = result;

                    // As on the text path, a non-success result is thrown instead of returned.
                    var registerResult = SerializationHelper.DeserializeStream<RegisterResultV3>(new MemoryStream(data), format, compress);
                    if (registerResult.ResultCode != EnumResultCode.Success)
                        throw new APIException<RegisterResultV3>(registerResult, WebExceptionStatus.Success);
                    return registerResult;
                }
                catch (WebException ex)
                {

                    // Despite the name, this holds raw bytes of the error body, not text.
                    byte[] errorResultJson = null;

                    try
                    {
                        RegisterResultV3 errorResult = null;
                        // Without a response, the result is NetworkError, as on the text path.
                        if (ex.Response != null)
                        {
                            // The error body goes to DeserializeStream with the same format and
                            // compress flag used for the request, with no check of the response's
                            // Content-Encoding header.
                            errorResultJson = StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
                            errorResult = SerializationHelper.DeserializeStream<RegisterResultV3>(new MemoryStream(errorResultJson), format, compress);
                        }
                        else
                        {
                            errorResult = new RegisterResultV3() { ResultCode = EnumResultCode.NetworkError };
                        }
                        throw new APIException<RegisterResultV3>(errorResult, ex.Status);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        // Unlike the text path, this failure keeps neither the error body nor
                        // ex.Status; it always reports Success status with UnknownError.
                        throw new APIException<RegisterResultV3>(new RegisterResultV3() { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // If the download failed before data was set, building the stream throws,
                        // and the catch below reports UnknownError.
                        var errorObject = SerializationHelper.DeserializeStream<RegisterResultV3>(new MemoryStream(data), format, compress);

                        throw new APIException<RegisterResultV3>(errorObject, WebExceptionStatus.Success);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        // Reached when the bytes are missing or fail to parse a second time.
                        throw new APIException<RegisterResultV3>(new RegisterResultV3() { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the same request, branching and error handling as Register against User/LoginV2,
        /// and returns the same RegisterResultV3 type, but sends only the token, unique id and
        /// client and device fields, without any account fields.
        /// </summary>
        public async Task<RegisterResultV3> LoginV2(PersonalizedRequest req)
        {
            // As in Register, a null req leaves q empty.
            Query q = new Query();
            if (req != null)
            {
                #region PersonalizedRequest

                q["token"] = this.format((object)req.Token);
                q["uniqueid"] = this.format((object)req.UniqueId);

                #endregion

                #region RequestBaseV3

                q["countrycode"] = this.format((object)req.CountryCode);
                q["osversion"] = this.format((object)req.OsVersion);
                q["clientversion"] = this.format((object)req.ClientVersion);
                q["currentuiculture"] = this.format((object)req.CurrentUICulture);
                q["currentculture"] = this.format((object)req.CurrentCulture);
                q["schemaversion"] = this.format((object)req.SchemaVersion);
                // The format sent here is also what the format lookup below can read back, through
                // AppendDefaultParameters.
                q["format"] = this.format((object)req.Format);
                q["networkinterfacetype"] = this.format((object)req.NetworkInterfaceType);
                q["screenpixelheight"] = this.format((object)req.ScreenPixelHeight);
                q["screenpixelwidth"] = this.format((object)req.ScreenPixelWidth);
                q["statistics"] = this.format((object)req.Statistics);
                q["nocache"] = this.format((object)req.NoCache);
                q["companionapp"] = this.format((object)req.CompanionApp);
                q["previewmode"] = this.format((object)req.PreviewMode);
                q["deviceid"] = this.format((object)req.DeviceId);
                q["region"] = this.format((object)req.Region);
                q["devicetype"] = this.format((object)req.DeviceType);
                q["platformfilter"] = this.format((object)req.PlatformFilter);
                q["clientplatform"] = this.format((object)req.ClientPlatform);
                q["clientappid"] = this.format((object)req.ClientAppId);

                #endregion
            }
            // Same defaults and parsing rules as Register: Xml and no compression unless the
            // merged parameters parse to something else.
            var format = DataFormat.Xml;
            var compress = false;
            Dictionary<string, string> actualParameters = api.AppendDefaultParameters(q);
            string value;
            if (actualParameters.TryGetValue("format", out value))
            {
                try
                {
                    format = (DataFormat)Enum.Parse(typeof(DataFormat), value, true);
                }
                catch (ArgumentException) { }
            }
            if (actualParameters.TryGetValue("compressed", out value))
            {
                bool c;
                if (bool.TryParse(value, out c))
                {
                    compress = c;
                }
            }

            Dictionary<string, string> headers = new Dictionary<string, string>()
            {
                { "Content-Type", DataFormatHelper.ConvertToContentType(format) },
                { "Content-Encoding", compress ? "gzip" : format == DataFormat.Binary ? "binary" : "UTF-8" }
            };
            // Example: a Json format with no compressed entry takes this text path; Binary, or any
            // format with compressed=true, takes the byte path.
            if (format != DataFormat.Binary && !compress)
            {
                string json = string.Empty;
                try
                {
                    // The endpoint is the only difference from Register's text request.
                    string result = await api.GetAsync("User/LoginV2", q);

                    json = result;

                    // A non-success result thrown from here is caught by the catch-all below,
                    // which parses json again and throws an equivalent APIException.
                    var markerResult = SerializationHelper.Deserialize<RegisterResultV3>(json, format);
                    if (markerResult.ResultCode != EnumResultCode.Success)
                    {
                        var failedResult = SerializationHelper.Deserialize<RegisterResultV3>(json, format);
                        throw new APIException<RegisterResultV3>(failedResult, WebExceptionStatus.Success);
                    }
                    return markerResult;
                }
                catch (WebException ex)
                {
                    string errorResultJson = null;
                    try
                    {
                        RegisterResultV3 errorResult = null;
                        if (ex.Response != null)
                        {
                            var isCompressed = false;
                            // Only an exact "gzip" header value switches the error-body reader to
                            // decompression.
                            var response = ex.Response.Headers[HttpRequestHeader.ContentEncoding];
                            if (response == "gzip")
                            {
                                isCompressed = true;
                            }

                            using (var responseStream = ex.Response.GetResponseStream())
                            using (var rs = isCompressed ? new GZipStream(responseStream, CompressionMode.Decompress) as Stream : responseStream)
                            using (var sr = new StreamReader(rs))
                            {
                                errorResultJson = sr.ReadToEnd();
                            }

                            errorResult = SerializationHelper.Deserialize<RegisterResultV3>(errorResultJson, format);
                            // A 404 with an unparseable body is NotFound. Any other status is
                            // UnknownError, with the raw body kept.
                            if (errorResult == null)
                            {
                                HttpWebResponse buildResponse = ex.Response as HttpWebResponse;
                                if (buildResponse != null && buildResponse.StatusCode == HttpStatusCode.NotFound)
                                {
                                    // As in Register, a 404 with an empty or unparseable body is
                                    // classed as NetworkError, the same code used when there is no
                                    // response.
                                    errorResult = new RegisterResultV3() { ResultCode = EnumResultCode.NetworkError };
                                }
                                else
                                {
                                    errorResult = new RegisterResultV3() { ResultCode = EnumResultCode.UnknownError, DebugInfo = errorResultJson };
                                }
                            }
                        }
                        else
                        {
                            errorResult = new RegisterResultV3() { ResultCode = EnumResultCode.NetworkError };
                        }
                        throw new APIException<RegisterResultV3>(errorResult, ex.Status);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        // Whatever text was read before the failure, possibly null, travels as
                        // DebugInfo together with the original ex.Status.
                        throw new APIException<RegisterResultV3>(new RegisterResultV3() { ResultCode = EnumResultCode.UnknownError, DebugInfo = errorResultJson }, ex.Status);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        var errorObject = SerializationHelper.Deserialize<RegisterResultV3>(json, format);

                        throw new APIException<RegisterResultV3>(errorObject, WebExceptionStatus.Success);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        // This is the one place in LoginV2 that throws an APIException of
                        // ErrorResultV3 instead of RegisterResultV3.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3() { ResultCode = EnumResultCode.UnknownError, DebugInfo = json }, WebExceptionStatus.Success);
                    }
                }
            }
            else
            {
                byte[] data = null;

                try
                {
                    // Byte path, used for binary or compressed replies, with the same handling as
                    // in Register.
                    byte[] result = await api.GetDataAsync("User/LoginV2", q);

                    data = result;

                    // Deserialization decompresses according to the request's compress flag, not
                    // any header on the reply.
                    var registerResult = SerializationHelper.DeserializeStream<RegisterResultV3>(new MemoryStream(data), format, compress);
                    if (registerResult.ResultCode != EnumResultCode.Success)
                        throw new APIException<RegisterResultV3>(registerResult, WebExceptionStatus.Success);
                    return registerResult;
                }
                catch (WebException ex)
                {

                    byte[] errorResultJson = null;

                    try
                    {
                        RegisterResultV3 errorResult = null;
                        if (ex.Response != null)
                        {
                            // The error body is read as raw bytes and parsed with the request's
                            // format and compress settings.
                            errorResultJson = StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
                            errorResult = SerializationHelper.DeserializeStream<RegisterResultV3>(new MemoryStream(errorResultJson), format, compress);
                        }
                        else
                        {
                            errorResult = new RegisterResultV3() { ResultCode = EnumResultCode.NetworkError };
                        }
                        throw new APIException<RegisterResultV3>(errorResult, ex.Status);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        // The status is reported as Success and no body is attached, so this case
                        // shows only UnknownError.
                        throw new APIException<RegisterResultV3>(new RegisterResultV3() { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // If data was never assigned, this throws and ends as UnknownError.
                        var errorObject = SerializationHelper.DeserializeStream<RegisterResultV3>(new MemoryStream(data), format, compress);

                        throw new APIException<RegisterResultV3>(errorObject, WebExceptionStatus.Success);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        // Final fallback once the bytes are missing or still fail to parse.
                        throw new APIException<RegisterResultV3>(new RegisterResultV3() { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
                    }
                }
            }
        }

    }
}
