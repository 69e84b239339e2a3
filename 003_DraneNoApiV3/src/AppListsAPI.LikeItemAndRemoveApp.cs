/*
 * Two calls on the AppLists service are sent: LikeAppListItem and RemoveApp. Each copies the
 * request object's fields into a Query, then reads the format and compressed values from the
 * dictionary that api.AppendDefaultParameters returns to decide how the reply is decoded. Text
 * replies are fetched with api.GetAsync and decoded from a string, while Binary or compressed
 * replies are fetched with api.GetDataAsync and decoded from bytes. On either path, a reply whose
 * ResultCode is not Success, a WebException, or a failed decode ends in an APIException that
 * carries a result object, falling back to UnknownError when nothing can be parsed.
 */
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using Raldavan.Common;
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using DraneNo.WindowsPhone8.Model.REST;
using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
using DataFormatHelper = DraneNo.WindowsPhone8.Model.REST.DataFormatHelper;

namespace DraneNo.ApiV3
{
    public partial class AppListsAPI : DraneNoAPIV3Base
    {
        /// <param name="req">
        /// Specific request object
        /// </param>
        /// <returns>
        /// Result of request
        /// </returns>
        public async Task<BaseResultV3> LikeAppListItem(AppListItemRequest req)
        {
            #region Parameters
            // When req is null no key is set here, and args goes to the endpoint without request
            // fields.
            Query args = new Query();

            if (req != null)
            {
                // Each property is turned into a query value by this.format and stored under a
                // lower-case key.
                args["applistid"] = this.format(req.AppListId);
                args["publisherid"] = this.format(req.PublisherId);
                args["applistitemid"] = this.format(req.AppListItemId);
                args["token"] = this.format(req.Token);
                args["uniqueid"] = this.format(req.UniqueId);
                args["countrycode"] = this.format(req.CountryCode);
                args["osversion"] = this.format(req.OsVersion);
                args["clientversion"] = this.format(req.ClientVersion);
                args["currentuiculture"] = this.format(req.CurrentUICulture);
                args["currentculture"] = this.format(req.CurrentCulture);
                args["schemaversion"] = this.format(req.SchemaVersion);
                // req.Format is sent under the format key, and that key is looked up again below
                // to choose how the reply is decoded.
                args["format"] = this.format(req.Format);
                args["networkinterfacetype"] = this.format(req.NetworkInterfaceType);
                args["screenpixelheight"] = this.format(req.ScreenPixelHeight);
                args["screenpixelwidth"] = this.format(req.ScreenPixelWidth);
                args["statistics"] = this.format(req.Statistics);
                args["nocache"] = this.format(req.NoCache);
                args["companionapp"] = this.format(req.CompanionApp);
                args["previewmode"] = this.format(req.PreviewMode);
                args["deviceid"] = this.format(req.DeviceId);
                args["region"] = this.format(req.Region);
                args["devicetype"] = this.format(req.DeviceType);
                args["platformfilter"] = this.format(req.PlatformFilter);
                args["clientplatform"] = this.format(req.ClientPlatform);
                args["clientappid"] = this.format(req.ClientAppId);
            }
            #endregion

            #region Request settings

            // These defaults stand whenever the format or compressed key is missing or cannot be
            // parsed.
            DataFormat dataFormat = DataFormat.Xml;
            bool compressed = false;

            // The format and compressed lookups below read the dictionary returned here, not args
            // itself.
            var parameters = api.AppendDefaultParameters(args);
            string strValue;

            if (parameters.TryGetValue("format", out strValue))
            {
                try
                {
                    // The match ignores case, so "binary" or "BINARY" selects Binary. A name that
                    // matches no member throws ArgumentException, which is swallowed so Xml stays.
                    // A numeric string such as "2" parses without error, because Enum.Parse
                    // accepts numbers.
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), strValue, true);
                }
                catch (System.ArgumentException) {  }
            }

            if (parameters.TryGetValue("compressed", out strValue))
            {
                bool boolValue;
                // bool.TryParse accepts "true" or "False" in any case, but "1" or "yes" fail and
                // leave compressed false.
                if (bool.TryParse(strValue, out boolValue))
                {
                    compressed = boolValue;
                }
            }

            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Content-Type", DataFormatHelper.ConvertToContentType(dataFormat));
            headers.Add("Content-Encoding", compressed ? "gzip" : (dataFormat == DataFormat.Binary ? "binary" : "UTF-8"));

