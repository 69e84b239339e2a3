/*
 * Fetches one page of UserV3 results from two AppLists endpoints and turns every result code other
 * than Success into an exception. Each method flattens its request into a Query and resolves the
 * effective format and compression from AppendDefaultParameters. It then takes either a byte path
 * through GetDataAsync, for binary or compressed data, or a text path through GetAsync. Failures
 * inside the request and decoding blocks are reported as APIException, carrying the server's
 * decoded result, a synthesized result, or an ErrorResultV3. The two methods keep no state of
 * their own beyond the api member they call, and neither needs the other to run first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Raldavan.Common;
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;
using DraneNo.ApiV3;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.REST;
using DraneNo.WindowsPhone8.Utilities;
using System.Threading.Tasks;
namespace DraneNo.ApiV3
{
    /// <summary>
    /// Client for the AppLists endpoints; format, AppendDefaultParameters, GetDataAsync and
    /// GetAsync all come from the api member rather than from anything this class declares.
    /// </summary>
    public class AppListsAPI : DraneNoAPIV3Base
    {
        /// <summary>
        /// Resolves with the deserialized ListResultV3 only when its ResultCode is Success; other
        /// codes, HTTP errors and decoding failures inside the try blocks surface as an
        /// APIException.
        /// </summary>
        public async Task<ListResultV3<UserV3>> GetLikesForAppListItemAsync(GetLikesForAppListItemRequest req)
        {
            // A null req is allowed: the query then stays empty, and only what
            // AppendDefaultParameters adds decides the format and compression.
            var query = new Query();
            if (req != null)
            {
                // Each request property becomes one lower-case query key through api.format;
                // GetSingleAppListAsync builds the same 27 keys.
                query["pageindex"] = api.format(req.PageIndex);
                query["pagesize"] = api.format(req.PageSize);
                query["applistid"] = api.format(req.AppListId);
                query["publisherid"] = api.format(req.PublisherId);
                query["applistitemid"] = api.format(req.AppListItemId);
                query["token"] = api.format(req.Token);
                query["uniqueid"] = api.format(req.UniqueId);
                query["countrycode"] = api.format(req.CountryCode);
                query["osversion"] = api.format(req.OsVersion);
                query["clientversion"] = api.format(req.ClientVersion);
                query["currentuiculture"] = api.format(req.CurrentUICulture);
                query["currentculture"] = api.format(req.CurrentCulture);
                query["schemaversion"] = api.format(req.SchemaVersion);
                query["format"] = api.format(req.Format);
                query["networkinterfacetype"] = api.format(req.NetworkInterfaceType);
                query["screenpixelheight"] = api.format(req.ScreenPixelHeight);
                query["screenpixelwidth"] = api.format(req.ScreenPixelWidth);
                query["statistics"] = api.format(req.Statistics);
                query["nocache"] = api.format(req.NoCache);
                query["companionapp"] = api.format(req.CompanionApp);
                query["previewmode"] = api.format(req.PreviewMode);
                query["deviceid"] = api.format(req.DeviceId);
                query["region"] = api.format(req.Region);
                query["devicetype"] = api.format(req.DeviceType);
                query["platformfilter"] = api.format(req.PlatformFilter);
                query["clientplatform"] = api.format(req.ClientPlatform);
                query["clientappid"] = api.format(req.ClientAppId);

            }
            // Json and uncompressed are the defaults kept when the effective parameters carry no
            // usable "format" or "compressed" value.
            var dataFormat = DataFormat.Json;
            var compress = false;
            var parameters = api.AppendDefaultParameters(query);
            string valueStr;
            bool b;
            // Enum.Parse ignores case here, so "binary" and "BINARY" both select
            // DataFormat.Binary; an unknown name throws ArgumentException, which is swallowed so
            // Json stays in effect.
            if (parameters.TryGetValue("format", out valueStr))
            {
                try
                {
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), valueStr, true);
                }
                catch (ArgumentException)
                {
                }
            }
            if (parameters.TryGetValue("compressed", out valueStr))
            {


                // A value that bool.TryParse rejects, such as "yes", leaves compress false instead
                // of failing the call.
                if (bool.TryParse(valueStr, out b))

                    compress = b;
            }
            var headers = new Dictionary<string, string> { { "Content-Type", DataFormatHelper.ConvertToContentType(dataFormat) }, {"Content-Encoding", compress ? "gzip" : dataFormat == DataFormat.Binary ? "binary" : "UTF-8" } };
           
            // Binary or compressed data can't be read as text, so this path fetches raw bytes and
            // lets DeserializeStream decode them with the same format and compress flags; for
            // example, format=Json with compressed=true still takes this path.
            if (dataFormat == DataFormat.Binary || compress)
            {
                byte[] result = null;
                try
                {
                    // result stays null if GetDataAsync throws, and the generic catch below
                    // depends on that.
                    result = await api.GetDataAsync("AppLists/GetLikesForAppListItem", query);
                    var dataResult = SerializationHelper.DeserializeStream<ListResultV3<UserV3>>(new MemoryStream(result), dataFormat, compress);
                    // A successful HTTP call can still carry a failing ResultCode; it is thrown
                    // with WebExceptionStatus.Success, so the status tells it apart from a
                    // transport failure.
                    if (dataResult.ResultCode != EnumResultCode.Success)
                    {
                        throw new APIException<ListResultV3<UserV3>>(dataResult, WebExceptionStatus.Success);
                    }
                    return dataResult;
                }
                catch (WebException e)
                {
                    // On an HTTP error the body is read from the error response and decoded like a
                    // normal result, so the server's own ResultCode reaches the caller together
                    // with e.Status; when there is no response, the payload is null.
                    byte[] stream = null;
                    try
                    {
                        ListResultV3<UserV3> exObj = null;
                        if (e.Response != null)
                        {
                            stream = e.Response.GetResponseStream().ReadToEnd(leaveOpen: false);
                            exObj = SerializationHelper.DeserializeStream<ListResultV3<UserV3>>(new MemoryStream(stream), dataFormat, compress);
                        }
                        throw new APIException<ListResultV3<UserV3>>(exObj, e.Status);
                    }
                    catch (APIException)
                    {
                        // Rethrowing here keeps the APIException built just above from being
                        // replaced by the generic fallback in the next clause.
                        throw;
                    }
                    catch (Exception)
                    {
                        // Reading or decoding the error body failed, so a bare result with
                        // ResultCode Exception is reported, and its status is Success rather than
                        // e.Status.
                        throw new APIException<ListResultV3<UserV3>>(new ListResultV3<UserV3> { ResultCode = EnumResultCode.Exception }, WebExceptionStatus.Success);
                    }
                }
                catch (Exception)
                {
                    // This clause also receives the non-Success APIException thrown above, because
                    // this try has no APIException clause, and it rethrows an equivalent exception
                    // after decoding result again. If GetDataAsync itself failed, result is null,
                    // the MemoryStream constructor throws ArgumentNullException, and the inner
                    // catch reports ResultCode Exception.
                    try
                    {
                        var exObj = SerializationHelper.DeserializeStream<ListResultV3<UserV3>>(new MemoryStream(result), dataFormat, compress);
                        throw new APIException<ListResultV3<UserV3>>(exObj, WebExceptionStatus.Success);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<ListResultV3<UserV3>>(new ListResultV3<UserV3> { ResultCode = EnumResultCode.Exception }, WebExceptionStatus.Success);
                    }
                }
            }
            else
            {
                // str only takes the body after GetAsync returns, so the generic fallback below
                // works with whatever text was actually received.
                string str = string.Empty;
                try
                {
                    var tempStr = await api.GetAsync("AppLists/GetLikesForAppListItem", query);
                    str = tempStr;
                    var result = SerializationHelper.Deserialize<ListResultV3<UserV3>>(str, dataFormat);
                    // A non-Success result is thrown with a freshly deserialized copy; as on the
                    // byte path, that APIException lands in the generic catch below, which
                    // deserializes str once more and rethrows it with status Success.
                    if (result.ResultCode != EnumResultCode.Success)
                    {
                        var exObj = SerializationHelper.Deserialize<ListResultV3<UserV3>>(str, dataFormat);
                        throw new APIException<ListResultV3<UserV3>>(exObj, WebExceptionStatus.Success);
                    }

                    return result;
                }
                catch (WebException e)
                {
                    string content = null;
                    try
                    {
                        ListResultV3<UserV3> exObj = null;
                        if (e.Response != null)
                        {
                            // The error body is unzipped only when the response's Content-Encoding
                            // header is exactly "gzip", because string equality is case-sensitive;
                            // any other value, such as "GZIP" or a missing header, is read as
                            // plain UTF-8 text.
                            var isGzip = false;
                            if (e.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                isGzip = true;
                            }
                            using (var responseStream = e.Response.GetResponseStream())
                            using (var stream = isGzip ? new GZipStream(responseStream, CompressionMode.Decompress) : responseStream)
                            using (var reader = new StreamReader(stream, Encoding.UTF8))
                            {
                                content = reader.ReadToEnd();
                            }
                            exObj = SerializationHelper.Deserialize<ListResultV3<UserV3>>(content, dataFormat);
                            // A body that doesn't deserialize to a result is mapped by HTTP
                            // status: 404 becomes ResultCode -1, and anything else becomes
                            // Exception with the raw text kept in DebugInfo.
                            if (exObj == null)
                            {
                                var exResponse = e.Response as HttpWebResponse;
                                if (exResponse != null && exResponse.StatusCode == HttpStatusCode.NotFound)
                                {
                                    exObj = new ListResultV3<UserV3> { ResultCode = (EnumResultCode)(-1) };
                                }
                                else
                                {
                                    exObj = new ListResultV3<UserV3> { ResultCode = EnumResultCode.Exception, DebugInfo = content };
                                }
                            }
                        }
                        else
                        {
                            // A WebException with no response, such as a connection failure, also
                            // yields ResultCode -1, the same code used for 404.
                            exObj = new ListResultV3<UserV3>() { ResultCode = (EnumResultCode)(-1) };
                        }
                        throw new APIException<ListResultV3<UserV3>>(exObj, e.Status);

                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // content is still null if reading the stream failed, so DebugInfo is
                        // filled only when the body was read but couldn't be decoded.
                        throw new APIException<ListResultV3<UserV3>>(new ListResultV3<UserV3> { ResultCode = EnumResultCode.Exception, DebugInfo = content }, e.Status);
                    }
                }
                catch (Exception)
                {
                    // Reached for any other exception, including the non-Success APIException. A
                    // decodable str reproduces the server's result; otherwise an ErrorResultV3
                    // carrying str in DebugInfo is thrown, unlike the ListResultV3 payloads used
                    // elsewhere in this method.
                    try
                    {
                        var exObj = SerializationHelper.Deserialize<ListResultV3<UserV3>>(str, dataFormat);
                        throw new APIException<ListResultV3<UserV3>>(exObj, WebExceptionStatus.Success);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<ErrorResultV3>(new ErrorResultV3 { ResultCode = EnumResultCode.Exception, DebugInfo = str }, WebExceptionStatus.Success);
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same flow as GetLikesForAppListItemAsync against AppLists/GetSingleAppList.
        /// It differs in three ways: a non-Success APIException passes straight out, the generic
        /// fallbacks carry WebExceptionStatus.UnknownError, and the text call sends the headers
        /// built below.
        /// </summary>
        public async Task<ListResultV3<UserV3>> GetSingleAppListAsync(SingleAppListDetailsRequest req)
        {
            // As in the method above, a null req leaves every request key unset.
            var query = new Query();
            if (req != null)
            {
                query["pageindex"] = api.format(req.PageIndex);
                query["pagesize"] = api.format(req.PageSize);
                query["applistid"] = api.format(req.AppListId);
                query["publisherid"] = api.format(req.PublisherId);
                query["applistitemid"] = api.format(req.AppListItemId);
                query["token"] = api.format(req.Token);
                query["uniqueid"] = api.format(req.UniqueId);
                query["countrycode"] = api.format(req.CountryCode);
                query["osversion"] = api.format(req.OsVersion);
                query["clientversion"] = api.format(req.ClientVersion);
                query["currentuiculture"] = api.format(req.CurrentUICulture);
                query["currentculture"] = api.format(req.CurrentCulture);
                query["schemaversion"] = api.format(req.SchemaVersion);
                query["format"] = api.format(req.Format);
                query["networkinterfacetype"] = api.format(req.NetworkInterfaceType);
                query["screenpixelheight"] = api.format(req.ScreenPixelHeight);
                query["screenpixelwidth"] = api.format(req.ScreenPixelWidth);
                query["statistics"] = api.format(req.Statistics);
                query["nocache"] = api.format(req.NoCache);
                query["companionapp"] = api.format(req.CompanionApp);
                query["previewmode"] = api.format(req.PreviewMode);
                query["deviceid"] = api.format(req.DeviceId);
                query["region"] = api.format(req.Region);
                query["devicetype"] = api.format(req.DeviceType);
                query["platformfilter"] = api.format(req.PlatformFilter);
                query["clientplatform"] = api.format(req.ClientPlatform);
                query["clientappid"] = api.format(req.ClientAppId);

            }
            var dataFormat = DataFormat.Json;
            var compress = false;
            var parameters = api.AppendDefaultParameters(query);
            string valueStr;
            bool b;
            if (parameters.TryGetValue("format", out valueStr))
            {
                try
                {
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), valueStr, true);
                }
                catch (ArgumentException)
                {
                }
            }
            if (parameters.TryGetValue("compressed", out valueStr))
            {


                if (bool.TryParse(valueStr, out b))

                    compress = b;
            }
            // Content-Encoding is "gzip" when compressed, "binary" for Binary, and "UTF-8"
            // otherwise. Only the text path sends these headers, and it runs only when neither of
            // the first two holds, so the value it sends is "UTF-8".
            var headers = new Dictionary<string, string> { { "Content-Type", DataFormatHelper.ConvertToContentType(dataFormat) }, {"Content-Encoding", compress ? "gzip" : dataFormat == DataFormat.Binary ? "binary" : "UTF-8" } };
           
            // The same choice as above: binary format or compression takes the byte path, whatever
            // the format.
            if (dataFormat == DataFormat.Binary || compress)
            {
                byte[] result = null;
                try
                {
                    result = await api.GetDataAsync("AppLists/GetSingleAppList", query);
                    var dataResult = SerializationHelper.DeserializeStream<ListResultV3<UserV3>>(new MemoryStream(result), dataFormat, compress);
                    if (dataResult.ResultCode != EnumResultCode.Success)
                    {
                        throw new APIException<ListResultV3<UserV3>>(dataResult, WebExceptionStatus.Success);
                    }
                    return dataResult;
                }
                catch (APIException)
                {
                    // This clause lets the non-Success exception thrown above leave unchanged, so
                    // the generic catch below only sees failures that aren't APIException.
                    throw;
                }
                catch (WebException e)
                {
                    byte[] stream = null;
                    try
                    {
                        ListResultV3<UserV3> exObj = null;
                        if (e.Response != null)
                        {
                            // The error body is decoded with the same format and compress settings
                            // as a normal response.
                            stream = e.Response.GetResponseStream().ReadToEnd();
                            exObj = SerializationHelper.DeserializeStream<ListResultV3<UserV3>>(new MemoryStream(stream), dataFormat, compress);
                        }
                        throw new APIException<ListResultV3<UserV3>>(exObj, e.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // Unlike the byte-path fallback in GetLikesForAppListItemAsync, this one
                        // keeps e.Status.
                        throw new APIException<ListResultV3<UserV3>>(new ListResultV3<UserV3> { ResultCode = EnumResultCode.Exception }, e.Status);
                    }
                }
                catch (Exception)
                {
                    // Only failures other than WebException and APIException arrive here. When
                    // GetDataAsync threw, result is null and the MemoryStream constructor throws,
                    // so the caller gets ResultCode Exception with UnknownError.
                    try
                    {
                        var exObj = SerializationHelper.DeserializeStream<ListResultV3<UserV3>>(new MemoryStream(result), dataFormat, compress);
                        throw new APIException<ListResultV3<UserV3>>(exObj, WebExceptionStatus.UnknownError);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<ListResultV3<UserV3>>(new ListResultV3<UserV3> { ResultCode = EnumResultCode.Exception }, WebExceptionStatus.UnknownError);
                    }
                }
            }
            else
            {
                string str = string.Empty;
                try
                {
                    // Passing headers here makes the request state the resolved content type along
                    // with the "UTF-8" encoding.
                    var tempStr = await api.GetAsync("AppLists/GetSingleAppList", query, headers: headers);
                    str = tempStr;
                    var result = SerializationHelper.Deserialize<ListResultV3<UserV3>>(str, dataFormat);
                    if (result.ResultCode != EnumResultCode.Success)
                    {
                        var exObj = SerializationHelper.Deserialize<ListResultV3<UserV3>>(str, dataFormat);
                        // Thrown without an explicit status, so the status it carries is left to
                        // the APIException constructor.
                        throw new APIException<ListResultV3<UserV3>>(exObj);
                    }

                    return result;
                }
                catch (APIException)
                {
                    throw;
                }
                catch (WebException e)
                {
                    try
                    {
                        ListResultV3<UserV3> exObj = null;
                        if (e.Response != null)
                        {
                            // The error body is decoded from its bytes as UTF-8 without checking
                            // Content-Encoding; unlike GetLikesForAppListItemAsync, a gzip-encoded
                            // error body is not unzipped first.
                            var stream = e.Response.GetResponseStream().ReadToEnd(leaveOpen: false);
                            var content = Encoding.UTF8.GetString(stream, 0, stream.Length);
                            exObj = SerializationHelper.Deserialize<ListResultV3<UserV3>>(content, dataFormat);
                            // A body that doesn't deserialize is mapped as in the method above:
                            // 404 becomes ResultCode -1, and anything else becomes Exception with
                            // the body text in DebugInfo.
                            if (exObj == null)
                            {
                                var exResponse = e.Response as HttpWebResponse;
                                if (exResponse != null && exResponse.StatusCode == HttpStatusCode.NotFound)
                                {
                                    exObj = new ListResultV3<UserV3> { ResultCode = (EnumResultCode)(-1) };
                                }
                                else
                                {
                                    exObj = new ListResultV3<UserV3> { ResultCode = EnumResultCode.Exception, DebugInfo = content };
                                }
                            }
                        }
                        else
                        {
                            exObj = new ListResultV3<UserV3>() { ResultCode = (EnumResultCode)(-1) };
                        }
                        throw new APIException<ListResultV3<UserV3>>(exObj, e.Status);

                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // DebugInfo here takes str rather than the error body text read above.
                        throw new APIException<ListResultV3<UserV3>>(new ListResultV3<UserV3> { ResultCode = EnumResultCode.Exception, DebugInfo = str }, e.Status);
                    }
                }
                catch (Exception)
                {
                    // As in the method above, a decodable str is rethrown with a ListResultV3
                    // payload and an undecodable one as an ErrorResultV3 holding str; both carry
                    // WebExceptionStatus.UnknownError.
                    try
                    {
                        var exObj = SerializationHelper.Deserialize<ListResultV3<UserV3>>(str, dataFormat);
                        throw new APIException<ListResultV3<UserV3>>(exObj, WebExceptionStatus.UnknownError);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<ErrorResultV3>(new ErrorResultV3 { ResultCode = EnumResultCode.Exception, DebugInfo = str }, WebExceptionStatus.UnknownError);
                    }
                }
            }
        }
    }
}
