/*
 * Wraps two server calls, Applications/Details and Applications/SuggestApp, as typed async
 * methods, each with a matching URL builder. Each method copies the request's fields into a Query
 * and runs the api's default-parameter step. It then reads the effective format and compressed
 * values from the merged set to decide how to read the reply. Plain-text replies are fetched as a
 * string and deserialized, while Binary or compressed replies are fetched as bytes and decoded by
 * SerializationHelper. A value is returned only when ResultCode is Success; a failure code, a
 * WebException or a decoding error each ends in an APIException carrying a result object.
 */
using System.Collections.Generic;
using DraneNo.WindowsPhone8.Model.REST;
using System;
using System.Net;
using System.Threading.Tasks;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using Raldavan.Common;
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;
using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
using DataFormatHelper = DraneNo.WindowsPhone8.Model.REST.DataFormatHelper;

namespace DraneNo.ApiV3
{
    /// <summary>
    /// Groups the calls for the Applications resource. The IApi given to the constructor is passed
    /// to the base class, and every method reaches the transport through this.api.
    /// </summary>
    public class ApplicationsAPI : DraneNoAPIV3Base
    {
        public ApplicationsAPI(IApi api)
            : base(api)
        {
        }

        /// <summary>
        /// Fetches application details. With req null the query starts empty, so only the api's
        /// default parameters apply. The result is returned only when its ResultCode is Success;
        /// every other outcome is thrown as an APIException, so callers handle failures by
        /// catching, not by testing the returned code.
        /// </summary>
        public async Task<EntityResultV3<ApplicationV3>> Details(AppDetailsRequest req = null)
        {
            var query = new Query();
            if (req != null)
            {
                // Each request property is written under a fixed lower-case key through the base
                // format helper. GetUrlForDetails repeats the same key list, so a key added or
                // renamed here must change there too, or the two will describe different requests.
                query["listspageindex"] = this.format(req.ListsPageIndex);
                query["listspagesize"] = this.format(req.ListsPageSize);
                query["webreviewspageindex"] = this.format(req.WebReviewsPageIndex);
                query["webreviewspagesize"] = this.format(req.WebReviewsPageSize);
                query["appid"] = this.format(req.AppID);
                query["token"] = this.format(req.Token);
                query["uniqueid"] = this.format(req.UniqueId);
                query["countrycode"] = this.format(req.CountryCode);
                query["osversion"] = this.format(req.OsVersion);
                query["clientversion"] = this.format(req.ClientVersion);
                query["currentuiculture"] = this.format(req.CurrentUICulture);
                query["currentculture"] = this.format(req.CurrentCulture);
                query["schemaversion"] = this.format(req.SchemaVersion);
                // The request's own format goes into the query, but the reply handling below reads
                // format from the merged set returned by AppendDefaultParameters, not from req.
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
            // Serves as the out buffer for both the format and the compressed lookups.
            string strDataFormat;
            // Stays at the enum default when the merged set has no format key or its value does
            // not parse.
            DataFormat dataFormat = default(DataFormat);
            bool compressed = false;
            {
                // Must run after every request field is in the query, because the format and
                // compressed values that steer the reply handling are read from this merged
                // result.
                var limit = this.api.AppendDefaultParameters(query);
                if (limit.TryGetValue("format", out strDataFormat))
                {
                    try
                    {
                        // The parse ignores case, so binary and Binary both match. An unknown name
                        // throws ArgumentException, which is swallowed, leaving dataFormat at its
                        // default instead of failing the call.
                        dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), strDataFormat, true);
                    }
                    catch (ArgumentException)
                    {
                    }
                }
                if (limit.TryGetValue("compressed", out strDataFormat))
                {
                    bool flag;
                    // bool.TryParse accepts only true or false, in any case and with surrounding
                    // spaces. A value such as 1 fails, so compressed stays false.
                    if (bool.TryParse(strDataFormat, out flag))
                    {
                        compressed = flag;
                    }
                }
            }
            // Content-Type comes from the format. Content-Encoding is gzip whenever compressed is
            // true; otherwise it is binary for the Binary format and UTF-8 for any other. For
            // example, Binary with compressed false gives binary, and Binary with compressed true
            // gives gzip.
            var cientHeaders = new Dictionary<string, string>
			{
				{
					"Content-Type",
					dataFormat.ConvertToContentType()
				},
				{
					"Content-Encoding",
					compressed ? "gzip" : ((dataFormat == DataFormat.Binary) ? "binary" : "UTF-8")
				}
			};
            string text;
            // Only plain text replies (not Binary, not compressed) go through the string path. Any
            // other format or compression uses the byte path further down, so that the payload can
            // be decoded from raw bytes.
            if (dataFormat != DataFormat.Binary && !compressed)
            {
                // Both locals start set, so the catch blocks below always have a value to work
                // with, even when GetAsync fails before returning.
                EntityResultV3<ApplicationV3> response = null;
                // Starting empty instead of null means the general catch below reparses an empty
                // string, not a null one, when the request itself failed.
                text = string.Empty;
                try
                {
                    // The same endpoint name is used by GetUrlForDetails, so the URL it builds
                    // points at this call.
                    text = await api.GetAsync("Applications/Details", query, null, null);
                    // The reply is read with the format that was requested. A null result would
                    // throw on the ResultCode read below and end in the general catch at the
                    // bottom of this block.
                    response = text.Deserialize<EntityResultV3<ApplicationV3>>(dataFormat);
                    if (response.ResultCode != EnumResultCode.Success)
                    {
                        // A non-Success code is thrown, not returned. This APIException is not a
                        // WebException, so the general catch at the end of this block receives it,
                        // parses text again and throws a new APIException built from that result.
                        var errorResult = text.Deserialize<EntityResultV3<ApplicationV3>>(dataFormat);
                        throw new APIException<EntityResultV3<ApplicationV3>>(errorResult);
                    }
                    return response;
                }
                catch (WebException ex)
                {
                    // Declared outside the try so the fallback catch can still attach whatever
                    // body was read. It stays null if the failure came before or during reading.
                    string json = null;
                    try
                    {
                        EntityResultV3<ApplicationV3> result = null;
                        if (ex.Response != null)
                        {
                            bool isGZip = false;
                            // Only a header equal to exactly gzip turns on decompression. The
                            // comparison is ordinal, so GZIP or a missing header reads the body as
                            // it is.
                            if (ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                isGZip = true;
                            }
                            // The nested usings dispose the reader, then the decompressor, then
                            // the response stream. The body is always decoded as UTF-8, whatever
                            // charset the response declares.
                            using (var responseStream = ex.Response.GetResponseStream())
                            {
                                using (var stream = (!isGZip) ? responseStream : new GZipStream(responseStream, CompressionMode.Decompress))
                                {
                                    using (var streamReader = new global::System.IO.StreamReader(stream, global::System.Text.Encoding.UTF8))
                                    {
                                        json = streamReader.ReadToEnd();
                                    }
                                }
                            }
                            // An error body that parses as a result object is thrown as it is, so
                            // the server's own ResultCode and fields reach the caller.
                            result = json.Deserialize<EntityResultV3<ApplicationV3>>(dataFormat);
                            // The body could not be turned into a result, for example because it
                            // was empty or an HTML error page. An HTTP 404 maps to NetworkError;
                            // any other status keeps the raw body in DebugInfo for diagnosis.
                            if (result == null)
                            {
                                var webResponse = ex.Response as HttpWebResponse;
                                // A response that is not an HttpWebResponse has no status code to
                                // check, so it falls to UnknownError with the raw body.
                                if (webResponse != null && webResponse.StatusCode == HttpStatusCode.NotFound)
                                {
                                    result = new EntityResultV3<ApplicationV3>
                                    {
                                        ResultCode = EnumResultCode.NetworkError
                                    };
                                }
                                else
                                {
                                    result = new EntityResultV3<ApplicationV3>
                                    {
                                        ResultCode = EnumResultCode.UnknownError,
                                        DebugInfo = json
                                    };
                                }
                            }
                        }
                        else
                        {
                            // With no response at all, such as a failed connection, the result is
                            // reported as NetworkError. ex.Status still tells the caller the
                            // transport status.
                            result = new EntityResultV3<ApplicationV3>
                            {
                                ResultCode = EnumResultCode.NetworkError
                            };
                        }
                        // ex.Status goes along with the result, so callers can tell a transport
                        // state such as a timeout apart from the result code.
                        throw new APIException<EntityResultV3<ApplicationV3>>(result, ex.Status);
                    }
                    catch (APIException)
                    {
                        // Stops the APIException just built from being wrapped again by the clause
                        // below, which would replace the server result with UnknownError.
                        throw;
                    }
                    catch (Exception)
                    {
                        // Covers any other failure while reading or parsing the error body, such
                        // as bad gzip data. It becomes UnknownError, with whatever text was read
                        // and the transport status.
                        throw new APIException<EntityResultV3<ApplicationV3>>(new EntityResultV3<ApplicationV3>
                        {
                            ResultCode = EnumResultCode.UnknownError,
                            DebugInfo = json
                        }, ex.Status);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // Reached for any failure that is not a WebException, including the
                        // non-Success APIException above and a deserialization error. If text
                        // parses, the result is thrown again under a new APIException without a
                        // transport status.
                        var reparsedResult = text.Deserialize<EntityResultV3<ApplicationV3>>(dataFormat);
                        throw new APIException<EntityResultV3<ApplicationV3>>(reparsedResult);
                    }
                    catch (APIException)
                    {
                        // A successfully reparsed result leaves through here unchanged rather than
                        // being turned into UnknownError below.
                        throw;
                    }
                    catch (Exception)
                    {
                        // When text cannot be parsed at all, the payload type is ErrorResultV3,
                        // not the endpoint's result type. A handler that catches only
                        // APIException<EntityResultV3<ApplicationV3>> therefore will not receive
                        // this case.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3
                        {
                            ResultCode = EnumResultCode.UnknownError,
                            DebugInfo = text
                        });
                    }
                }
            }
            // Stays null until GetDataAsync returns bytes. The general catch below relies on this
            // when the request fails early.
            byte[] rowData = null;
            try
            {
                // Reached only for the Binary format or when compressed is true. GetDataAsync
                // returns the raw body so that decompression and binary decoding are left to
                // DeserializeStream.
                rowData = await api.GetDataAsync("Applications/Details", query);
                // The byte reply is decoded according to both the format and the compressed flag.
                // For example, Binary with compressed=true is decompressed first and then read as
                // binary.
                var binaryResult = SerializationHelper.DeserializeStream<EntityResultV3<ApplicationV3>>(new global::System.IO.MemoryStream(rowData), dataFormat, compressed);
                // Follows the same rule as the text path. A non-Success code is thrown, and
                // because it is not a WebException it lands in the general catch below, which
                // decodes rowData again and throws a new APIException.
                if (binaryResult.ResultCode != EnumResultCode.Success)
                {
                    throw new APIException<EntityResultV3<ApplicationV3>>(binaryResult);
                }
                return binaryResult;
            }
            catch (WebException webException)
            {
                try
                {
                    EntityResultV3<ApplicationV3> dataResult = null;
                    if (webException.Response != null)
                    {
                        // The error body is read raw and decoded with the compressed flag from the
                        // request. The text path instead looks at the response's Content-Encoding
                        // header.
                        rowData = StreamHelper.ReadToEnd(webException.Response.GetResponseStream(), false);
                        dataResult = SerializationHelper.DeserializeStream<EntityResultV3<ApplicationV3>>(new global::System.IO.MemoryStream(rowData), dataFormat, compressed);
                    }
                    // With no response, dataResult stays null, and the exception carries only the
                    // transport status.
                    throw new APIException<EntityResultV3<ApplicationV3>>(dataResult, webException.Status);
                }
                catch (APIException)
                {
                    // Lets the APIException just thrown pass through rather than being replaced by
                    // UnknownError below.
                    throw;
                }
                catch (Exception)
                {
                    // A failure while decoding the error body becomes UnknownError. Unlike the
                    // text path, it attaches no raw body and no transport status.
                    throw new APIException<EntityResultV3<ApplicationV3>>(new EntityResultV3<ApplicationV3>
                    {
                        ResultCode = EnumResultCode.UnknownError
                    });
                }
            }
            catch (Exception)
            {
                try
                {
                    // If GetDataAsync failed with an exception other than WebException, rowData is
                    // still null. The MemoryStream constructor then throws ArgumentNullException,
                    // and the clause below reports UnknownError.
                    var reparsedResult = SerializationHelper.DeserializeStream<EntityResultV3<ApplicationV3>>(new global::System.IO.MemoryStream(rowData), dataFormat, compressed);
                    throw new APIException<EntityResultV3<ApplicationV3>>(reparsedResult);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (Exception)
                {
                    // Any decoding failure here gives a bare UnknownError with no body and no
                    // status.
                    throw new APIException<EntityResultV3<ApplicationV3>>(new EntityResultV3<ApplicationV3>
                    {
                        ResultCode = EnumResultCode.UnknownError
                    });
                }
            }
        }