            #endregion

            #region Forming and sending request

            string response = string.Empty;

            // Binary or compressed replies are read as raw bytes, and anything else is read as text.
            // Both conditions must hold for the text path, so XML with compressed=true still goes
            // through the byte path.
            if (dataFormat != DataFormat.Binary && !compressed)
            {
                #region Sending request

                try
                {
                    // A WebException from this call goes to the first catch below, and any other
                    // exception goes to the general catch.
                    response = await api.GetAsync("AppLists/LikeAppListItem", args);

                    var obj = response.Deserialize<BaseResultV3>(dataFormat);

                    // If Deserialize returns null, reading ResultCode throws
                    // NullReferenceException, which also ends in the general catch.
                    if (obj.ResultCode != EnumResultCode.Success)
                    {
                        // The body is parsed again as BaseResultV3 so the thrown exception carries
                        // the service's error code.
                        var error = response.Deserialize<BaseResultV3>(dataFormat);
                        throw new APIException<BaseResultV3>(error);
                    }
                }
                catch (WebException exception)
                {
                    // This is declared outside the inner try so the fallback clause can still put
                    // any text already read into DebugInfo. It stays null if reading failed.
                    string errResponse = null;

                    try
                    {
                        BaseResultV3 result = null;

                        // WebException.Response is null when no HTTP reply arrived, so there is no
                        // body to read.
                        if (exception.Response != null)
                        {
                            bool isGZipResponse = false;
                            // This is an exact, case-sensitive string match. A header such as
                            // "GZIP" is not detected, and that body is read as plain UTF-8.
                            if(exception.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                isGZipResponse = true;
                            }

                            // Disposal runs innermost first: the reader, then the GZipStream if
                            // one was made, then the raw response stream.
                            using (var stream = exception.Response.GetResponseStream())
                            using (var respStream = isGZipResponse ? new GZipStream(stream, CompressionMode.Decompress) : stream)
                            using (StreamReader reader = new StreamReader(respStream, Encoding.UTF8))
                            {
                                errResponse = reader.ReadToEnd();
                            }

                            // Let's try to get Error as result
                            result = errResponse.Deserialize<BaseResultV3>(dataFormat);
                            // A body that parses to a result is kept as is. Only when parsing
                            // yields null is the HTTP status consulted.
                            if (result == null)
                            {
                                var httpResp = exception.Response as HttpWebResponse;
                                if (httpResp != null && httpResp.StatusCode == System.Net.HttpStatusCode.NotFound)
                                {
                                    result = new BaseResultV3() {  ResultCode = (EnumResultCode)(-1) }; // Resource not found
                                }
                                else
                                {
                                    result = new BaseResultV3() {  ResultCode = EnumResultCode.UnknownError, DebugInfo = errResponse };
                                }
                            }
                        }
                        else
                        {
                            // A missing reply gets the same code -1 as a 404, and
                            // exception.Status, passed on below, is what tells the two apart.
                            result = new BaseResultV3() {  ResultCode = (EnumResultCode)(-1) };
                        }

                        // forming exception with exception
                        throw new APIException<BaseResultV3>(result, exception.Status);
                    }
                    catch (Raldavan.Common.REST.APIException)
                    {
                        // Rethrown unchanged so the typed result built just above is not replaced
                        // by the generic UnknownError wrapper in the next clause.
                        throw;
                    }
                    catch (System.Exception )
                    {
                        // This catches anything thrown while reading or parsing the error body,
                        // and still keeps the WebException status.
                        throw new APIException<BaseResultV3>(new BaseResultV3() {  ResultCode = EnumResultCode.UnknownError, DebugInfo = errResponse }, exception.Status);
                    }
                }
                catch (Exception)
                {
                    // An APIException thrown by the success check above lands here too, so the
                    // body is parsed a second time and a new APIException is built from it. A
                    // deserialization failure on a null or unparsable body drops to the
                    // UnknownError branch below.
                    try
                    {
                        var errorResult = response.Deserialize<BaseResultV3>(dataFormat);
                        // If parsing succeeds, this exception is caught by the APIException clause
                        // and rethrown.
                        throw new APIException<BaseResultV3>(errorResult);
                    }
                    catch (Raldavan.Common.REST.APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // This wraps ErrorResultV3 rather than BaseResultV3, so a caller catching
                        // only APIException<BaseResultV3> misses this case. DebugInfo is empty
                        // when no body was received.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3() { ResultCode = EnumResultCode.UnknownError, DebugInfo = response });
                    }
                }

                #endregion

                // This is reached only when no exception left the try, meaning the first parse
                // gave Success. The body is parsed once more to build the returned object.
                return response.Deserialize<BaseResultV3>(dataFormat);
            }
            else
            {
                #region Sending request

                // This is declared outside the try so the general catch below can decode the same
                // bytes again.
                byte[] responseBytes = null;

                try
                {
                    responseBytes = await api.GetDataAsync("AppLists/LikeAppListItem", args);

                    // The compressed flag goes to the helper together with the format, so gzip
                    // bodies are decoded through this same call.
                    var binaryResult = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(responseBytes), dataFormat, compressed);
                    // WebExceptionStatus.Success records that the HTTP exchange worked but the
                    // service reported failure. The general catch below then replaces this
                    // exception with one built from a fresh decode that has no status.
                    if (binaryResult.ResultCode != EnumResultCode.Success)
                        throw new APIException<BaseResultV3>(binaryResult, WebExceptionStatus.Success);
                    // A successful result returns from inside the try, so nothing after the catch
                    // blocks runs on success.
                    return binaryResult;
                }
                catch (WebException exception)
                {
                    // This holds the raw error body. Bytes cannot be shown as text, so no clause
                    // on this path sets DebugInfo.
                    byte[] httpResponse = null;

                    try
                    {
                        BaseResultV3 result = null;

                        if (exception.Response != null)
                        {
                            // The error body here is deserialized with the same format and
                            // compression flags as a normal reply. If the server sends an error in
                            // another shape, this falls to the UnknownError clause below.
                            httpResponse = exception.Response.GetResponseStream().ReadToEnd(false);
                            result = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(httpResponse), dataFormat, compressed);
                        }

                        // With no response, result is still null here, and the APIException
                        // carries a null result together with the status.
                        throw new APIException<BaseResultV3>(result, exception.Status);
                    }
                    catch (Raldavan.Common.REST.APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // This is reached when reading or decoding the error body throws.
                        throw new APIException<BaseResultV3>(new BaseResultV3() {  ResultCode = EnumResultCode.UnknownError });
                    }
                }
                catch (Exception)
                {
                    // After a non-Success reply, responseBytes holds the body, so it is decoded
                    // again as BaseResultV3 and thrown as a new APIException.
                    try
                    {
                        // responseBytes is null if GetDataAsync itself threw, so the MemoryStream
                        // constructor throws and the UnknownError branch below is taken.
                        var errorResult = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(responseBytes), dataFormat, compressed);
                        throw new APIException<BaseResultV3>(errorResult);
                    }
                    catch (Raldavan.Common.REST.APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<BaseResultV3>(new BaseResultV3() {  ResultCode = EnumResultCode.UnknownError });
                    }
                }

                #endregion
            }

            #endregion
        }

        /// <param name="req">
        /// Specific request object
        /// </param>
        /// <returns>
        /// Result of request
        /// </returns>
        public async Task<ActivityResultV3> RemoveApp(RemoveAppRequest req)
        {
            #region Parameters
            // The query is built the same way as in LikeAppListItem, without the publisherid key.
            Query args = new Query();

            if (req != null)
            {
                // The parameter names must match the server's query keys: the item to remove and
                // the list that holds it.
                args["applistitemid"] = this.format(req.AppListItemId);
                args["applistid"] = this.format(req.AppListId);
                args["token"] = this.format(req.Token);
                args["uniqueid"] = this.format(req.UniqueId);
                args["countrycode"] = this.format(req.CountryCode);
                args["osversion"] = this.format(req.OsVersion);
                args["clientversion"] = this.format(req.ClientVersion);
                args["currentuiculture"] = this.format(req.CurrentUICulture);
                args["currentculture"] = this.format(req.CurrentCulture);
                args["schemaversion"] = this.format(req.SchemaVersion);
                // As in LikeAppListItem, this key is read back from the AppendDefaultParameters
                // result to choose the decoding path.
                args["format"] = this.format(req.Format);
                args["networkinterfacetype"] = this.format(req.NetworkInterfaceType);
                args["screenpixelheight"] = this.format(req.ScreenPixelHeight);
                args["screenpixelwidth"] = this.format(req.ScreenPixelWidth);
                args["statistics"] = this.format(req.Statistics);
                args["nocache"] = this.format(req.NoCache);
                args["companionapp"] = this.format(req.CompanionApp);
                args["previewmode"] = this.format(req.PreviewMode);
                args["deviceid"] = this.format(req.DeviceId);
                args["region"] = this.format(req.Region);
                args["devicetype"] = this.format(req.DeviceType);
                args["platformfilter"] = this.format(req.PlatformFilter);
                args["clientplatform"] = this.format(req.ClientPlatform);
                args["clientappid"] = this.format(req.ClientAppId);
            }
            #endregion

            #region Request settings

            DataFormat dataFormat = DataFormat.Xml;
            bool compressed = false;

            // Format and compression are chosen exactly as in LikeAppListItem. For example, "xml"
            // with compressed "false" takes the text path, while "xml" with "true" takes the byte
            // path.
            var parameters = api.AppendDefaultParameters(args);
            string strValue;

            if (parameters.TryGetValue("format", out strValue))
            {
                try
                {
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), strValue, true);
                }
                catch (System.ArgumentException) {  }
            }

            if (parameters.TryGetValue("compressed", out strValue))
            {
                bool boolValue;
                if (bool.TryParse(strValue, out boolValue))
                {
                    compressed = boolValue;
                }
            }

            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Content-Type", DataFormatHelper.ConvertToContentType(dataFormat));
            headers.Add("Content-Encoding", compressed ? "gzip" : (dataFormat == DataFormat.Binary ? "binary" : "UTF-8"));

            #endregion

            #region Forming and sending request

            string response = string.Empty;

            // The same choice of text or byte path applies as in LikeAppListItem: Binary or
            // compressed replies take the byte path.
            if (dataFormat != DataFormat.Binary && !compressed)
            {
                #region Sending request

                try
                {
                    // The reply string is kept in response so that both the success return and the
                    // general catch can parse it again.
                    response = await api.GetAsync("AppLists/RemoveApp", args);

                    // The body is decoded as ActivityResultV3 only to check ResultCode, and a null
                    // result leads to the general catch.
                    var obj = response.Deserialize<ActivityResultV3>(dataFormat);

                    if (obj.ResultCode != EnumResultCode.Success)
                    {
                        // The error is parsed as BaseResultV3, so the thrown exception is typed on
                        // BaseResultV3, not ActivityResultV3.
                        var error = response.Deserialize<BaseResultV3>(dataFormat);
                        throw new APIException<BaseResultV3>(error);
                    }
                }
                catch (WebException exception)
                {
                    // This is null unless the error body was read, so DebugInfo in the fallback
                    // below may be null.
                    string errResponse = null;

                    try
                    {
                        BaseResultV3 result = null;

                        if (exception.Response != null)
                        {
                            bool isGZipResponse = false;
                            // This is the same case-sensitive "gzip" check as in LikeAppListItem.
                            if(exception.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                isGZipResponse = true;
                            }

                            using (var stream = exception.Response.GetResponseStream())
                            using (var respStream = isGZipResponse ? new GZipStream(stream, CompressionMode.Decompress) : stream)
                            using (StreamReader reader = new StreamReader(respStream, Encoding.UTF8))
                            {
                                errResponse = reader.ReadToEnd();
                            }

                            // Let's try to get Error as result
                            result = errResponse.Deserialize<BaseResultV3>(dataFormat);
                            // A 404 with an unparsable body becomes code -1, and other statuses
                            // become UnknownError with the raw text kept.
                            if (result == null)
                            {
                                var httpResp = exception.Response as HttpWebResponse;
                                if (httpResp != null && httpResp.StatusCode == System.Net.HttpStatusCode.NotFound)
                                {
                                    result = new BaseResultV3() {  ResultCode = (EnumResultCode)(-1) }; // Resource not found
                                }
                                else
                                {
                                    result = new BaseResultV3() {  ResultCode = EnumResultCode.UnknownError, DebugInfo = errResponse };
                                }
                            }
                        }
                        else
                        {
                            // No HTTP reply at all is also reported as code -1, with the
                            // WebException status attached.
                            result = new BaseResultV3() {  ResultCode = (EnumResultCode)(-1) };
                        }

                        // forming exception with exception
                        throw new APIException<BaseResultV3>(result, exception.Status);
                    }
                    catch (Raldavan.Common.REST.APIException)
                    {
                        throw;
                    }
                    catch (System.Exception )
                    {
                        // This catches failures while reading or parsing the error text.
                        throw new APIException<BaseResultV3>(new BaseResultV3() {  ResultCode = EnumResultCode.UnknownError, DebugInfo = errResponse }, exception.Status);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // This clause also receives the APIException thrown after a non-Success
                        // reply, so the body is parsed a third time here.
                        var errorResult = response.Deserialize<BaseResultV3>(dataFormat);
                        throw new APIException<BaseResultV3>(errorResult);
                    }
                    catch (Raldavan.Common.REST.APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // As in LikeAppListItem, this throws ErrorResultV3 with the raw response
                        // text as DebugInfo.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3() { ResultCode = EnumResultCode.UnknownError, DebugInfo = response });
                    }
                }

                #endregion

                // The third parse of the same body produces the ActivityResultV3 that is returned.
                return response.Deserialize<ActivityResultV3>(dataFormat);
            }
            else
            {
                #region Sending request

                // This is null until GetDataAsync completes, and the general catch below relies on
                // that.
                byte[] responseBytes = null;

                try
                {
                    responseBytes = await api.GetDataAsync("AppLists/RemoveApp", args);

                    // On success the bytes are decoded directly as ActivityResultV3. A code other
                    // than Success is thrown, as on the text path.
                    var binaryResult = SerializationHelper.DeserializeStream<ActivityResultV3>(new MemoryStream(responseBytes), dataFormat, compressed);
                    // This check uses the ActivityResultV3 decoded from the reply bytes.
                    if (binaryResult.ResultCode != EnumResultCode.Success)
                        throw new APIException<ActivityResultV3>(binaryResult, WebExceptionStatus.Success);
                    return binaryResult;
                }
                catch (WebException exception)
                {
                    byte[] httpResponse = null;

                    try
                    {
                        // The error body is decoded as BaseResultV3, using the format and
                        // compressed flags of a normal reply.
                        BaseResultV3 result = null;

                        if (exception.Response != null)
                        {
                            httpResponse = exception.Response.GetResponseStream().ReadToEnd(false);
                            result = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(httpResponse), dataFormat, compressed);
                        }

                        // If exception.Response was null, result is still null when this exception
                        // is built.
                        throw new APIException<BaseResultV3>(result, exception.Status);
                    }
                    catch (Raldavan.Common.REST.APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // This is the fallback when the error body cannot be read or decoded.
                        throw new APIException<BaseResultV3>(new BaseResultV3() {  ResultCode = EnumResultCode.UnknownError });
                    }
                }
                catch (Exception)
                {
                    // The APIException<ActivityResultV3> thrown after a non-Success reply ends up
                    // here. If the bytes decode as BaseResultV3, the caller receives an
                    // APIException<BaseResultV3> with no WebException status instead.
                    try
                    {
                        // responseBytes is null when the download itself failed, which leads to the
                        // UnknownError branch.
                        var errorResult = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(responseBytes), dataFormat, compressed);
                        throw new APIException<BaseResultV3>(errorResult);
                    }
                    catch (Raldavan.Common.REST.APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<BaseResultV3>(new BaseResultV3() {  ResultCode = EnumResultCode.UnknownError });
                    }
                }

                #endregion
            }

            #endregion
        }
    }
}
