/*
 * Builds queries for the User/LoginWithFacebook and User/LoginWithTwitter endpoints and turns each
 * reply into a RegisterResultV3 or an APIException. Both methods fill the same client and device
 * keys from the request. They read the wire format and compression flag from the parameter set
 * that api.AppendDefaultParameters returns, then take one of two paths. Protobuf or compressed
 * replies go as raw bytes through GetDataAsync and DeserializeStream; all others go as text
 * through GetAsync and Deserialize. Failures on either path, including HTTP errors whose body
 * still carries a result, are reshaped into APIException instances that hold a result object and a
 * WebExceptionStatus.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Raldavan.Common;
using DraneNo.WindowsPhone8.Model.REST;
using DraneNo.WindowsPhone8.Model.Models;

namespace DraneNo.ApiV3
{
    /// <summary>
    /// Provides access to the USER resource for the RSS Meta API.
    /// </summary>
    public partial class UserAPI : DraneNoAPIV3Base
    {
        /// <summary>
        /// Attempts to login using the specified Facebook auth token.
        /// </summary>
        public async Task<RegisterResultV3> LoginWithFacebook(DraneNo.WindowsPhone8.Model.Models.Requests.LoginWithFacebookRequest request)
        {
            // The query starts empty, so with a null request it reaches the server holding only
            // what AppendDefaultParameters adds.
            var query = new Raldavan.Common.REST.Query();

            // All the supported parameters

            if (request != null)
            {
                // The Facebook token is the only key specific to this endpoint; every key below is
                // passed through format the same way and also appears in LoginWithTwitter.
                query["facebooktoken"] = format(request.FacebookToken);

                query["token"] = format(request.Token);
                query["uniqueid"] = format(request.UniqueId);

                query["countrycode"] = format(request.CountryCode);
                query["osversion"] = format(request.OsVersion);
                query["clientversion"] = format(request.ClientVersion);
                query["currentuiculture"] = format(request.CurrentUICulture);
                query["currentculture"] = format(request.CurrentCulture);
                query["schemaversion"] = format(request.SchemaVersion);
                // The request's own format value is sent with the query, but the reply format is
                // decided below from the set AppendDefaultParameters returns, not from the request
                // directly.
                query["format"] = format(request.Format);
                query["networkinterfacetype"] = format(request.NetworkInterfaceType);
                query["screenpixelheight"] = format(request.ScreenPixelHeight);
                query["screenpixelwidth"] = format(request.ScreenPixelWidth);
                query["statistics"] = format(request.Statistics);
                query["nocache"] = format(request.NoCache);
                query["companionapp"] = format(request.CompanionApp);
                query["previewmode"] = format(request.PreviewMode);
                query["deviceid"] = format(request.DeviceId);
                query["region"] = format(request.Region);
                query["devicetype"] = format(request.DeviceType);
                query["platformfilter"] = format(request.PlatformFilter);
                query["clientplatform"] = format(request.ClientPlatform);
                query["clientappid"] = format(request.ClientAppId);
            }

            // These defaults stand when the parameter set has no usable format or compressed
            // value: JSON text, uncompressed.
            DataFormat dataFormat = DataFormat.Json;
            bool compressed = false;

            var appendedParameters = api.AppendDefaultParameters(query);

            string formatParameter;
            // Enum.Parse ignores case here, so "protobuf" or "PROTOBUF" selects
            // DataFormat.Protobuf; an unknown name throws ArgumentException, which is swallowed so
            // the JSON default stands.
            if (appendedParameters.TryGetValue("format", out formatParameter))
            {
                try
                {
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), formatParameter, true);
                }
                catch (ArgumentException)
                {
                }
            }

            string compressedParameter;
            bool compressedValue;
            // bool.TryParse accepts only "true" or "false" in any letter case, so a value such as
            // "1" leaves compressed false.
            if (appendedParameters.TryGetValue("compressed", out compressedParameter) && bool.TryParse(compressedParameter, out compressedValue))
            {
                compressed = compressedValue;
            }

            var headers = new Dictionary<string, string>();

            headers.Add("Content-Type", dataFormat.ConvertToContentType());
            // Content-Encoding is gzip when compressed, else binary for Protobuf, else UTF-8; for
            // example Protobuf with compressed false gives binary, and JSON with compressed true
            // gives gzip.
            headers.Add("Content-Encoding", compressed ? "gzip" : (dataFormat == DataFormat.Protobuf ? "binary" : "UTF-8"));

            // Compressed JSON also takes the byte path, because gzip data cannot be read straight
            // as text; DeserializeStream receives both the format and the compressed flag.
            if (dataFormat == DataFormat.Protobuf || compressed)
            {
                // Declared outside the try so the handlers below can decode whatever bytes
                // arrived; it stays null if GetDataAsync itself failed.
                byte[] protoBytes = null;

                try
                {
                    protoBytes = await api.GetDataAsync("User/LoginWithFacebook", query);

                    return SerializationHelper.DeserializeStream<RegisterResultV3>(new MemoryStream(protoBytes), dataFormat, compressed);
                }
                catch (System.Net.WebException ex)
                {
                    try
                    {
                        RegisterResultV3 result = null;

                        if (ex.Response != null)
                        {
                            // An HTTP error body may still hold a serialized RegisterResultV3, so
                            // it is decoded with the same format and compression as a normal
                            // reply; result stays null when there is no response.
                            protoBytes = ex.Response.GetResponseStream().ReadToEnd(false);

                            // Attempt to process that text too
                            result = SerializationHelper.DeserializeStream<RegisterResultV3>(new MemoryStream(protoBytes), dataFormat, compressed);
                        }

                        // Thrown inside the try so the next handler rethrows it untouched, while a
                        // failure while reading or decoding the body falls through to the
                        // UserError fallback.
                        throw new Raldavan.Common.REST.APIException<RegisterResultV3>(result, ex.Status);
                    }
                    catch (Raldavan.Common.REST.APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // This fallback reports WebExceptionStatus.Success and a bare UserError
                        // result, so the original status of the WebException is not passed on.
                        throw new Raldavan.Common.REST.APIException<RegisterResultV3>(new RegisterResultV3() { ResultCode = EnumResultCode.UserError }, WebExceptionStatus.Success);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // Reached for failures other than WebException, such as a decoding error
                        // on a successful reply; if protoBytes is still null, the MemoryStream
                        // constructor throws and the UserError fallback below is used.
                        var parsed = SerializationHelper.DeserializeStream<RegisterResultV3>(new MemoryStream(protoBytes), dataFormat, compressed);

                        throw new Raldavan.Common.REST.APIException<RegisterResultV3>(parsed, WebExceptionStatus.Success);
                    }
                    catch (Raldavan.Common.REST.APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new Raldavan.Common.REST.APIException<RegisterResultV3>(new RegisterResultV3() { ResultCode = EnumResultCode.UserError }, WebExceptionStatus.Success);
                    }
                }
            }
            else
            {
                // Starts empty rather than null so the fallback handlers have text to parse or
                // attach even if GetAsync threw before assigning it.
                string text = string.Empty;

                try
                {
                    text = await api.GetAsync("User/LoginWithFacebook", query);

                    RegisterResultV3 result = SerializationHelper.Deserialize<RegisterResultV3>(text, dataFormat);

                    // A reply that parses but carries a non-success code becomes an exception with
                    // status Success, since the HTTP call itself worked; a null result makes this
                    // access throw, sending control to the general handler below.
                    if (result.ResultCode != EnumResultCode.Success)
                    {
                        // The exception carries a second deserialization of the same text, not the
                        // instance already held in result.
                        var resultParsed = SerializationHelper.Deserialize<RegisterResultV3>(text, dataFormat);

                        throw new Raldavan.Common.REST.APIException<RegisterResultV3>(resultParsed, WebExceptionStatus.Success);
                    }

                    return result;
                }
                catch (System.Net.WebException ex)
                {
                    // Declared outside the try so the last-resort handler can attach whatever body
                    // text was read as DebugInfo.
                    string responseText = null;

                    try
                    {
                        RegisterResultV3 result = null;
                        if (ex.Response != null)
                        {
                            bool isGzip = false;

                            // The header comparison is exact and case-sensitive, so only a literal
                            // "gzip" value turns on decompression; the nested using blocks dispose
                            // the reader, the gzip wrapper and the response stream in reverse
                            // order.
                            if (ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                isGzip = true;
                            }

                            using (var httpReader = ex.Response.GetResponseStream())
                            using (var stream = isGzip ? new Raldavan.Common.Serialization.GZipStream(httpReader, Raldavan.Common.Serialization.CompressionMode.Decompress) : httpReader)
                            using (var reader = new StreamReader(stream, Encoding.UTF8))
                            {
                                responseText = reader.ReadToEnd();
                            }

                            // The error body is decoded with the same format as a normal reply;
                            // null means it held no recognizable result.
                            result = SerializationHelper.Deserialize<RegisterResultV3>(responseText, dataFormat);

                            if (result == null)
                            {
                                // Check for a 404 not found error.
                                var webResponse = ex.Response as System.Net.HttpWebResponse;
                                // A 404 becomes ApiError with no debug text, while any other
                                // unparsable error body becomes UserError with the raw text
                                // attached.
                                if (webResponse != null && webResponse.StatusCode == System.Net.HttpStatusCode.NotFound)
                                {
                                    result = new RegisterResultV3() {ResultCode = EnumResultCode.ApiError };
                                }
                                else
                                {
                                    result = new RegisterResultV3() { ResultCode = EnumResultCode.UserError, DebugInfo = responseText };
                                }
                            }
                        }
                        else
                        {
                            // A WebException with no response at all is reported as ApiError.
                            result = new RegisterResultV3() { ResultCode = EnumResultCode.ApiError };
                        }

                        // ex.Status keeps the transport-level reason, such as ProtocolError for an
                        // HTTP error status, alongside the result.
                        throw new Raldavan.Common.REST.APIException<RegisterResultV3>(result, ex.Status);
                    }
                    catch (Raldavan.Common.REST.APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // Reading or decoding the error body failed; any text read before the
                        // failure is still attached, together with the original status.
                        throw new Raldavan.Common.REST.APIException<RegisterResultV3>(new RegisterResultV3() { ResultCode = EnumResultCode.UserError, DebugInfo = responseText }, ex.Status);
                    }
                }
                catch (Exception)
                {
                    // Non-web failures land here, including the APIException raised above for a
                    // non-success code, and the exception is rebuilt from a fresh parse of text.
                    try
                    {
                        var parsed = SerializationHelper.Deserialize<RegisterResultV3>(text, dataFormat);

                        throw new Raldavan.Common.REST.APIException<RegisterResultV3>(parsed, WebExceptionStatus.Success);
                    }
                    catch (Raldavan.Common.REST.APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // This last fallback wraps an ErrorResultV3 rather than a
                        // RegisterResultV3, with the raw reply text as DebugInfo, so a handler
                        // catching only APIException<RegisterResultV3> does not match it.
                        throw new Raldavan.Common.REST.APIException<ErrorResultV3>(new ErrorResultV3() { ResultCode = EnumResultCode.UserError, DebugInfo = text }, WebExceptionStatus.Success);
                    }
                }
            }
        }

        /// <summary>
        /// Attempts to login using the specified Twitter auth token.
        /// </summary>
        public async Task<RegisterResultV3> LoginWithTwitter(DraneNo.WindowsPhone8.Model.Models.Requests.LoginWithTwitterRequest request)
        {
            // Mirrors LoginWithFacebook step for step; only the token key and the endpoint path
            // differ, so a change to the parsing or error handling of one method needs the same
            // change here.
            var query = new Raldavan.Common.REST.Query();

            // All the supported parameters

            if (request != null)
            {
                // The Twitter token takes the place of the Facebook token; the shared client and
                // device keys follow unchanged.
                query["twittertoken"] = format(request.TwitterToken);

                query["token"] = format(request.Token);
                query["uniqueid"] = format(request.UniqueId);

                query["countrycode"] = format(request.CountryCode);
                query["osversion"] = format(request.OsVersion);
                query["clientversion"] = format(request.ClientVersion);
                query["currentuiculture"] = format(request.CurrentUICulture);
                query["currentculture"] = format(request.CurrentCulture);
                query["schemaversion"] = format(request.SchemaVersion);
                query["format"] = format(request.Format);
                query["networkinterfacetype"] = format(request.NetworkInterfaceType);
                query["screenpixelheight"] = format(request.ScreenPixelHeight);
                query["screenpixelwidth"] = format(request.ScreenPixelWidth);
                query["statistics"] = format(request.Statistics);
                query["nocache"] = format(request.NoCache);
                query["companionapp"] = format(request.CompanionApp);
                query["previewmode"] = format(request.PreviewMode);
                query["deviceid"] = format(request.DeviceId);
                query["region"] = format(request.Region);
                query["devicetype"] = format(request.DeviceType);
                query["platformfilter"] = format(request.PlatformFilter);
                query["clientplatform"] = format(request.ClientPlatform);
                query["clientappid"] = format(request.ClientAppId);
            }

            DataFormat dataFormat = DataFormat.Json;
            bool compressed = false;

            // Format and compression are again read from the parameter set AppendDefaultParameters
            // returns, falling back to JSON and no compression.
            var appendedParameters = api.AppendDefaultParameters(query);

            string formatParameter;
            if (appendedParameters.TryGetValue("format", out formatParameter))
            {
                try
                {
                    // A format name not in DataFormat is ignored rather than failing the login.
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), formatParameter, true);
                }
                catch (ArgumentException)
                {
                }
            }

            string compressedParameter;
            bool compressedValue;
            if (appendedParameters.TryGetValue("compressed", out compressedParameter) && bool.TryParse(compressedParameter, out compressedValue))
            {
                compressed = compressedValue;
            }

            var headers = new Dictionary<string, string>();

            headers.Add("Content-Type", dataFormat.ConvertToContentType());
            // Same choice as before: gzip if compressed, binary for uncompressed Protobuf, UTF-8
            // otherwise.
            headers.Add("Content-Encoding", compressed ? "gzip" : (dataFormat == DataFormat.Protobuf ? "binary" : "UTF-8"));

            // Protobuf or compressed replies are handled as bytes, everything else as text.
            if (dataFormat == DataFormat.Protobuf || compressed)
            {
                byte[] protoBytes = null;

                try
                {
                    protoBytes = await api.GetDataAsync("User/LoginWithTwitter", query);

                    return SerializationHelper.DeserializeStream<RegisterResultV3>(new MemoryStream(protoBytes), dataFormat, compressed);
                }
                catch (System.Net.WebException ex)
                {
                    try
                    {
                        RegisterResultV3 result = null;
                        if (ex.Response != null)
                        {
                            // The error body is decoded like a normal reply, so a result code sent
                            // by the server reaches the caller inside the exception.
                            protoBytes = ex.Response.GetResponseStream().ReadToEnd(false);

                            // Attempt to process that text too
                            result = SerializationHelper.DeserializeStream<RegisterResultV3>(new MemoryStream(protoBytes), dataFormat, compressed);
                        }

                        throw new Raldavan.Common.REST.APIException<RegisterResultV3>(result, ex.Status);
                    }
                    catch (Raldavan.Common.REST.APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // Any failure while reading or decoding the error body collapses to a bare
                        // UserError with status Success.
                        throw new Raldavan.Common.REST.APIException<RegisterResultV3>(new RegisterResultV3() { ResultCode = EnumResultCode.UserError }, WebExceptionStatus.Success);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // protoBytes is null here when GetDataAsync threw, which sends control to
                        // the UserError fallback.
                        var parsed = SerializationHelper.DeserializeStream<RegisterResultV3>(new MemoryStream(protoBytes), dataFormat, compressed);

                        throw new Raldavan.Common.REST.APIException<RegisterResultV3>(parsed, WebExceptionStatus.Success);
                    }
                    catch (Raldavan.Common.REST.APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new Raldavan.Common.REST.APIException<RegisterResultV3>(new RegisterResultV3() { ResultCode = EnumResultCode.UserError }, WebExceptionStatus.Success);
                    }
                }
            }
            else
            {
                // Empty rather than null so the handlers below always have text to parse or
                // attach.
                string text = string.Empty;

                try
                {
                    text = await api.GetAsync("User/LoginWithTwitter", query);

                    RegisterResultV3 result = SerializationHelper.Deserialize<RegisterResultV3>(text, dataFormat);

                    // A non-success code becomes an exception carrying a fresh parse of the text;
                    // a null result throws here and is handled by the general catch.
                    if (result.ResultCode != EnumResultCode.Success)
                    {
                        var resultParsed = SerializationHelper.Deserialize<RegisterResultV3>(text, dataFormat);

                        throw new Raldavan.Common.REST.APIException<RegisterResultV3>(resultParsed, WebExceptionStatus.Success);
                    }

                    return result;
                }
                catch (System.Net.WebException ex)
                {
                    string responseText = null;

                    try
                    {
                        RegisterResultV3 result = null;
                        if (ex.Response != null)
                        {
                            bool isGzip = false;

                            // Decompression is used only when the header is exactly "gzip".
                            if (ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                isGzip = true;
                            }

                            using (var httpReader = ex.Response.GetResponseStream())
                            using (var stream = isGzip ? new Raldavan.Common.Serialization.GZipStream(httpReader, Raldavan.Common.Serialization.CompressionMode.Decompress) : httpReader)
                            using (var reader = new StreamReader(stream, Encoding.UTF8))
                            {
                                responseText = reader.ReadToEnd();
                            }

                            // A null result means the error body held nothing recognizable, and
                            // the status code decides what takes its place.
                            result = SerializationHelper.Deserialize<RegisterResultV3>(responseText, dataFormat);

                            if (result == null)
                            {
                                // Check for a 404 not found error.
                                var webResponse = ex.Response as System.Net.HttpWebResponse;
                                // A 404 maps to ApiError; any other unparsable body maps to
                                // UserError with the raw text kept for diagnosis.
                                if (webResponse != null && webResponse.StatusCode == System.Net.HttpStatusCode.NotFound)
                                {
                                    result = new RegisterResultV3() {ResultCode = EnumResultCode.ApiError };
                                }
                                else
                                {
                                    result = new RegisterResultV3() { ResultCode = EnumResultCode.UserError, DebugInfo = responseText };
                                }
                            }
                        }
                        else
                        {
                            // A WebException without a response is reported as ApiError.
                            result = new RegisterResultV3() { ResultCode = EnumResultCode.ApiError };
                        }

                        throw new Raldavan.Common.REST.APIException<RegisterResultV3>(result, ex.Status);
                    }
                    catch (Raldavan.Common.REST.APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // The response text read so far, possibly null, is attached along with the
                        // original transport status.
                        throw new Raldavan.Common.REST.APIException<RegisterResultV3>(new RegisterResultV3() { ResultCode = EnumResultCode.UserError, DebugInfo = responseText }, ex.Status);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // The APIException raised above for a non-success code also arrives here
                        // and is rebuilt from the same text.
                        var parsed = SerializationHelper.Deserialize<RegisterResultV3>(text, dataFormat);

                        throw new Raldavan.Common.REST.APIException<RegisterResultV3>(parsed, WebExceptionStatus.Success);
                    }
                    catch (Raldavan.Common.REST.APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // As in LoginWithFacebook, the last fallback carries an ErrorResultV3
                        // holding the raw text, not a RegisterResultV3.
                        throw new Raldavan.Common.REST.APIException<ErrorResultV3>(new ErrorResultV3() { ResultCode = EnumResultCode.UserError, DebugInfo = text }, WebExceptionStatus.Success);
                    }
                }
            }
        }
    }
}
