/*
 * Calls two Home endpoints of a REST service, search suggestions and spotlight, and turns their
 * replies into typed result objects or APIException errors. Each method copies request fields into
 * a Query and asks the api object to append its default parameters. It then reads the effective
 * format and compressed values from that merged set to choose a decoding path. Text formats are
 * fetched as a string and deserialized directly. Binary or compressed replies are fetched as bytes
 * and deserialized from a stream. Web errors, parse errors and, on the text path, non-Ok result
 * codes all end as an APIException carrying either the service's own result or a locally built
 * InvalidServiceResponse result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Raldavan.Common;
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.ApiV3
{
    /// <summary>
    /// Each method builds its query, headers and result locally and keeps nothing between calls, so
    /// concurrent calls share only the inherited api client.
    /// </summary>
    public class HomeAPI : DraneNoAPIV3Base
    {
        /// <summary>
        /// Returns the deserialized suggestions when the call succeeds. Every error path throws
        /// instead of returning, so callers must catch APIException to see a failed ResultCode.
        /// </summary>
        public async Task<EntityResultV3<SearchSuggestionsV3>> GetSearchSuggestions(RequestBaseV3 req)
        {
            var query = new Query();
            // A null request is allowed: the query then stays empty and only whatever
            // AppendDefaultParameters adds decides the format and compression.
            if (req != null)
            {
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
            DataFormat dataFormat = DataFormat.Json;
            var compression = false;

            // Format and compression are read from the dictionary returned here rather than from
            // query, so an appended default can steer decoding even when the request did not set
            // it.
            var parameters = api.AppendDefaultParameters(query);
            string formatString;
            if (parameters.TryGetValue("format", out formatString))
            {
                try
                {
                    // The parse ignores case, so a format of "BINARY" yields DataFormat.Binary; an
                    // unknown value such as "abc" throws ArgumentException, which is swallowed,
                    // leaving the Json default.
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), formatString, true);
                }
                catch (ArgumentException)
                {
                }
            }
            string compressedString;
            bool compressedBool;
            // Only a value Boolean.TryParse accepts counts, so "True" turns compression on while
            // "yes" or a missing key leaves it off.
            if (parameters.TryGetValue("compressed", out compressedString) && Boolean.TryParse(compressedString, out compressedBool))
            {
                compression = compressedBool;
            }

            var headers = new Dictionary<string, string>();
            headers.Add("Content-Type", dataFormat.ConvertToContentType());
            headers.Add("Content-Encoding", compression ? "gzip" : dataFormat == DataFormat.Binary ? "binary" : "UTF-8");

            // Only an uncompressed non-binary format takes the string path; for example format
            // json with compressed true goes to the byte path with compression set.
            if (dataFormat != DataFormat.Binary && compression == false) // JSON / XML
            {
                var data = string.Empty;
                try
                {
                    data = await api.GetAsync("Home/SearchSuggestions", query);
                    var entityOfResult = SerializationHelper.Deserialize<EntityResultV3<SearchSuggestionsV3>>(data, dataFormat);

                    // The exception thrown here is not a WebException, so it lands in the general
                    // catch below, which deserializes data again and throws a new APIException
                    // from that result.
                    if (entityOfResult.ResultCode != EnumResultCode.Ok)
                    {
                        var exceptionObject = SerializationHelper.Deserialize<EntityResultV3<SearchSuggestionsV3>>(data, dataFormat);
                        throw new APIException<EntityResultV3<SearchSuggestionsV3>>(exceptionObject);
                    }

                    return entityOfResult;
                }
                catch (WebException ex)
                {
                    string result = null;
                    try
                    {
                        EntityResultV3<SearchSuggestionsV3> entityResult = null;

                        // A WebException with no response, as on a connection failure, has nothing
                        // to read, so it is reported as ServiceNotAvailableForCountry below.
                        if (ex.Response != null)
                        {
                            bool isGZip = false;
                            // Only this text path checks the error response's Content-Encoding; a
                            // body marked gzip is decompressed before being read as UTF-8 text.
                            if (ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                isGZip = true;
                            }

                            using (var responseStream = ex.Response.GetResponseStream())
                            using (var bodyStream = isGZip
                                                  ? new GZipStream(responseStream, CompressionMode.Decompress)
                                                  : responseStream)
                            using (var textReader = new StreamReader(bodyStream, System.Text.Encoding.UTF8))
                            {
                                result = textReader.ReadToEnd();
                            }

                            entityResult = SerializationHelper.Deserialize<EntityResultV3<SearchSuggestionsV3>>(result,
                                                                                                            dataFormat);
                            // When the error body does not deserialize to a result, the HTTP
                            // status decides the code: 404 becomes ServiceNotAvailableForCountry,
                            // anything else InvalidServiceResponse with the raw body kept in
                            // DebugInfo.
                            if (entityResult == null)
                            {
                                var response = ex.Response as HttpWebResponse;
                                if (response != null && response.StatusCode == HttpStatusCode.NotFound)
                                {
                                    entityResult = new EntityResultV3<SearchSuggestionsV3>() { ResultCode = EnumResultCode.ServiceNotAvailableForCountry };
                                }
                                else
                                {
                                    entityResult = new EntityResultV3<SearchSuggestionsV3>() { ResultCode = EnumResultCode.InvalidServiceResponse, DebugInfo = result };
                                }
                            }
                        }
                        else
                        {
                            entityResult = new EntityResultV3<SearchSuggestionsV3>() { ResultCode = EnumResultCode.ServiceNotAvailableForCountry };
                        }

                        throw new APIException<EntityResultV3<SearchSuggestionsV3>>(entityResult, ex.Status);
                    }
                    catch (APIException)
                    {
                        // Lets the exception built just above leave unchanged instead of being
                        // rewrapped by the next handler.
                        throw;
                    }
                    catch (Exception)
                    {
                        // Reached when reading or parsing the error body fails; result holds
                        // whatever text was read before the failure, or null if reading itself
                        // failed.
                        throw new APIException<EntityResultV3<SearchSuggestionsV3>>(new EntityResultV3<SearchSuggestionsV3>() { ResultCode = EnumResultCode.InvalidServiceResponse, DebugInfo = result }, ex.Status);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // Data is still the empty string if GetAsync threw before assigning it, so
                        // this parse can fail and fall through to the ErrorResultV3 below.
                        var entityResult = SerializationHelper.Deserialize<EntityResultV3<SearchSuggestionsV3>>(data, dataFormat);

                        throw new APIException<EntityResultV3<SearchSuggestionsV3>>(entityResult);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // Unlike the other handlers, this one throws an APIException typed on
                        // ErrorResultV3, and passes no web status.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3() { ResultCode = EnumResultCode.InvalidServiceResponse, DebugInfo = data });
                    }
                }
            }
            else // GZIP / Binary (Which sometimes is gzipped)
            {
                byte[] data = null;
                try
                {
                    // The reply is taken as raw bytes so DeserializeStream can handle binary and
                    // gzip bodies alike.
                    data = await api.GetDataAsync("Home/SearchSuggestions", query);

                    // The compression flag tells the deserializer whether to unzip the stream; no
                    // ResultCode check is made on this path, so a non-Ok result is returned as is.
                    var obj = SerializationHelper.DeserializeStream<EntityResultV3<SearchSuggestionsV3>>(new MemoryStream(data), dataFormat, compression);
                    return obj;
                }
                catch (WebException ex)
                {
                    byte[] errorBytes = null;

                    try
                    {
                        EntityResultV3<SearchSuggestionsV3> entityResult = null;

                        if (ex.Response != null)
                        {
                            // The error body is read raw; decompression is left to
                            // DeserializeStream through the compression flag rather than to the
                            // response's Content-Encoding header.
                            errorBytes = StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
                            entityResult = SerializationHelper.DeserializeStream<EntityResultV3<SearchSuggestionsV3>>(new MemoryStream(errorBytes), dataFormat, compression);
                        }

                        // With no response the result passed here is null, and only ex.Status
                        // describes the failure.
                        throw new APIException<EntityResultV3<SearchSuggestionsV3>>(entityResult, ex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<EntityResultV3<SearchSuggestionsV3>>(new EntityResultV3<SearchSuggestionsV3>() { ResultCode = EnumResultCode.InvalidServiceResponse });
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // If GetDataAsync threw, data is still null and new MemoryStream(null)
                        // throws ArgumentNullException, which the handler below turns into
                        // InvalidServiceResponse.
                        var entityResult = SerializationHelper.DeserializeStream<EntityResultV3<SearchSuggestionsV3>>(new MemoryStream(data), dataFormat, compression);
                        throw new APIException<EntityResultV3<SearchSuggestionsV3>>(entityResult);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<EntityResultV3<SearchSuggestionsV3>>(new EntityResultV3<SearchSuggestionsV3>() { ResultCode = EnumResultCode.InvalidServiceResponse });
                    }
                }
            }
        }

        /// <summary>
        /// The request must not be null, since its fields are read while building the query.
        /// Success returns the SpotLightResultV3, and every failure throws APIException.
        /// </summary>
        public async Task<SpotLightResultV3> GetSpotLight(SpotlightRequestV3 req, int notifyAfterBytes, Action<long, long> notification, int chunkTimeout)
        {
            // Every field is sent, each passed through the inherited format helper, built with the
            // collection initializer that calls Query's Add.
            var query = new Query
            {
                { "ad", format(req.Ad) },
                { "countrycode", format(req.CountryCode) },
                { "currentculture", format(req.CurrentCulture) },
                { "currentuiculture", format(req.CurrentUICulture) },
                { "format", format(req.Format) },
                { "imagemaxheight", format(req.ImageMaxHeight) },
                { "imagemaxwidth", format(req.ImageMaxWidth) },
                { "clientplatform", format(req.ClientPlatform) },
                { "networkinterfacetype", format(req.NetworkInterfaceType) },
                { "osversion", format(req.OsVersion) },
                { "clientversion", format(req.ClientVersion) },
                { "schemaversion", format(req.SchemaVersion) },
                { "screenpixelheight", format(req.ScreenPixelHeight) },
                { "screenpixelwidth", format(req.ScreenPixelWidth) },
                { "statistics", format(req.Statistics) },
                { "previewmode", format(req.PreviewMode) },
                { "nocache", format(req.NoCache) },
                { "companionapp", format(req.CompanionApp) },
                { "deviceid", format(req.DeviceId) },
                { "region", format(req.Region) },
                { "devicetype", format(req.DeviceType) },
                { "clientappid", format(req.ClientAppId) }
            };

            DataFormat dataFormat = DataFormat.Json;
            var compression = false;

            var parameters = api.AppendDefaultParameters(query);
            string formatString;
            if (parameters.TryGetValue("format", out formatString))
            {
                try
                {
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), formatString, true);
                }
                catch (ArgumentException)
                {
                }
            }
            string compressedString;
            bool compressedBool;
            if (parameters.TryGetValue("compressed", out compressedString) && Boolean.TryParse(compressedString, out compressedBool))
            {
                compression = compressedBool;
            }

            var headers = new Dictionary<string, string>();
            headers.Add("Content-Type", dataFormat.ConvertToContentType());
            headers.Add("Content-Encoding", compression ? "gzip" : dataFormat == DataFormat.Binary ? "binary" : "UTF-8");

            // Path selection works as in GetSearchSuggestions: only an uncompressed non-binary
            // format is fetched as text.
            if (dataFormat != DataFormat.Binary && compression == false) // JSON / XML
            {
                string data = string.Empty;
                SpotLightResultV3 obj;
                try
                {
                    data = (await api.GetAsync("Home/Spotlight", query));
                    obj = SerializationHelper.Deserialize<SpotLightResultV3>(data, dataFormat);

                    // A non-Ok reply is parsed again as EntityResultV3<SpotlightV3> and thrown;
                    // that throw is caught just below and replaced by one built from the same data
                    // with ProtocolError.
                    if (obj.ResultCode != EnumResultCode.Ok)
                    {
                        var entityResult = SerializationHelper.Deserialize<EntityResultV3<SpotlightV3>>(data, dataFormat);
                        throw new APIException<EntityResultV3<SpotlightV3>>(entityResult);
                    }

                    // Successful results:
                    return obj;
                }
                catch (Exception ex)
                {
                    // This single handler also catches WebException; data is assigned only after
                    // GetAsync succeeds, so a web failure leaves it empty and the error body is
                    // never read.
                    try
                    {
                        var entityResult = SerializationHelper.Deserialize<EntityResultV3<SpotlightV3>>(data, dataFormat);
                        throw new APIException<EntityResultV3<SpotlightV3>>(entityResult, WebExceptionStatus.ProtocolError);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // Any parse failure, including the empty data left by a failed fetch, is
                        // reported as InvalidServiceResponse with the received text in DebugInfo
                        // and ProtocolError as status.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3() { ResultCode = EnumResultCode.InvalidServiceResponse, DebugInfo = data }, WebExceptionStatus.ProtocolError);
                    }
                }
            }
            else // GZIP / Binary (Which sometimes is gzipped)
            {
                byte[] data = null;
                try
                {
                   
                        data = await api.GetDataAsync("Home/Spotlight", query);
                    
                    // As in the suggestions byte path, the result is returned without checking its
                    // ResultCode.
                    SpotLightResultV3 spotlight = SerializationHelper.DeserializeStream<SpotLightResultV3>(new MemoryStream(data), dataFormat, compression);
                    return spotlight;
                }
                catch (WebException ex)
                {
                    byte[] error = null;
                    try
                    {
                        SpotLightResultV3 spotlight = null;
                        if (ex.Response != null)
                        {
                            // The error body is deserialized as the same SpotLightResultV3 type a
                            // success would use, with the same format and compression settings.
                            error = StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
                            spotlight = SerializationHelper.DeserializeStream<SpotLightResultV3>(new MemoryStream(error), dataFormat, compression);
                        }
                        // When there is no response, spotlight stays null and the exception
                        // carries only ex.Status.
                        throw new APIException<EntityResultV3<SpotlightV3>>(spotlight, ex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<EntityResultV3<SpotlightV3>>(new EntityResultV3<SpotlightV3>() { ResultCode = EnumResultCode.InvalidServiceResponse }, ex.Status);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // If the fetch failed before data was assigned, this stream cannot be
                        // built from null, so the handler below supplies InvalidServiceResponse
                        // with ProtocolError.
                        SpotLightResultV3 spotlight = SerializationHelper.DeserializeStream<SpotLightResultV3>(new MemoryStream(data), dataFormat, compression);
                        throw new APIException<EntityResultV3<SpotlightV3>>(spotlight, WebExceptionStatus.ProtocolError);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<EntityResultV3<SpotlightV3>>(new EntityResultV3<SpotlightV3>() { ResultCode = EnumResultCode.InvalidServiceResponse }, WebExceptionStatus.ProtocolError);
                    }
                }
            }
        }
    }
}
