/*
 * Wraps four notification operations of a remote REST service, Clear, Info, List and SetViewDate,
 * each as an async call plus a GetUrlFor method that only builds the address. Each async call
 * copies the request's properties into a Query under lower-case keys and lets the shared api
 * object add its default parameters. It then reads the "format" and "compressed" entries back from
 * what that call returns to choose between fetching raw bytes and fetching text. Binary or
 * compressed replies are decoded from a byte stream and all others from a string. Failures during
 * fetching and decoding, as well as any ResultCode other than Success, reach the caller as an
 * APIException that carries a result object and a WebExceptionStatus.
 */
namespace DraneNo.ApiV3 {
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Threading.Tasks;
    using Raldavan.Common.REST;
    using Stream = System.IO.Stream;
    using System.Net;
    using DraneNo.WindowsPhone8.Model.Models;
    using DraneNo.WindowsPhone8.Model.Models.Requests;
    using DraneNo.WindowsPhone8.Model.REST;
    using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
    using DataFormatHelper = DraneNo.WindowsPhone8.Model.REST.DataFormatHelper;


    /// <summary>
    /// Every member works through the api instance handed to the base constructor, so transport,
    /// default parameters and URL building come from that object; this class declares no fields of
    /// its own, and the four async methods repeat one pattern that differs only in endpoint path,
    /// request type and result type.
    /// </summary>
    public class NotificationAPI : DraneNoAPIV3Base
    {
        /// <summary>
        /// The IApi instance is passed straight to the base class, where the methods below reach it
        /// as api; this constructor checks nothing itself.
        /// </summary>
        public NotificationAPI(Raldavan.Common.REST.IApi api) : base(api)
        {
        }
        /// <summary>
        /// Clear notifications
        /// </summary>
        /// <example>
        /// var climate_zero = new NotificationAPI(api);
        /// var result = await climate_zero.Clear(parameters);
        /// </example>
        /// <param name="req">
        /// PersonalizedRequest
        /// * Token
        /// * UniqueId
        /// RequestBaseV3
        /// * CountryCode
        /// * OsVersion
        /// * ClientVersion
        /// * CurrentUICulture
        /// * CurrentCulture
        /// * SchemaVersion
        /// * Format
        /// * NetworkInterfaceType
        /// * ScreenPixelHeight
        /// * ScreenPixelWidth
        /// * Statistics
        /// * NoCache
        /// * CompanionApp
        /// * PreviewMode
        /// * DeviceId
        /// * Region
        /// * DeviceType
        /// * PlatformFilter
        /// * ClientPlatform
        /// * ClientAppId
        /// </param>
        public async Task<BaseResultV3> Clear(
                                        PersonalizedRequest req = null)
        {
            // Clear sends Notification/Clear and returns the decoded BaseResultV3 only when its
            // ResultCode is Success; every other outcome throws. A null req is allowed, and the
            // query then holds only what AppendDefaultParameters contributes.
            Query query = new Query();
            // Each property is written without a null or default check, so an unset property is
            // still passed to format; what format returns for such values decides whether the key
            // goes out empty or carries a value.
            if (req != null)
            {



                // Keys are the lower-case forms of the property names and are sent exactly as
                // written here, so changing a key string changes what the endpoint receives.
                query["token"] = format(req.Token);

                query["uniqueid"] = format(req.UniqueId);

                query["countrycode"] = format(req.CountryCode);

                query["osversion"] = format(req.OsVersion);

                query["clientversion"] = format(req.ClientVersion);

                query["currentuiculture"] = format(req.CurrentUICulture);

                query["currentculture"] = format(req.CurrentCulture);

                query["schemaversion"] = format(req.SchemaVersion);

                // This is the entry the path choice below reads back after
                // AppendDefaultParameters, so the request's Format picks the byte or text path
                // unless the default parameters put a different value in the collection that call
                // returns.
                query["format"] = format(req.Format);

                query["networkinterfacetype"] = format(req.NetworkInterfaceType);

                query["screenpixelheight"] = format(req.ScreenPixelHeight);

                query["screenpixelwidth"] = format(req.ScreenPixelWidth);

                query["statistics"] = format(req.Statistics);

                query["nocache"] = format(req.NoCache);

                query["companionapp"] = format(req.CompanionApp);

                query["previewmode"] = format(req.PreviewMode);

                query["deviceid"] = format(req.DeviceId);

                query["region"] = format(req.Region);

                query["devicetype"] = format(req.DeviceType);

                query["platformfilter"] = format(req.PlatformFilter);

                query["clientplatform"] = format(req.ClientPlatform);

                query["clientappid"] = format(req.ClientAppId);
            }
            // urlTempValue is used only for the two lookups that follow; the request itself is
            // still sent with query. A "format" or "compressed" entry therefore affects the path
            // choice only if it is present in what this call returns.
            var urlTempValue = api.AppendDefaultParameters(query);

            // default(DataFormat) is the enum's zero value; it stays in effect when there is no
            // "format" entry or when its text cannot be parsed.
            var dataFormat = default(DataFormat);
            var compressed = false;
            string tempValue = null;
            if (urlTempValue.TryGetValue("format", out tempValue))
            {
                try
                {
                    // Parsing ignores case, so "binary" and "BINARY" both give DataFormat.Binary.
                    // An unknown name throws ArgumentException, and a null value throws
                    // ArgumentNullException, which derives from it, so both leave dataFormat at
                    // its default. A numeric string parses to that number even when no member has
                    // it.
                    dataFormat = (DataFormat)System.Enum.Parse(typeof(DataFormat), tempValue, true);
                }
                catch (System.ArgumentException) { }
            }

            var vcompressedvalue = false;
            // bool.TryParse accepts only "true" or "false" in any case, with surrounding white
            // space allowed; "1" or "yes" fail, and compressed stays false.
            if (urlTempValue.TryGetValue("compressed", out tempValue) && bool.TryParse(tempValue, out vcompressedvalue))
            {
                compressed = vcompressedvalue;
            }

            // Either switch alone selects the byte path, so a non-binary format with
            // compressed=true still lands here; both dataFormat and compressed are passed on to
            // the stream decoder.
            if (dataFormat == DataFormat.Binary || compressed)
            {
                // data is declared outside the try so the general handler below can decode it
                // again. If GetDataAsync itself threw something other than a WebException, data is
                // still null, new MemoryStream(null) throws ArgumentNullException, and the caller
                // ends up with UnknownError.
                byte[] data = null;
                try
                {
                    // The whole body is held as a byte array, which lets the fallback handler
                    // build a fresh MemoryStream over the same bytes and decode them a second
                    // time.
                    data = await api.GetDataAsync("Notification/Clear", query);
                    // As on the text path, a non-success result is thrown.
                    var binaryResult = SerializationHelper.DeserializeStream<BaseResultV3>(new System.IO.MemoryStream(data), dataFormat, compressed);
                    if (binaryResult.ResultCode != EnumResultCode.Success)
                        throw new APIException<BaseResultV3>(binaryResult, WebExceptionStatus.Success);
                    // Returning from inside the try ends the method, and each handler below ends
                    // in a throw, so the text path further down never runs once the byte path has
                    // been chosen.
                    return binaryResult;
                }
                catch (WebException ex)
                {
                    // The inner try keeps a failure while reading or decoding the error body from
                    // escaping as a raw exception; the handler pair below lets an APIException
                    // pass unchanged and wraps anything else.
                    try
                    {
                        BaseResultV3 errorResult = null;
                        if (ex.Response != null)
                        {
                            // The error body is read raw and decoded with the same format and
                            // compression flags as a success body; an error reply in some other
                            // encoding fails to decode and ends as UnknownError below.
                            var errorData = Raldavan.Common.StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
                            errorResult = SerializationHelper.DeserializeStream<BaseResultV3>(new System.IO.MemoryStream(errorData), dataFormat, compressed);
                        }
                        // ex.Status is passed along so a caller can tell, for example, a timeout
                        // from a protocol error even when the error body decoded into a result.
                        throw new APIException<BaseResultV3>(errorResult, ex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (System.Exception)
                    {
                        // Here the status is Success rather than ex.Status, so the transport cause
                        // is not passed on when the error body cannot be read or decoded.
                        throw new APIException<BaseResultV3>(new BaseResultV3 { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
                    }
                }
                catch (System.Exception)
                {
                    // Any exception from the try that is not a WebException lands here, which can
                    // include the APIException thrown for a non-Success code. The bytes are
                    // decoded again and thrown, so a non-Success reply reaches the caller as its
                    // decoded result with status Success.
                    try
                    {
                        // A second decode of the same bytes gives the same outcome as the first,
                        // so a truncated or malformed body fails again here and falls to the
                        // UnknownError handler below.
                        var errorResult = SerializationHelper.DeserializeStream<BaseResultV3>(new System.IO.MemoryStream(data), dataFormat, compressed);
                        throw new APIException<BaseResultV3>(errorResult, WebExceptionStatus.Success);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (System.Exception)
                    {
                        // Last resort for the byte path: the result carries only UnknownError,
                        // with no DebugInfo and status Success.
                        throw new APIException<BaseResultV3>(new BaseResultV3 { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
                    }
                }
            }

            // response starts as an empty string and keeps that value if GetAsync throws, so the
            // fallback handler at the end decodes and reports that empty text.
            string response = string.Empty;
            BaseResultV3 result;
            try
            {
                // The text path sends the same query the byte path would; only the transport call
                // and the decoder differ.
                response = await api.GetAsync("Notification/Clear", query, null, null);
                result = SerializationHelper.Deserialize<BaseResultV3>(response, dataFormat);
                // Success is the only code returned normally; any other code sent by the server,
                // such as NetworkError or UnknownError, is thrown with status Success because
                // GetAsync itself returned. If Deserialize returns null, reading ResultCode throws
                // NullReferenceException, which the general handler below turns into an
                // APIException.
                if (result.ResultCode != EnumResultCode.Success)
                {
                    throw new APIException<BaseResultV3>(SerializationHelper.Deserialize<BaseResultV3>(response, dataFormat), WebExceptionStatus.Success);
                }
            }
            catch (WebException ex)
            {
                // errorText is declared outside the inner try so the last-resort handler can still
                // attach whatever body text was read before a later step failed.
                string errorText = null;
                try
                {
                    BaseResultV3 errorResult = null;
                    if (ex.Response != null)
                    {
                        var gzipped = false;
                        // The header must equal "gzip" exactly, case included; any other value, or
                        // no header at all, means the body is read as it arrived.
                        if (ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                        {
                            gzipped = true;
                        }
                        // The using statements dispose from the reader outward, so the response
                        // stream is closed even when ReadToEnd or decompression throws.
                        using (Stream responseStream = ex.Response.GetResponseStream())
                        using (Stream stream = gzipped ? new Raldavan.Common.Serialization.GZipStream(responseStream, Raldavan.Common.Serialization.CompressionMode.Decompress) : responseStream)
                        using (var reader = new System.IO.StreamReader(stream, Encoding.UTF8))
                        {
                            // The whole body is read as UTF-8 text whatever dataFormat is, and it
                            // is kept in errorText for DebugInfo if it cannot be decoded into a
                            // result.
                            errorText = reader.ReadToEnd();
                        }
                        // A body that decodes to a result object keeps the server's own ResultCode
                        // and fields; only a null result falls through to the codes built from the
                        // HTTP status below.
                        errorResult = SerializationHelper.Deserialize<BaseResultV3>(errorText, dataFormat);
                        if (errorResult == null)
                        {
                            var httpResponse = ex.Response as HttpWebResponse;
                            // A 404 with no decodable body is reported as NetworkError rather than
                            // Error.
                            if (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.NotFound)
                            {
                                errorResult = new BaseResultV3 { ResultCode = EnumResultCode.NetworkError };
                            }
                            else
                            {
                                // DebugInfo carries the raw body, for example a 500 reply whose
                                // text is not in dataFormat, so the caller still sees what the
                                // server sent.
                                errorResult = new BaseResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = errorText };
                            }
                        }
                    }
                    else
                    {
                        // No response at all, for example after a timeout or name-resolution
                        // failure, is reported as NetworkError. ex.Status still carries the
                        // transport cause.
                        errorResult = new BaseResultV3 { ResultCode = EnumResultCode.NetworkError };
                    }
                    // Each branch that completes above ends here with ex.Status, so the transport
                    // cause travels with the result whether it was decoded, derived from the HTTP
                    // status or built for a missing response.
                    throw new APIException<BaseResultV3>(errorResult, ex.Status);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (System.Exception)
                {
                    // Reached when reading, decompressing or decoding the error body throws;
                    // errorText is still null if the failure came before ReadToEnd finished.
                    throw new APIException<BaseResultV3>(new BaseResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = errorText }, ex.Status);
                }
            }
            catch (System.Exception)
            {
                // Failures that are not WebExceptions land here, which can include the
                // APIException thrown for a non-Success code. The response text is decoded again
                // and thrown, so a non-Success reply reaches the caller as its decoded result with
                // status Success.
                try
                {
                    var errorResult = SerializationHelper.Deserialize<BaseResultV3>(response, dataFormat);
                    throw new APIException<BaseResultV3>(errorResult, WebExceptionStatus.Success);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (System.Exception)
                {
                    // The payload type here is ErrorResultV3, not BaseResultV3, and generic
                    // classes are invariant, so a handler that catches only
                    // APIException<BaseResultV3> does not match this exception.
                    throw new APIException<ErrorResultV3>(new ErrorResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = response }, WebExceptionStatus.Success);
                }
            }
            // result is assigned and checked on every path that reaches this line; every other
            // path has already thrown.
            return result;
        }
        /// <summary>
        /// Gets the notification info for the specified unique_id
        /// provided
        /// </summary>
        /// <example>
        /// var climate_zero = new NotificationAPI(api);
        /// var result = await climate_zero.Info(parameters);
        /// </example>
        /// <param name="req">
        /// PersonalizedRequest
        /// * Token
        /// * UniqueId
        /// RequestBaseV3
        /// * CountryCode
        /// * OsVersion
        /// * ClientVersion
        /// * CurrentUICulture
        /// * CurrentCulture
        /// * SchemaVersion
        /// * Format
        /// * NetworkInterfaceType
        /// * ScreenPixelHeight
        /// * ScreenPixelWidth
        /// * Statistics
        /// * NoCache
        /// * CompanionApp
        /// * PreviewMode
        /// * DeviceId
        /// * Region
        /// * DeviceType
        /// * PlatformFilter
        /// * ClientPlatform
        /// * ClientAppId
        /// </param>
        public async Task<NotificationInfo> Info(
                                        PersonalizedRequest req = null)
        {
            // Info repeats the steps of Clear against Notification/Info, but decodes every reply,
            // error bodies included, as NotificationInfo, so the exception payloads are
            // NotificationInfo objects apart from the final ErrorResultV3 fallback.
            Query query = new Query();
            // With req null only default parameters are sent, and the same null check guards all
            // of the property reads below.
            if (req != null)
            {



                query["token"] = format(req.Token);

                query["uniqueid"] = format(req.UniqueId);

                query["countrycode"] = format(req.CountryCode);

                query["osversion"] = format(req.OsVersion);

                query["clientversion"] = format(req.ClientVersion);

                query["currentuiculture"] = format(req.CurrentUICulture);

                query["currentculture"] = format(req.CurrentCulture);

                query["schemaversion"] = format(req.SchemaVersion);

                // The format written here is what the path choice below reads back after
                // AppendDefaultParameters.
                query["format"] = format(req.Format);

                query["networkinterfacetype"] = format(req.NetworkInterfaceType);

                query["screenpixelheight"] = format(req.ScreenPixelHeight);

                query["screenpixelwidth"] = format(req.ScreenPixelWidth);

                query["statistics"] = format(req.Statistics);

                query["nocache"] = format(req.NoCache);

                query["companionapp"] = format(req.CompanionApp);

                query["previewmode"] = format(req.PreviewMode);

                query["deviceid"] = format(req.DeviceId);

                query["region"] = format(req.Region);

                query["devicetype"] = format(req.DeviceType);

                query["platformfilter"] = format(req.PlatformFilter);

                query["clientplatform"] = format(req.ClientPlatform);

                query["clientappid"] = format(req.ClientAppId);
            }
            // As in Clear, the returned collection is only inspected; query is the object actually
            // sent.
            var urlTempValue = api.AppendDefaultParameters(query);

            var dataFormat = default(DataFormat);
            var compressed = false;
            string tempValue = null;
            if (urlTempValue.TryGetValue("format", out tempValue))
            {
                try
                {
                    // An unparseable format leaves the enum's default value in place, and the path
                    // is then chosen from that default together with the compressed flag.
                    dataFormat = (DataFormat)System.Enum.Parse(typeof(DataFormat), tempValue, true);
                }
                catch (System.ArgumentException) { }
            }

            var vcompressedvalue = false;
            // A "compressed" entry such as "True" sends even a non-binary format down the byte
            // path below.
            if (urlTempValue.TryGetValue("compressed", out tempValue) && bool.TryParse(tempValue, out vcompressedvalue))
            {
                compressed = vcompressedvalue;
            }

            if (dataFormat == DataFormat.Binary || compressed)
            {
                byte[] data = null;
                try
                {
                    // The raw body stays in data so the general handler below can attempt a second
                    // decode of the same bytes.
                    data = await api.GetDataAsync("Notification/Info", query);
                    // As on the text path, a non-success result is thrown.
                    var binaryResult = SerializationHelper.DeserializeStream<NotificationInfo>(new System.IO.MemoryStream(data), dataFormat, compressed);
                    if (binaryResult.ResultCode != EnumResultCode.Success)
                        throw new APIException<NotificationInfo>(binaryResult, WebExceptionStatus.Success);
                    return binaryResult;
                }
                catch (WebException ex)
                {
                    try
                    {
                        NotificationInfo errorResult = null;
                        if (ex.Response != null)
                        {
                            var errorData = Raldavan.Common.StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
                            // An error reply on the byte path is decoded with the same format and
                            // compression flags as a success reply; unlike the text path,
                            // Content-Encoding is not consulted here.
                            errorResult = SerializationHelper.DeserializeStream<NotificationInfo>(new System.IO.MemoryStream(errorData), dataFormat, compressed);
                        }
                        throw new APIException<NotificationInfo>(errorResult, ex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (System.Exception)
                    {
                        // Decoding the error body failed, so the caller gets UnknownError with
                        // status Success and loses ex.Status.
                        throw new APIException<NotificationInfo>(new NotificationInfo { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
                    }
                }
                catch (System.Exception)
                {
                    // Also entered when the non-Success check above throws and that exception is
                    // not a WebException; the bytes are decoded once more and rethrown with status
                    // Success.
                    try
                    {
                        var errorResult = SerializationHelper.DeserializeStream<NotificationInfo>(new System.IO.MemoryStream(data), dataFormat, compressed);
                        throw new APIException<NotificationInfo>(errorResult, WebExceptionStatus.Success);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (System.Exception)
                    {
                        // Last resort for Info's byte path, carrying only UnknownError.
                        throw new APIException<NotificationInfo>(new NotificationInfo { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
                    }
                }
            }

            // response stays empty if GetAsync throws, and that empty text is what the final
            // fallback decodes and reports.
            string response = string.Empty;
            NotificationInfo result;
            try
            {
                response = await api.GetAsync("Notification/Info", query, null, null);
                result = SerializationHelper.Deserialize<NotificationInfo>(response, dataFormat);
                // Only Success returns normally; the response is decoded a second time to build
                // the exception payload, giving an object separate from result.
                if (result.ResultCode != EnumResultCode.Success)
                {
                    throw new APIException<NotificationInfo>(SerializationHelper.Deserialize<NotificationInfo>(response, dataFormat), WebExceptionStatus.Success);
                }
            }
            catch (WebException ex)
            {
                // Kept outside the inner try so the last-resort handler can put the body text, if
                // any was read, into DebugInfo.
                string errorText = null;
                try
                {
                    NotificationInfo errorResult = null;
                    if (ex.Response != null)
                    {
                        var gzipped = false;
                        // Only the exact value "gzip" turns on decompression; anything else is
                        // read as plain UTF-8.
                        if (ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                        {
                            gzipped = true;
                        }
                        using (Stream responseStream = ex.Response.GetResponseStream())
                        using (Stream stream = gzipped ? new Raldavan.Common.Serialization.GZipStream(responseStream, Raldavan.Common.Serialization.CompressionMode.Decompress) : responseStream)
                        using (var reader = new System.IO.StreamReader(stream, Encoding.UTF8))
                        {
                            errorText = reader.ReadToEnd();
                        }
                        // A decodable body keeps whatever ResultCode the server sent; only a null
                        // decode falls to the HTTP status checks.
                        errorResult = SerializationHelper.Deserialize<NotificationInfo>(errorText, dataFormat);
                        if (errorResult == null)
                        {
                            var httpResponse = ex.Response as HttpWebResponse;
                            // 404 maps to NetworkError. Any other status maps to Error with the
                            // body text.
                            if (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.NotFound)
                            {
                                errorResult = new NotificationInfo { ResultCode = EnumResultCode.NetworkError };
                            }
                            else
                            {
                                errorResult = new NotificationInfo { ResultCode = EnumResultCode.UnknownError, DebugInfo = errorText };
                            }
                        }
                    }
                    else
                    {
                        // With no response at all, the code is NetworkError and ex.Status holds
                        // the transport cause.
                        errorResult = new NotificationInfo { ResultCode = EnumResultCode.NetworkError };
                    }
                    // ex.Status is passed on from each completed branch above, keeping the
                    // transport cause next to the result.
                    throw new APIException<NotificationInfo>(errorResult, ex.Status);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (System.Exception)
                {
                    // Reached when reading or decoding the error body throws; DebugInfo holds
                    // errorText, which is null if ReadToEnd never completed.
                    throw new APIException<NotificationInfo>(new NotificationInfo { ResultCode = EnumResultCode.UnknownError, DebugInfo = errorText }, ex.Status);
                }
            }
            catch (System.Exception)
            {
                // Handles failures that are not WebExceptions, including a null result from the
                // first decode; the text is decoded again and thrown with status Success.
                try
                {
                    var errorResult = SerializationHelper.Deserialize<NotificationInfo>(response, dataFormat);
                    throw new APIException<NotificationInfo>(errorResult, WebExceptionStatus.Success);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (System.Exception)
                {
                    // This payload is ErrorResultV3, so a handler that catches only
                    // APIException<NotificationInfo> does not match it.
                    throw new APIException<ErrorResultV3>(new ErrorResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = response }, WebExceptionStatus.Success);
                }
            }
            // Reached only when the decoded NotificationInfo reported Success.
            return result;
        }
        /// <summary>
        /// List all live notifications specific for the unique_id
        /// provided
        /// </summary>
        /// <example>
        /// var climate_zero = new NotificationAPI(api);
        /// var result = await climate_zero.List(parameters);
        /// </example>
        /// <param name="req">
        /// ListNotificationsRequest
        /// * PageIndex
        /// * PageSize
        /// * ContinuationToken
        /// PersonalizedRequest
        /// * Token
        /// * UniqueId
        /// RequestBaseV3
        /// * CountryCode
        /// * OsVersion
        /// * ClientVersion
        /// * CurrentUICulture
        /// * CurrentCulture
        /// * SchemaVersion
        /// * Format
        /// * NetworkInterfaceType
        /// * ScreenPixelHeight
        /// * ScreenPixelWidth
        /// * Statistics
        /// * NoCache
        /// * CompanionApp
        /// * PreviewMode
        /// * DeviceId
        /// * Region
        /// * DeviceType
        /// * PlatformFilter
        /// * ClientPlatform
        /// * ClientAppId
        /// </param>
        public async Task<NotificationsResult> List(
                                        ListNotificationsRequest req = null)
        {
            // List follows the same steps as Clear against Notification/List, adding three paging
            // keys ahead of the personalized ones and decoding replies as NotificationsResult.
            Query query = new Query();
            if (req != null)
            {


                // PageIndex, PageSize and ContinuationToken are copied as given; no range check
                // happens here, so a zero or negative page value reaches format and then the
                // server unchanged.
                query["pageindex"] = format(req.PageIndex);

                query["pagesize"] = format(req.PageSize);

                // ContinuationToken is sent next to PageIndex; this method does not choose between
                // them, so any precedence is decided by the server.
                query["continuationtoken"] = format(req.ContinuationToken);

                query["token"] = format(req.Token);

                query["uniqueid"] = format(req.UniqueId);

                query["countrycode"] = format(req.CountryCode);

                query["osversion"] = format(req.OsVersion);

                query["clientversion"] = format(req.ClientVersion);

                query["currentuiculture"] = format(req.CurrentUICulture);

                query["currentculture"] = format(req.CurrentCulture);

                query["schemaversion"] = format(req.SchemaVersion);

                query["format"] = format(req.Format);

                query["networkinterfacetype"] = format(req.NetworkInterfaceType);

                query["screenpixelheight"] = format(req.ScreenPixelHeight);

                query["screenpixelwidth"] = format(req.ScreenPixelWidth);

                query["statistics"] = format(req.Statistics);

                query["nocache"] = format(req.NoCache);

                query["companionapp"] = format(req.CompanionApp);

                query["previewmode"] = format(req.PreviewMode);

                query["deviceid"] = format(req.DeviceId);

                query["region"] = format(req.Region);

                query["devicetype"] = format(req.DeviceType);

                query["platformfilter"] = format(req.PlatformFilter);

                query["clientplatform"] = format(req.ClientPlatform);

                query["clientappid"] = format(req.ClientAppId);
            }
            // The returned collection is only read for "format" and "compressed"; query carries
            // the request.
            var urlTempValue = api.AppendDefaultParameters(query);

            var dataFormat = default(DataFormat);
            var compressed = false;
            string tempValue = null;
            if (urlTempValue.TryGetValue("format", out tempValue))
            {
                try
                {
                    // Case-insensitive parse; an unknown or null value is swallowed and leaves the
                    // enum's default in place.
                    dataFormat = (DataFormat)System.Enum.Parse(typeof(DataFormat), tempValue, true);
                }
                catch (System.ArgumentException) { }
            }

            var vcompressedvalue = false;
            // For example "false" leaves compressed false, while a missing entry or an unparseable
            // value such as "0" also leaves it false.
            if (urlTempValue.TryGetValue("compressed", out tempValue) && bool.TryParse(tempValue, out vcompressedvalue))
            {
                compressed = vcompressedvalue;
            }

            // The byte path is chosen when the format is Binary, when compressed is true, or both.
            if (dataFormat == DataFormat.Binary || compressed)
            {
                byte[] data = null;
                try
                {
                    // The raw page of results is kept as bytes so the fallback handler can decode
                    // it a second time.
                    data = await api.GetDataAsync("Notification/List", query);
                    // As on the text path, a non-success result is thrown.
                    var binaryResult = SerializationHelper.DeserializeStream<NotificationsResult>(new System.IO.MemoryStream(data), dataFormat, compressed);
                    if (binaryResult.ResultCode != EnumResultCode.Success)
                        throw new APIException<NotificationsResult>(binaryResult, WebExceptionStatus.Success);
                    return binaryResult;
                }
                catch (WebException ex)
                {
                    try
                    {
                        NotificationsResult errorResult = null;
                        if (ex.Response != null)
                        {
                            var errorData = Raldavan.Common.StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
                            // Error bodies on this path reuse the success decoding flags; a body
                            // that does not match them ends as UnknownError below.
                            errorResult = SerializationHelper.DeserializeStream<NotificationsResult>(new System.IO.MemoryStream(errorData), dataFormat, compressed);
                        }
                        throw new APIException<NotificationsResult>(errorResult, ex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (System.Exception)
                    {
                        // A failure while decoding the error body reports UnknownError with status
                        // Success, dropping ex.Status.
                        throw new APIException<NotificationsResult>(new NotificationsResult { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
                    }
                }
                catch (System.Exception)
                {
                    try
                    {
                        var errorResult = SerializationHelper.DeserializeStream<NotificationsResult>(new System.IO.MemoryStream(data), dataFormat, compressed);
                        // Also reached for a non-Success code on the byte path when that exception
                        // is not a WebException; the same bytes decode to the same result, which
                        // is rethrown.
                        throw new APIException<NotificationsResult>(errorResult, WebExceptionStatus.Success);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (System.Exception)
                    {
                        throw new APIException<NotificationsResult>(new NotificationsResult { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
                    }
                }
            }

            string response = string.Empty;
            NotificationsResult result;
            try
            {
                // The text path sends the same query, so paging keys travel identically on both
                // paths.
                response = await api.GetAsync("Notification/List", query, null, null);
                result = SerializationHelper.Deserialize<NotificationsResult>(response, dataFormat);
                if (result.ResultCode != EnumResultCode.Success)
                {
                    // Any code other than Success, even with a populated list in the body, is
                    // thrown rather than returned.
                    throw new APIException<NotificationsResult>(SerializationHelper.Deserialize<NotificationsResult>(response, dataFormat), WebExceptionStatus.Success);
                }
            }
            catch (WebException ex)
            {
                string errorText = null;
                try
                {
                    NotificationsResult errorResult = null;
                    if (ex.Response != null)
                    {
                        var gzipped = false;
                        if (ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                        {
                            gzipped = true;
                        }
                        using (Stream responseStream = ex.Response.GetResponseStream())
                        using (Stream stream = gzipped ? new Raldavan.Common.Serialization.GZipStream(responseStream, Raldavan.Common.Serialization.CompressionMode.Decompress) : responseStream)
                        using (var reader = new System.IO.StreamReader(stream, Encoding.UTF8))
                        {
                            errorText = reader.ReadToEnd();
                        }
                        errorResult = SerializationHelper.Deserialize<NotificationsResult>(errorText, dataFormat);
                        // Only a body that decodes to null is replaced by a code derived from the
                        // HTTP status below.
                        if (errorResult == null)
                        {
                            var httpResponse = ex.Response as HttpWebResponse;
                            // 404 becomes NetworkError. Other statuses become Error carrying the
                            // raw body.
                            if (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.NotFound)
                            {
                                errorResult = new NotificationsResult { ResultCode = EnumResultCode.NetworkError };
                            }
                            else
                            {
                                errorResult = new NotificationsResult { ResultCode = EnumResultCode.UnknownError, DebugInfo = errorText };
                            }
                        }
                    }
                    else
                    {
                        // With no response, the result is NetworkError and ex.Status keeps the
                        // transport cause.
                        errorResult = new NotificationsResult { ResultCode = EnumResultCode.NetworkError };
                    }
                    // ex.Status accompanies the result from each completed branch, so callers can
                    // separate transport failures from server answers.
                    throw new APIException<NotificationsResult>(errorResult, ex.Status);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (System.Exception)
                {
                    // Reading, decompressing or decoding the error body threw; errorText holds
                    // whatever was read before that.
                    throw new APIException<NotificationsResult>(new NotificationsResult { ResultCode = EnumResultCode.UnknownError, DebugInfo = errorText }, ex.Status);
                }
            }
            catch (System.Exception)
            {
                // Catches failures that are not WebExceptions, including a thrown non-Success
                // result; the text is decoded again and rethrown with status Success.
                try
                {
                    var errorResult = SerializationHelper.Deserialize<NotificationsResult>(response, dataFormat);
                    throw new APIException<NotificationsResult>(errorResult, WebExceptionStatus.Success);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (System.Exception)
                {
                    // ErrorResultV3 here means a handler that catches only
                    // APIException<NotificationsResult> does not match.
                    throw new APIException<ErrorResultV3>(new ErrorResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = response }, WebExceptionStatus.Success);
                }
            }
            // Returned only when the decoded page reported Success.
            return result;
        }
        /// <summary>
        /// Set the View Date on when a user looks at notifications
        /// </summary>
        /// <example>
        /// var climate_zero = new NotificationAPI(api);
        /// var result = await climate_zero.SetViewDate(parameters);
        /// </example>
        /// <param name="req">
        /// PersonalizedRequest
        /// * Token
        /// * UniqueId
        /// RequestBaseV3
        /// * CountryCode
        /// * OsVersion
        /// * ClientVersion
        /// * CurrentUICulture
        /// * CurrentCulture
        /// * SchemaVersion
        /// * Format
        /// * NetworkInterfaceType
        /// * ScreenPixelHeight
        /// * ScreenPixelWidth
        /// * Statistics
        /// * NoCache
        /// * CompanionApp
        /// * PreviewMode
        /// * DeviceId
        /// * Region
        /// * DeviceType
        /// * PlatformFilter
        /// * ClientPlatform
        /// * ClientAppId
        /// </param>
        public async Task<BaseResultV3> SetViewDate(
                                        PersonalizedRequest req = null)
        {
            // SetViewDate sends Notification/SetViewDate with the personalized keys only; none of
            // the keys written below carries a date value, and the reply is decoded as
            // BaseResultV3 exactly as in Clear.
            Query query = new Query();
            if (req != null)
            {



                // With req non-null, token and uniqueid go out first, followed by the shared
                // request keys.
                query["token"] = format(req.Token);

                query["uniqueid"] = format(req.UniqueId);

                query["countrycode"] = format(req.CountryCode);

                query["osversion"] = format(req.OsVersion);

                query["clientversion"] = format(req.ClientVersion);

                query["currentuiculture"] = format(req.CurrentUICulture);

                query["currentculture"] = format(req.CurrentCulture);

                query["schemaversion"] = format(req.SchemaVersion);

                query["format"] = format(req.Format);

                query["networkinterfacetype"] = format(req.NetworkInterfaceType);

                query["screenpixelheight"] = format(req.ScreenPixelHeight);

                query["screenpixelwidth"] = format(req.ScreenPixelWidth);

                query["statistics"] = format(req.Statistics);

                query["nocache"] = format(req.NoCache);

                query["companionapp"] = format(req.CompanionApp);

                query["previewmode"] = format(req.PreviewMode);

                query["deviceid"] = format(req.DeviceId);

                query["region"] = format(req.Region);

                query["devicetype"] = format(req.DeviceType);

                query["platformfilter"] = format(req.PlatformFilter);

                query["clientplatform"] = format(req.ClientPlatform);

                query["clientappid"] = format(req.ClientAppId);
            }
            // As in the other calls, the returned collection drives only the path choice below.
            var urlTempValue = api.AppendDefaultParameters(query);

            var dataFormat = default(DataFormat);
            var compressed = false;
            string tempValue = null;
            if (urlTempValue.TryGetValue("format", out tempValue))
            {
                try
                {
                    // Unknown or null format text leaves the default enum value, since
                    // ArgumentNullException derives from ArgumentException.
                    dataFormat = (DataFormat)System.Enum.Parse(typeof(DataFormat), tempValue, true);
                }
                catch (System.ArgumentException) { }
            }

            var vcompressedvalue = false;
            // Only a value that bool.TryParse accepts can turn on the byte path through this
            // entry.
            if (urlTempValue.TryGetValue("compressed", out tempValue) && bool.TryParse(tempValue, out vcompressedvalue))
            {
                compressed = vcompressedvalue;
            }

            // Binary format or compression picks the byte path, and that path returns or throws
            // without reaching the text call.
            if (dataFormat == DataFormat.Binary || compressed)
            {
                byte[] data = null;
                try
                {
                    // Bytes are kept in data for the second decode attempt in the general handler.
                    data = await api.GetDataAsync("Notification/SetViewDate", query);
                    // As on the text path, a non-success result is thrown.
                    var binaryResult = SerializationHelper.DeserializeStream<BaseResultV3>(new System.IO.MemoryStream(data), dataFormat, compressed);
                    if (binaryResult.ResultCode != EnumResultCode.Success)
                        throw new APIException<BaseResultV3>(binaryResult, WebExceptionStatus.Success);
                    return binaryResult;
                }
                catch (WebException ex)
                {
                    try
                    {
                        BaseResultV3 errorResult = null;
                        if (ex.Response != null)
                        {
                            var errorData = Raldavan.Common.StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
                            // The error body is decoded with the success flags; no
                            // Content-Encoding check is made on this path.
                            errorResult = SerializationHelper.DeserializeStream<BaseResultV3>(new System.IO.MemoryStream(errorData), dataFormat, compressed);
                        }
                        throw new APIException<BaseResultV3>(errorResult, ex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (System.Exception)
                    {
                        // Decoding the error body failed: UnknownError with status Success, so
                        // ex.Status is not passed on.
                        throw new APIException<BaseResultV3>(new BaseResultV3 { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
                    }
                }
                catch (System.Exception)
                {
                    // Also entered for the non-Success throw above when that exception is not a
                    // WebException; the bytes are decoded again and rethrown.
                    try
                    {
                        var errorResult = SerializationHelper.DeserializeStream<BaseResultV3>(new System.IO.MemoryStream(data), dataFormat, compressed);
                        throw new APIException<BaseResultV3>(errorResult, WebExceptionStatus.Success);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (System.Exception)
                    {
                        // Last resort for the byte path, with no DebugInfo.
                        throw new APIException<BaseResultV3>(new BaseResultV3 { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
                    }
                }
            }

            string response = string.Empty;
            BaseResultV3 result;
            try
            {
                // If this throws, response stays an empty string for the fallback handlers below.
                response = await api.GetAsync("Notification/SetViewDate", query, null, null);
                result = SerializationHelper.Deserialize<BaseResultV3>(response, dataFormat);
                // A reply decoded with any code but Success is thrown with status Success, because
                // the exchange itself returned.
                if (result.ResultCode != EnumResultCode.Success)
                {
                    throw new APIException<BaseResultV3>(SerializationHelper.Deserialize<BaseResultV3>(response, dataFormat), WebExceptionStatus.Success);
                }
            }
            catch (WebException ex)
            {
                string errorText = null;
                try
                {
                    BaseResultV3 errorResult = null;
                    if (ex.Response != null)
                    {
                        var gzipped = false;
                        // Only an exact "gzip" header triggers decompression of the error body.
                        if (ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                        {
                            gzipped = true;
                        }
                        using (Stream responseStream = ex.Response.GetResponseStream())
                        using (Stream stream = gzipped ? new Raldavan.Common.Serialization.GZipStream(responseStream, Raldavan.Common.Serialization.CompressionMode.Decompress) : responseStream)
                        using (var reader = new System.IO.StreamReader(stream, Encoding.UTF8))
                        {
                            errorText = reader.ReadToEnd();
                        }
                        // A decodable body keeps the server's own code; a null decode falls to the
                        // status checks below.
                        errorResult = SerializationHelper.Deserialize<BaseResultV3>(errorText, dataFormat);
                        if (errorResult == null)
                        {
                            var httpResponse = ex.Response as HttpWebResponse;
                            // 404 maps to NetworkError. Anything else maps to Error with the body
                            // text.
                            if (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.NotFound)
                            {
                                errorResult = new BaseResultV3 { ResultCode = EnumResultCode.NetworkError };
                            }
                            else
                            {
                                errorResult = new BaseResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = errorText };
                            }
                        }
                    }
                    else
                    {
                        // A failure with no response maps to NetworkError.
                        errorResult = new BaseResultV3 { ResultCode = EnumResultCode.NetworkError };
                    }
                    // ex.Status is attached from each completed branch above.
                    throw new APIException<BaseResultV3>(errorResult, ex.Status);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (System.Exception)
                {
                    // Failure while reading or decoding the error body; DebugInfo holds any text
                    // read before that point.
                    throw new APIException<BaseResultV3>(new BaseResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = errorText }, ex.Status);
                }
            }
            catch (System.Exception)
            {
                // Handles failures that are not WebExceptions, including a thrown non-Success
                // result and a null first decode.
                try
                {
                    var errorResult = SerializationHelper.Deserialize<BaseResultV3>(response, dataFormat);
                    throw new APIException<BaseResultV3>(errorResult, WebExceptionStatus.Success);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (System.Exception)
                {
                    // The ErrorResultV3 payload does not match a handler that catches only
                    // APIException<BaseResultV3>.
                    throw new APIException<ErrorResultV3>(new ErrorResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = response }, WebExceptionStatus.Success);
                }
            }
            // Reached only for a decoded reply whose ResultCode is Success.
            return result;
        }


        /// <summary>
        /// Gets the URI for Clear
        /// </summary>
        /// <example>
        /// string uri = new NotificationAPI(api).GetUrlForClear(parameters);
        /// </example>
        /// <param name="req">
        /// PersonalizedRequest
        /// * Token
        /// * UniqueId
        /// RequestBaseV3
        /// * CountryCode
        /// * OsVersion
        /// * ClientVersion
        /// * CurrentUICulture
        /// * CurrentCulture
        /// * SchemaVersion
        /// * Format
        /// * NetworkInterfaceType
        /// * ScreenPixelHeight
        /// * ScreenPixelWidth
        /// * Statistics
        /// * NoCache
        /// * CompanionApp
        /// * PreviewMode
        /// * DeviceId
        /// * Region
        /// * DeviceType
        /// * PlatformFilter
        /// * ClientPlatform
        /// * ClientAppId
        /// </param>
        public string GetUrlForClear(
                                        PersonalizedRequest req = null)
        {
            // Builds the same query as Clear but returns the address from api.GetUrl instead of
            // sending it, so nothing is fetched and no result decoding or exception wrapping takes
            // place.
            var query = new Query();
            if (req != null)
            {



                query["token"] = format(req.Token);

                query["uniqueid"] = format(req.UniqueId);

                query["countrycode"] = format(req.CountryCode);

                query["osversion"] = format(req.OsVersion);

                query["clientversion"] = format(req.ClientVersion);

                query["currentuiculture"] = format(req.CurrentUICulture);

                query["currentculture"] = format(req.CurrentCulture);

                query["schemaversion"] = format(req.SchemaVersion);

                query["format"] = format(req.Format);

                query["networkinterfacetype"] = format(req.NetworkInterfaceType);

                query["screenpixelheight"] = format(req.ScreenPixelHeight);

                query["screenpixelwidth"] = format(req.ScreenPixelWidth);

                query["statistics"] = format(req.Statistics);

                query["nocache"] = format(req.NoCache);

                query["companionapp"] = format(req.CompanionApp);

                query["previewmode"] = format(req.PreviewMode);

                query["deviceid"] = format(req.DeviceId);

                query["region"] = format(req.Region);

                query["devicetype"] = format(req.DeviceType);

                query["platformfilter"] = format(req.PlatformFilter);

                query["clientplatform"] = format(req.ClientPlatform);

                query["clientappid"] = format(req.ClientAppId);
            }
            // The return value is discarded, so default parameters appear in the URL only if
            // AppendDefaultParameters adds them to query itself.
            api.AppendDefaultParameters(query);

            // "format" and "compressed" are not inspected here, so the URL is the same whichever
            // path the async Clear would take for this request.
            return api.GetUrl("Notification/Clear", query);
        }



        /// <summary>
        /// Gets the URI for Info
        /// </summary>
        /// <example>
        /// string uri = new NotificationAPI(api).GetUrlForInfo(parameters);
        /// </example>
        /// <param name="req">
        /// PersonalizedRequest
        /// * Token
        /// * UniqueId
        /// RequestBaseV3
        /// * CountryCode
        /// * OsVersion
        /// * ClientVersion
        /// * CurrentUICulture
        /// * CurrentCulture
        /// * SchemaVersion
        /// * Format
        /// * NetworkInterfaceType
        /// * ScreenPixelHeight
        /// * ScreenPixelWidth
        /// * Statistics
        /// * NoCache
        /// * CompanionApp
        /// * PreviewMode
        /// * DeviceId
        /// * Region
        /// * DeviceType
        /// * PlatformFilter
        /// * ClientPlatform
        /// * ClientAppId
        /// </param>
        public string GetUrlForInfo(
                                        PersonalizedRequest req = null)
        {
            // Same query as Info, returned as an address rather than fetched.
            var query = new Query();
            if (req != null)
            {



                query["token"] = format(req.Token);

                query["uniqueid"] = format(req.UniqueId);

                query["countrycode"] = format(req.CountryCode);

                query["osversion"] = format(req.OsVersion);

                query["clientversion"] = format(req.ClientVersion);

                query["currentuiculture"] = format(req.CurrentUICulture);

                query["currentculture"] = format(req.CurrentCulture);

                query["schemaversion"] = format(req.SchemaVersion);

                query["format"] = format(req.Format);

                query["networkinterfacetype"] = format(req.NetworkInterfaceType);

                query["screenpixelheight"] = format(req.ScreenPixelHeight);

                query["screenpixelwidth"] = format(req.ScreenPixelWidth);

                query["statistics"] = format(req.Statistics);

                query["nocache"] = format(req.NoCache);

                query["companionapp"] = format(req.CompanionApp);

                query["previewmode"] = format(req.PreviewMode);

                query["deviceid"] = format(req.DeviceId);

                query["region"] = format(req.Region);

                query["devicetype"] = format(req.DeviceType);

                query["platformfilter"] = format(req.PlatformFilter);

                query["clientplatform"] = format(req.ClientPlatform);

                query["clientappid"] = format(req.ClientAppId);
            }
            // Only changes made to query itself by this call reach the URL; its returned
            // collection is ignored.
            api.AppendDefaultParameters(query);

            // No network call happens; the string is the address Info would request with this
            // query.
            return api.GetUrl("Notification/Info", query);
        }


        /// <summary>
        /// Gets the URI for List
        /// </summary>
        /// <param name="req">
        /// ListNotificationsRequest
        /// * PageIndex
        /// * PageSize
        /// * ContinuationToken
        /// PersonalizedRequest
        /// * Token
        /// * UniqueId
        /// RequestBaseV3
        /// * CountryCode
        /// * OsVersion
        /// * ClientVersion
        /// * CurrentUICulture
        /// * CurrentCulture
        /// * SchemaVersion
        /// * Format
        /// * NetworkInterfaceType
        /// * ScreenPixelHeight
        /// * ScreenPixelWidth
        /// * Statistics
        /// * NoCache
        /// * CompanionApp
        /// * PreviewMode
        /// * DeviceId
        /// * Region
        /// * DeviceType
        /// * PlatformFilter
        /// * ClientPlatform
        /// * ClientAppId
        /// </param>
        public string GetUrlForList(
                                        ListNotificationsRequest req = null)
        {
            // Same query as List, paging keys first, turned into an address without fetching
            // anything.
            var query = new Query();
            if (req != null)
            {


                // Paging values are copied unchecked here as well, so a URL can carry any page
                // index or size the caller sets.
                query["pageindex"] = format(req.PageIndex);

                query["pagesize"] = format(req.PageSize);

                query["continuationtoken"] = format(req.ContinuationToken);

                query["token"] = format(req.Token);

                query["uniqueid"] = format(req.UniqueId);

                query["countrycode"] = format(req.CountryCode);

                query["osversion"] = format(req.OsVersion);

                query["clientversion"] = format(req.ClientVersion);

                query["currentuiculture"] = format(req.CurrentUICulture);

                query["currentculture"] = format(req.CurrentCulture);

                query["schemaversion"] = format(req.SchemaVersion);

                query["format"] = format(req.Format);

                query["networkinterfacetype"] = format(req.NetworkInterfaceType);

                query["screenpixelheight"] = format(req.ScreenPixelHeight);

                query["screenpixelwidth"] = format(req.ScreenPixelWidth);

                query["statistics"] = format(req.Statistics);

                query["nocache"] = format(req.NoCache);

                query["companionapp"] = format(req.CompanionApp);

                query["previewmode"] = format(req.PreviewMode);

                query["deviceid"] = format(req.DeviceId);

                query["region"] = format(req.Region);

                query["devicetype"] = format(req.DeviceType);

                query["platformfilter"] = format(req.PlatformFilter);

                query["clientplatform"] = format(req.ClientPlatform);

                query["clientappid"] = format(req.ClientAppId);
            }
            // Default parameters reach the URL only through changes this call makes to query.
            api.AppendDefaultParameters(query);

            // The string is the address List would request, paging keys included.
            return api.GetUrl("Notification/List", query);
        }


        /// <summary>
        /// Gets the URI for SetViewDate
        /// </summary>
        /// <param name="req">
        /// PersonalizedRequest
        /// * Token
        /// * UniqueId
        /// RequestBaseV3
        /// * CountryCode
        /// * OsVersion
        /// * ClientVersion
        /// * CurrentUICulture
        /// * CurrentCulture
        /// * SchemaVersion
        /// * Format
        /// * NetworkInterfaceType
        /// * ScreenPixelHeight
        /// * ScreenPixelWidth
        /// * Statistics
        /// * NoCache
        /// * CompanionApp
        /// * PreviewMode
        /// * DeviceId
        /// * Region
        /// * DeviceType
        /// * PlatformFilter
        /// * ClientPlatform
        /// * ClientAppId
        /// </param>
        public string GetUrlForSetViewDate(
                                        PersonalizedRequest req = null)
        {
            // Same query as SetViewDate, turned into an address; building it sends nothing to the
            // server.
            var query = new Query();
            if (req != null)
            {



                query["token"] = format(req.Token);

                query["uniqueid"] = format(req.UniqueId);

                query["countrycode"] = format(req.CountryCode);

                query["osversion"] = format(req.OsVersion);

                query["clientversion"] = format(req.ClientVersion);

                query["currentuiculture"] = format(req.CurrentUICulture);

                query["currentculture"] = format(req.CurrentCulture);

                query["schemaversion"] = format(req.SchemaVersion);

                query["format"] = format(req.Format);

                query["networkinterfacetype"] = format(req.NetworkInterfaceType);

                query["screenpixelheight"] = format(req.ScreenPixelHeight);

                query["screenpixelwidth"] = format(req.ScreenPixelWidth);

                query["statistics"] = format(req.Statistics);

                query["nocache"] = format(req.NoCache);

                query["companionapp"] = format(req.CompanionApp);

                query["previewmode"] = format(req.PreviewMode);

                query["deviceid"] = format(req.DeviceId);

                query["region"] = format(req.Region);

                query["devicetype"] = format(req.DeviceType);

                query["platformfilter"] = format(req.PlatformFilter);

                query["clientplatform"] = format(req.ClientPlatform);

                query["clientappid"] = format(req.ClientAppId);
            }
            // The returned collection is dropped, as in the other URL builders.
            api.AppendDefaultParameters(query);

            // The endpoint path matches the one SetViewDate fetches, so this URL targets the same
            // resource.
            return api.GetUrl("Notification/SetViewDate", query);
        }


    }
}
