/*
 * Sends requests to the AppLists/Thank path of a REST service and turns each reply, or each
 * failure, into a typed result or an APIException. Each method copies its request's properties
 * into a Query, then looks up format and compressed in the collection returned by
 * api.AppendDefaultParameters. Those two values choose the path: uncompressed non-JSON replies are
 * read as text, and JSON or compressed replies are read as bytes. On both paths, a ResultCode
 * other than ResultCodeValid, a WebException, or any other exception inside the request block ends
 * in an APIException that carries a result object. Thank yields ActivityResultV3, and ThankInsert
 * yields BaseResultV3 through the same steps.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.REST;
using Raldavan.Common.REST;

namespace DraneNo.ApiV3
{
    /// <summary>
    /// api and format are not declared in this non-partial class, so both come from
    /// DraneNoAPIV3Base.
    /// </summary>
    public class AppListsAPI : DraneNoAPIV3Base
    {
        /// <summary>
        /// Returns the parsed reply only when its ResultCode is ResultCodeValid. A failed reply, an
        /// HTTP error or a decode failure is turned into an APIException.
        /// </summary>
        public async Task<ActivityResultV3> Thank(ListRequest req)
        {
            // A null req does not throw; the calls below are then sent with an empty query.
            var query = new Query();

            if (req != null)
            {
                // Each property goes through format before it is stored under a lowercase key, and
                // these keys are the names handed to GetAsync or GetDataAsync. Renaming a key
                // changes the request on the wire.
                query["applistid"] = format(req.AppListId);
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

            // These defaults hold when parms lacks the key or its value does not parse, so a
            // request with no format and no compressed entry takes the uncompressed XML text path.
            var outputFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat.XML;
            var compressed = false;

            // format and compressed are looked up in the collection returned here, while the
            // requests below are sent with query.
            var parms = api.AppendDefaultParameters(query);

            string strValue;

            if (parms.TryGetValue("format", out strValue))
            {
                try
                {
                    // The parse ignores case, so "json" and "Json" both give DataFormat.JSON. A
                    // value such as "csv" that matches no member throws ArgumentException, which
                    // is swallowed, and XML stays in force.
                    outputFormat = (DraneNo.WindowsPhone8.Model.REST.DataFormat)System.Enum.Parse(typeof(DraneNo.WindowsPhone8.Model.REST.DataFormat), strValue, true);
                }
                catch (System.ArgumentException) { }
            }

            if (parms.TryGetValue("compressed", out strValue))
            {
                bool boolValue;
                // Only a string that bool.TryParse accepts changes the flag. For example, "True"
                // sets it, while "yes" or "1" leaves it false.
                if (bool.TryParse(strValue, out boolValue))
                {
                    compressed = boolValue;
                }
            }

            var headers = new Dictionary<string, string>();
            headers.Add("Content-Type", DraneNo.WindowsPhone8.Model.REST.DataFormatHelper.ConvertToContentType(outputFormat));
            headers.Add("Content-Encoding", compressed ? "gzip" : (outputFormat == DraneNo.WindowsPhone8.Model.REST.DataFormat.JSON ? "binary" : "UTF-8"));

            // The text path is taken only when the format is not JSON and compression is off. With
            // format=json, or with compressed=true in any format, the byte path below is used.
            if (!(outputFormat == DraneNo.WindowsPhone8.Model.REST.DataFormat.JSON || compressed))
            {
                // Starting from an empty string gives the general catch a defined value to decode
                // even when GetAsync throws before assigning respString.
                string respString = string.Empty;
                try
                {
                    respString = await api.GetAsync("AppLists/Thank", query);
                    var retval = DraneNo.WindowsPhone8.Model.REST.SerializationHelper.Deserialize<ActivityResultV3>(respString, outputFormat);

                    // The exception thrown here is not a WebException, so the general catch below
                    // receives it and decodes respString a second time to build the exception the
                    // caller gets.
                    if (retval.ResultCode != EnumResultCode.ResultCodeValid)
                    {
                        var errresult = DraneNo.WindowsPhone8.Model.REST.SerializationHelper.Deserialize<ActivityResultV3>(respString, outputFormat);
                        throw new APIException<ActivityResultV3>(errresult);
                    }

                    return retval;
                }
                catch (WebException webex)
                {
                    // strResp is declared outside the inner try so that the fallback at the end of
                    // this handler can attach whatever body was read before a failure.
                    string strResp = null;
                    try
                    {
                        ActivityResultV3 errobj = null;
                        if (webex.Response != null)
                        {
                            bool gzipped = false;
                            // The header is compared with a case-sensitive equality test, so only
                            // the exact value "gzip" switches to decompression.
                            if (webex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                gzipped = true;
                            }
                            // The raw stream is wrapped in a decompressing stream only when
                            // gzipped is set, and the whole body is read as UTF-8. The using
                            // blocks dispose the reader and streams before the body is
                            // deserialized.
                            using (var responseStream = webex.Response.GetResponseStream())
                            using (var readStream = gzipped ? (Stream)new Raldavan.Common.Serialization.GZipStream(responseStream, Raldavan.Common.Serialization.CompressionMode.Decompress) : responseStream)
                            using (var reader = new StreamReader(readStream, Encoding.UTF8))
                            {
                                strResp = reader.ReadToEnd();
                            }
                            errobj = DraneNo.WindowsPhone8.Model.REST.SerializationHelper.Deserialize<ActivityResultV3>(strResp, outputFormat);
                            // When the error body does not deserialize to an object, a status code
                            // stands in for it: 404 maps to NUMBER_ERR_SERVER_NOTFOUND, and
                            // anything else maps to ResultCodeFail with the raw body in DebugInfo.
                            if (errobj == null)
                            {
                                var resp = webex.Response as System.Net.HttpWebResponse;
                                if (resp != null && resp.StatusCode == HttpStatusCode.NotFound)
                                {
                                    errobj = new ActivityResultV3 { ResultCode = EnumResultCode.NUMBER_ERR_SERVER_NOTFOUND };
                                }
                                else
                                {
                                    errobj = new ActivityResultV3 { ResultCode = EnumResultCode.ResultCodeFail, DebugInfo = strResp };
                                }
                            }
                        }
                        else
                        {
                            // A WebException with no response object is reported as
                            // NUMBER_ERR_SERVER_NOTFOUND.
                            errobj = new ActivityResultV3 { ResultCode = EnumResultCode.NUMBER_ERR_SERVER_NOTFOUND };
                        }
                        // webex.Status is passed along so the caller can tell the kind of
                        // transport failure apart from the result code.
                        throw new APIException<ActivityResultV3>(errobj, webex.Status);
                    }
                    catch (APIException)
                    {
                        // An APIException raised in the try above is rethrown unchanged, so the
                        // catch below does not replace it.
                        throw;
                    }
                    catch (System.Exception ex)
                    {
                        // Reading or decoding the error body failed. strResp holds the text if
                        // reading finished, and is null if reading failed first.
                        var errobj = new ActivityResultV3 { ResultCode = EnumResultCode.ResultCodeFail, DebugInfo = strResp };
                        throw new APIException<ActivityResultV3>(errobj, webex.Status);
                    }
                }
                catch (System.Exception ex)
                {
                    // Every non-WebException from the request block lands here, including the one
                    // thrown for a non-valid result code.
                    try
                    {
                        var errobj = DraneNo.WindowsPhone8.Model.REST.SerializationHelper.Deserialize<ActivityResultV3>(respString, outputFormat);
                        throw new APIException<ActivityResultV3>(errobj);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (System.Exception bufex)
                    {
                        // If respString cannot be decoded, for example because it is still empty
                        // after GetAsync threw, the caller gets an ErrorResultV3 that carries the
                        // raw text.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3 { ResultCode = EnumResultCode.ResultCodeFail, DebugInfo = respString });
                    }
                }
            }
            else
            {
                byte[] respData = null;
                try
                {
                    // Raw bytes are fetched so that JSON or gzip bodies reach the deserializer
                    // undecoded.
                    respData = await api.GetDataAsync("AppLists/Thank", query);
                    // Decompression is left to DeserializeStream through the compressed flag.
                    var retval = SerializationHelper.DeserializeStream<ActivityResultV3>(new MemoryStream(respData), outputFormat, compressed);


                    // Here the invalid result itself is thrown, tagged WebExceptionStatus.Success.
                    // Because it is not a WebException, the general catch below handles it next.
                    if (retval.ResultCode != EnumResultCode.ResultCodeValid)
                        throw new APIException<ActivityResultV3>(retval, WebExceptionStatus.Success);
                    return retval;
                }
                catch (WebException webex)
                {
                    try
                    {
                        ActivityResultV3 errobj = null;
                        if (webex.Response != null)
                        {
                            // The error body is read into respData, replacing any earlier value.
                            respData = Raldavan.Common.StreamHelper.ReadToEnd(webex.Response.GetResponseStream(), false);
                            // Decompression here follows the compressed parameter, not the
                            // response's Content-Encoding header as on the text path.
                            errobj = SerializationHelper.DeserializeStream<ActivityResultV3>(new MemoryStream(respData), outputFormat, compressed);
                        }
                        // When webex has no response, errobj is still null, and that null is what
                        // the exception carries.
                        throw new APIException<ActivityResultV3>(errobj, webex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (System.Exception ex)
                    {
                        // Any failure while reading or decoding the error body is reduced to a
                        // bare ResultCodeFail.
                        throw new APIException<ActivityResultV3>(new ActivityResultV3 { ResultCode = EnumResultCode.ResultCodeFail });
                    }
                }
                catch (System.Exception ex)
                {
                    // If GetDataAsync threw before assigning, respData is null, so new
                    // MemoryStream(null) throws. That exception reaches the last catch, which
                    // reports ResultCodeFail.
                    try
                    {
                        var errobj = SerializationHelper.DeserializeStream<ActivityResultV3>(new MemoryStream(respData), outputFormat, compressed);
                        throw new APIException<ActivityResultV3>(errobj);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (System.Exception bufex)
                    {
                        throw new APIException<ActivityResultV3>(new ActivityResultV3 { ResultCode = EnumResultCode.ResultCodeFail });
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same steps as Thank, with a request that adds sorting, selection and include
        /// or exclude id lists, and returns BaseResultV3. The requests go to the same
        /// "AppLists/Thank" path that Thank uses.
        /// </summary>
        public async Task<BaseResultV3> ThankInsert(AppListItemRequest req)
        {
            var query = new Query();

            if (req != null)
            {
                // The keys from sort through type come only from AppListItemRequest; the rest
                // match the keys Thank sends.
                query["applistid"] = format(req.AppListId);
                query["sort"] = format(req.Sort);
                query["desc"] = format(req.Desc);
                query["selectby"] = format(req.SelectBy);
                query["selecttype"] = format(req.SelectType);
                query["includeplatformids"] = format(req.IncludePlatformIds);
                query["includeproductids"] = format(req.IncludeProductIds);
                query["includeproductpublisherids"] = format(req.IncludeProductPublisherIds);
                query["includecasreceiveids"] = format(req.IncludeCasReceiveIds);
                query["excludeplatformids"] = format(req.ExcludePlatformIds);
                query["excludeproductids"] = format(req.ExcludeProductIds);
                query["excludeproductpublisherids"] = format(req.ExcludeProductPublisherIds);
                query["excludecasreceiveids"] = format(req.ExcludeCasReceiveIds);
                query["sessionid"] = format(req.SessionId);
                query["type"] = format(req.Type);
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

            var outputFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat.XML;
            var compressed = false;

            // As in Thank, format and compressed are looked up in what this returns, while query
            // is what gets sent.
            var parms = api.AppendDefaultParameters(query);

            string strValue;

            if (parms.TryGetValue("format", out strValue))
            {
                try
                {
                    // The parse ignores case. A value that matches no DataFormat member is
                    // swallowed, and XML stays in force.
                    outputFormat = (DraneNo.WindowsPhone8.Model.REST.DataFormat)System.Enum.Parse(typeof(DraneNo.WindowsPhone8.Model.REST.DataFormat), strValue, true);
                }
                catch (System.ArgumentException) { }
            }

            if (parms.TryGetValue("compressed", out strValue))
            {
                bool boolValue;
                // Only a string that bool.TryParse accepts changes the flag; any other value
                // leaves compression off.
                if (bool.TryParse(strValue, out boolValue))
                {
                    compressed = boolValue;
                }
            }

            var headers = new Dictionary<string, string>();
            headers.Add("Content-Type", DraneNo.WindowsPhone8.Model.REST.DataFormatHelper.ConvertToContentType(outputFormat));
            headers.Add("Content-Encoding", compressed ? "gzip" : (outputFormat == DraneNo.WindowsPhone8.Model.REST.DataFormat.JSON ? "binary" : "UTF-8"));

            // Non-JSON, uncompressed replies take this text path. JSON or compressed replies take
            // the byte path in the else branch.
            if (!(outputFormat == DraneNo.WindowsPhone8.Model.REST.DataFormat.JSON || compressed))
            {
                string respString = string.Empty;
                try
                {
                    // The exact path string that Thank uses is sent here as well.
                    respString = await api.GetAsync("AppLists/Thank", query);
                    var retval = DraneNo.WindowsPhone8.Model.REST.SerializationHelper.Deserialize<BaseResultV3>(respString, outputFormat);

                    // A non-valid code is thrown as APIException; the general catch then decodes
                    // respString again.
                    if (retval.ResultCode != EnumResultCode.ResultCodeValid)
                    {
                        var errresult = DraneNo.WindowsPhone8.Model.REST.SerializationHelper.Deserialize<BaseResultV3>(respString, outputFormat);
                        throw new APIException<BaseResultV3>(errresult);
                    }

                    return retval;
                }
                catch (WebException webex)
                {
                    // strResp lives outside the inner try so the fallback can attach any body text
                    // that was read.
                    string strResp = null;
                    try
                    {
                        BaseResultV3 errobj = null;
                        if (webex.Response != null)
                        {
                            bool gzipped = false;
                            // Only the exact header value "gzip" turns on decompression of the
                            // error body.
                            if (webex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                gzipped = true;
                            }
                            using (var responseStream = webex.Response.GetResponseStream())
                            using (var readStream = gzipped ? (Stream)new Raldavan.Common.Serialization.GZipStream(responseStream, Raldavan.Common.Serialization.CompressionMode.Decompress) : responseStream)
                            using (var reader = new StreamReader(readStream, Encoding.UTF8))
                            {
                                strResp = reader.ReadToEnd();
                            }
                            // A null result falls back to the HTTP status: 404 becomes
                            // NUMBER_ERR_SERVER_NOTFOUND, and anything else becomes ResultCodeFail
                            // with the raw text.
                            errobj = DraneNo.WindowsPhone8.Model.REST.SerializationHelper.Deserialize<BaseResultV3>(strResp, outputFormat);
                            if (errobj == null)
                            {
                                var resp = webex.Response as System.Net.HttpWebResponse;
                                if (resp != null && resp.StatusCode == HttpStatusCode.NotFound)
                                {
                                    errobj = new BaseResultV3 { ResultCode = EnumResultCode.NUMBER_ERR_SERVER_NOTFOUND };
                                }
                                else
                                {
                                    errobj = new BaseResultV3 { ResultCode = EnumResultCode.ResultCodeFail, DebugInfo = strResp };
                                }
                            }
                        }
                        else
                        {
                            // A transport failure with no response object maps to
                            // NUMBER_ERR_SERVER_NOTFOUND.
                            errobj = new BaseResultV3 { ResultCode = EnumResultCode.NUMBER_ERR_SERVER_NOTFOUND };
                        }
                        throw new APIException<BaseResultV3>(errobj, webex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (System.Exception ex)
                    {
                        var errobj = new BaseResultV3 { ResultCode = EnumResultCode.ResultCodeFail, DebugInfo = strResp };
                        throw new APIException<BaseResultV3>(errobj, webex.Status);
                    }
                }
                catch (System.Exception ex)
                {
                    // Receives every non-WebException from the request block and tries to rebuild
                    // the result from the reply text.
                    try
                    {
                        var errobj = DraneNo.WindowsPhone8.Model.REST.SerializationHelper.Deserialize<BaseResultV3>(respString, outputFormat);
                        throw new APIException<BaseResultV3>(errobj);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (System.Exception bufex)
                    {
                        // When the text cannot be decoded, an ErrorResultV3 with the raw text in
                        // DebugInfo is thrown, not a BaseResultV3.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3 { ResultCode = EnumResultCode.ResultCodeFail, DebugInfo = respString });
                    }
                }
            }
            else
            {
                byte[] respData = null;
                try
                {
                    // Bytes are fetched undecoded, and DeserializeStream handles decompression
                    // according to the compressed flag.
                    respData = await api.GetDataAsync("AppLists/Thank", query);
                    var retval = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(respData), outputFormat, compressed);


                    if (retval.ResultCode != EnumResultCode.ResultCodeValid)
                        throw new APIException<BaseResultV3>(retval, WebExceptionStatus.Success);
                    return retval;
                }
                catch (WebException webex)
                {
                    try
                    {
                        BaseResultV3 errobj = null;
                        if (webex.Response != null)
                        {
                            respData = Raldavan.Common.StreamHelper.ReadToEnd(webex.Response.GetResponseStream(), false);
                            // The error body is decoded with the compressed parameter, whatever
                            // the response header says.
                            errobj = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(respData), outputFormat, compressed);
                        }
                        throw new APIException<BaseResultV3>(errobj, webex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (System.Exception ex)
                    {
                        throw new APIException<BaseResultV3>(new BaseResultV3 { ResultCode = EnumResultCode.ResultCodeFail });
                    }
                }
                catch (System.Exception ex)
                {
                    try
                    {
                        // respData is null when GetDataAsync threw before returning. The
                        // MemoryStream constructor then throws, and control falls through to the
                        // ResultCodeFail result below.
                        var errobj = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(respData), outputFormat, compressed);
                        throw new APIException<BaseResultV3>(errobj);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (System.Exception bufex)
                    {
                        // Final fallback: a decode failure on this path yields only
                        // ResultCodeFail, with no DebugInfo.
                        throw new APIException<BaseResultV3>(new BaseResultV3 { ResultCode = EnumResultCode.ResultCodeFail });
                    }
                }
            }
        }
    }
}