        /// <summary>
        /// Builds the Details URL from the same query keys as Details without making any network
        /// call. A null req leaves only what the default-parameter step and GetUrl supply.
        /// </summary>
        public string GetUrlForDetails(AppDetailsRequest req = null)
        {
            var query = new Query();
            if (req != null)
            {
                query["listspageindex"] = this.format(req.ListsPageIndex);
                query["listspagesize"] = this.format(req.ListsPageSize);
                query["webreviewspageindex"] = this.format(req.WebReviewsPageIndex);
                query["webreviewspagesize"] = this.format(req.WebReviewsPageSize);
                query["appid"] = this.format(req.AppID);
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
            // Runs the same default-parameter step as Details before the URL is formed, and the
            // same format and compressed parsing follows.
            var limit = this.api.AppendDefaultParameters(query);
            string text;
            if (limit.TryGetValue("format", out text))
            {
                DataFormat dataFormat;
                try
                {
                    // An unknown format name throws ArgumentException, which is caught, so
                    // building a URL never fails on a bad format value.
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), text, true);
                }
                catch (ArgumentException)
                {
                }
            }
            if (limit.TryGetValue("compressed", out text))
            {
                bool flag;
                // TryParse reports failure by its return value rather than by throwing, so a bad
                // compressed value also passes silently.
                if (bool.TryParse(text, out flag))
                {
                }
            }
            // The URL is built from query, the same object that was passed to
            // AppendDefaultParameters above.
            return this.api.GetUrl("Applications/Details", query);
        }

        /// <summary>
        /// Sends an app suggestion as a GET call with title and comment in the query string, and
        /// returns a BaseResultV3, which carries no entity. The format choice, the text and byte
        /// paths and the error handling follow Details step for step, so a change to either method
        /// should be checked against the other.
        /// </summary>
        public async Task<BaseResultV3> SuggestApp(SuggestAppRequest req = null)
        {
            var query = new Query();
            if (req != null)
            {
                // Title and comment come first. The remaining keys are the same as those in
                // Details and must also stay in step with GetUrlForSuggestApp.
                query["title"] = this.format(req.Title);
                query["comment"] = this.format(req.Comment);
                query["appid"] = this.format(req.AppID);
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
            string strDataFormat;
            DataFormat dataFormat = default(DataFormat);
            bool compressed = false;
            {
                // As in Details, the reply format and compression are read from the merged set,
                // not from req.
                var limit = this.api.AppendDefaultParameters(query);
                if (limit.TryGetValue("format", out strDataFormat))
                {
                    try
                    {
                        dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), strDataFormat, true);
                    }
                    catch (ArgumentException)
                    {
                    }
                }
                if (limit.TryGetValue("compressed", out strDataFormat))
                {
                    bool flag;
                    if (bool.TryParse(strDataFormat, out flag))
                    {
                        compressed = flag;
                    }
                }
            }
            // The header values follow the same rule as in Details: gzip when compressed,
            // otherwise binary for the Binary format and UTF-8 for all others.
            var cientHeaders = new Dictionary<string, string>
			{
				{
					"Content-Type",
					dataFormat.ConvertToContentType()
				},
				{
					"Content-Encoding",
					compressed ? "gzip" : ((dataFormat == DataFormat.Binary) ? "binary" : "UTF-8")
				}
			};
            string text;
            // Uses the same split as Details: the text path for uncompressed replies that are not
            // Binary, and the byte path for everything else.
            if (dataFormat != DataFormat.Binary && !compressed)
            {
                BaseResultV3 response = null;
                text = string.Empty;
                try
                {
                    text = await api.GetAsync("Applications/SuggestApp", query, null, null);
                    response = text.Deserialize<BaseResultV3>(dataFormat);
                    // A non-Success code is thrown. The general catch below parses text again and
                    // throws a new APIException with that result.
                    if (response.ResultCode != EnumResultCode.Success)
                    {
                        var errorResult = text.Deserialize<BaseResultV3>(dataFormat);
                        throw new APIException<BaseResultV3>(errorResult);
                    }
                    return response;
                }
                catch (WebException ex)
                {
                    // Holds the error body, if one was read, for the UnknownError fallback.
                    string json = null;
                    try
                    {
                        BaseResultV3 result = null;
                        if (ex.Response != null)
                        {
                            bool isGZip = false;
                            // Only the exact header value gzip turns on decompression of the error
                            // body.
                            if (ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                isGZip = true;
                            }
                            using (var responseStream = ex.Response.GetResponseStream())
                            {
                                using (var stream = (!isGZip) ? responseStream : new GZipStream(responseStream, CompressionMode.Decompress))
                                {
                                    using (var streamReader = new global::System.IO.StreamReader(stream, global::System.Text.Encoding.UTF8))
                                    {
                                        json = streamReader.ReadToEnd();
                                    }
                                }
                            }
                            result = json.Deserialize<BaseResultV3>(dataFormat);
                            // An empty or unreadable error body becomes NetworkError for a 404,
                            // otherwise UnknownError with the raw text.
                            if (result == null)
                            {
                                var webResponse = ex.Response as HttpWebResponse;
                                if (webResponse != null && webResponse.StatusCode == HttpStatusCode.NotFound)
                                {
                                    result = new BaseResultV3
                                    {
                                        ResultCode = EnumResultCode.NetworkError
                                    };
                                }
                                else
                                {
                                    result = new BaseResultV3
                                    {
                                        ResultCode = EnumResultCode.UnknownError,
                                        DebugInfo = json
                                    };
                                }
                            }
                        }
                        else
                        {
                            // No response, for example a network failure, is reported as
                            // NetworkError together with ex.Status.
                            result = new BaseResultV3
                            {
                                ResultCode = EnumResultCode.NetworkError
                            };
                        }
                        // The transport status goes along with the result, as in Details.
                        throw new APIException<BaseResultV3>(result, ex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<BaseResultV3>(new BaseResultV3
                        {
                            ResultCode = EnumResultCode.UnknownError,
                            DebugInfo = json
                        }, ex.Status);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // Any failure other than a WebException, including the non-Success
                        // exception above, is reported by parsing text again.
                        var reparsedResult = text.Deserialize<BaseResultV3>(dataFormat);
                        throw new APIException<BaseResultV3>(reparsedResult);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // An unparsable reply is thrown with an ErrorResultV3 payload, not a
                        // BaseResultV3 one, so it needs a handler for that payload type.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3
                        {
                            ResultCode = EnumResultCode.UnknownError,
                            DebugInfo = text
                        });
                    }
                }
            }
            byte[] rowData = null;
            try
            {
                // Used only for the Binary format or compressed replies; the raw bytes go to
                // DeserializeStream with both settings.
                rowData = await api.GetDataAsync("Applications/SuggestApp", query);
                var binaryResult = SerializationHelper.DeserializeStream<BaseResultV3>(new global::System.IO.MemoryStream(rowData), dataFormat, compressed);
                if (binaryResult.ResultCode != EnumResultCode.Success)
                {
                    throw new APIException<BaseResultV3>(binaryResult);
                }
                return binaryResult;
            }
            catch (WebException webException)
            {
                try
                {
                    BaseResultV3 dataResult = null;
                    if (webException.Response != null)
                    {
                        // The error body is decoded with the request's compressed flag rather than
                        // a response header.
                        rowData = StreamHelper.ReadToEnd(webException.Response.GetResponseStream(), false);
                        dataResult = SerializationHelper.DeserializeStream<BaseResultV3>(new global::System.IO.MemoryStream(rowData), dataFormat, compressed);
                    }
                    // Carries a null result when there was no response to read.
                    throw new APIException<BaseResultV3>(dataResult, webException.Status);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (Exception)
                {
                    throw new APIException<BaseResultV3>(new BaseResultV3
                    {
                        ResultCode = EnumResultCode.UnknownError
                    });
                }
            }
            catch (Exception)
            {
                try
                {
                    // When rowData is still null because the request failed early, this throws,
                    // and the clause below reports UnknownError.
                    var reparsedResult = SerializationHelper.DeserializeStream<BaseResultV3>(new global::System.IO.MemoryStream(rowData), dataFormat, compressed);
                    throw new APIException<BaseResultV3>(reparsedResult);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (Exception)
                {
                    throw new APIException<BaseResultV3>(new BaseResultV3
                    {
                        ResultCode = EnumResultCode.UnknownError
                    });
                }
            }
        }

        /// <summary>
        /// Builds the SuggestApp URL from the same keys as SuggestApp without sending anything.
        /// Because title and comment are part of the query, they appear in the returned URL.
        /// </summary>
        public string GetUrlForSuggestApp(SuggestAppRequest req = null)
        {
            var query = new Query();
            if (req != null)
            {
                query["title"] = this.format(req.Title);
                query["comment"] = this.format(req.Comment);
                query["appid"] = this.format(req.AppID);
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
            // Runs the same default-parameter step as SuggestApp. Parse failures in the format and
            // compressed steps that follow are caught or return false, so they never stop URL
            // building.
            var limit = this.api.AppendDefaultParameters(query);
            string text;
            if (limit.TryGetValue("format", out text))
            {
                DataFormat dataFormat;
                try
                {
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), text, true);
                }
                catch (ArgumentException)
                {
                }
            }
            if (limit.TryGetValue("compressed", out text))
            {
                bool flag;
                if (bool.TryParse(text, out flag))
                {
                }
            }
            // The endpoint name must match the one SuggestApp calls, so that the URL points at the
            // same operation.
            return this.api.GetUrl("Applications/SuggestApp", query);
        }
    }
}
