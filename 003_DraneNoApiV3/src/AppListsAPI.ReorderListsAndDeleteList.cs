/*
 * Sends two requests to the AppLists service: ReorderLists and DeleteList. Each method copies the
 * request's fields into a Query and reads the effective "format" and "compressed" settings from
 * the dictionary that AppendDefaultParameters returns. From these it builds Content-Type and
 * Content-Encoding headers and takes a text path (not Protobuf, not gzip) or a binary path through
 * GetDataAsync. A result whose ResultCode is not Success is thrown as an APIException.
 * ReorderListsAsync also turns network and parsing failures into APIExceptions carrying a built
 * result, while DeleteListAsync lets such failures propagate unchanged.
 */
#pragma warning disable 1591

namespace DraneNo.ApiV3
{
    using DraneNo.WindowsPhone8.Model.Models.Requests;
using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Store;
using Raldavan.Common.REST;
using DraneNo.WindowsPhone8.Model.REST;
    using System.Threading.Tasks;
    using System.IO;
    using System.Net;
    
    public partial class AppListsAPI : DraneNoAPIV3Base
    {
        
        /// <summary>
        /// Asynchronous ReorderLists. 
        /// </summary>
        public async Task<EntityResultV3<BaseResultV3>> ReorderListsAsync(ReorderListsRequest req, Int32 notifyAfterBytes = -1, Action<Int64, Int64> notification = null, Int32 chunkTimeout = 0)
        {
            // Query collects the request's fields as string pairs. On the binary path it is sent
            // as the query string, while the text path below sends the serialized request body
            // instead.
            Query q = new Query();
            // Each id becomes its own indexed key, so ids [7, 3] yield applistids[0] = 7 and
            // applistids[1] = 3, keeping their order. An empty or null list adds no keys.
            if (req != null && req.AppListIds != null)
            {
                for (int AppListIdsIndex = 0; AppListIdsIndex < req.AppListIds.Count; AppListIdsIndex++)
                {
                    q[string.Format("applistids[{0}]", AppListIdsIndex)] = this.format(req.AppListIds[AppListIdsIndex]);
                }
            }
            // With a null request no fields are added, and only what AppendDefaultParameters
            // contributes reaches the format and compression checks below.
            if (req != null)
            {
                q["token"] = this.format(req.Token);
                q["uniqueid"] = this.format(req.UniqueId);
                q["countrycode"] = this.format(req.CountryCode);
                q["osversion"] = this.format(req.OsVersion);
                q["clientversion"] = this.format(req.ClientVersion);
                q["currentuiculture"] = this.format(req.CurrentUICulture);
                q["currentculture"] = this.format(req.CurrentCulture);
                q["schemaversion"] = this.format(req.SchemaVersion);
                q["format"] = this.format(req.Format);
                q["networkinterfacetype"] = this.format(req.NetworkInterfaceType);
                q["screenpixelheight"] = this.format(req.ScreenPixelHeight);
                q["screenpixelwidth"] = this.format(req.ScreenPixelWidth);
                q["statistics"] = this.format(req.Statistics);
                q["nocache"] = this.format(req.NoCache);
                q["companionapp"] = this.format(req.CompanionApp);
                q["previewmode"] = this.format(req.PreviewMode);
                q["deviceid"] = this.format(req.DeviceId);
                q["region"] = this.format(req.Region);
                q["devicetype"] = this.format(req.DeviceType);
                q["platformfilter"] = this.format(req.PlatformFilter);
                q["clientplatform"] = this.format(req.ClientPlatform);
                q["clientappid"] = this.format(req.ClientAppId);
            }
            // No Output files, so we follow with a standard ResponseBody post
            string contentTypeEncoding;
            // Xml is the fallback whenever no usable "format" entry is found.
            DataFormat responseDataFormat = DataFormat.Xml;
            bool useGZip = false;
            // Format and compression are read from the returned dictionary rather than from q, so
            // a "format" or "compressed" entry that AppendDefaultParameters adds also counts.
            Dictionary<string, string> queryParams = this.api.AppendDefaultParameters(q);
            if (queryParams.TryGetValue("format", out contentTypeEncoding))
            {
                try
                {
                    // Parsing ignores case, so "protobuf" selects DataFormat.Protobuf. A value
                    // that names no member throws ArgumentException, which is swallowed and leaves
                    // Xml in place.
                    responseDataFormat = (DataFormat)System.Enum.Parse(typeof(DataFormat), contentTypeEncoding, true);
                }
                catch (ArgumentException)
                {
                }
            }
            if (queryParams.TryGetValue("compressed", out contentTypeEncoding))
            {
                bool compressed;
                // bool.TryParse accepts only true or false in any casing. A value such as "1"
                // fails and leaves gzip off.
                if (bool.TryParse(contentTypeEncoding, out compressed))
                {
                    useGZip = compressed;
                }
            }
            // Gzip takes precedence for Content-Encoding. Otherwise Protobuf gets "binary" and
            // every other format gets "UTF-8", so Xml without compression sends "UTF-8".
            Dictionary<string, string> httpHeaders = new Dictionary<string, string>
                                                         {
                                                             { "Content-Type", DataFormatHelper.ConvertToContentType(responseDataFormat) },
                                                             {
                                                                 "Content-Encoding",
                                                                 useGZip
                                                                     ? "gzip"
                                                                     : (responseDataFormat == DataFormat.Protobuf
                                                                            ? "binary"
                                                                            : "UTF-8")
                                                             }
                                                         };
            // The text path runs only when both conditions hold. Xml with compressed=true, for
            // example, goes to the binary branch.
            if (responseDataFormat != DataFormat.Protobuf && !useGZip)
            {
                EntityResultV3<BaseResultV3> result;
                // Starting as empty keeps the variable assigned for the generic catch below, which
                // re-parses it even when PostAsync failed before returning anything.
                string textResponse = string.Empty;
                try
                {
                    // The serialized bytes are copied into a new MemoryStream that starts at
                    // position zero. tempStream itself sits at its end after writing and is
                    // disposed when the using block closes.
                    using (MemoryStream tempStream = new MemoryStream())
                    {
                        // Serialize the request body
                        SerializationHelper.SerializeToStream(tempStream, req, responseDataFormat, useGZip);
                        // Make the request
                        textResponse = await this.api.PostAsync(
                            "AppLists/ReorderLists",
                            parameters: null,
                            encoding: null,
                            requestHeaders: httpHeaders,
                            requestBodyStream: new MemoryStream(tempStream.ToArray()),
                            notificationByteStep: notifyAfterBytes,
                            notification: notification,
                            chunkTimeout: chunkTimeout);
                        // A non-success result thrown here is caught by the generic catch further
                        // down, which parses textResponse again and throws a new APIException
                        // built from it.
                        result = SerializationHelper.Deserialize<EntityResultV3<BaseResultV3>>(textResponse, responseDataFormat);
                        if (result.ResultCode != EnumResultCode.Success)
                            throw new APIException<EntityResultV3<BaseResultV3>>(result, WebExceptionStatus.Success);
                    }
                }
                catch (WebException webException)
                {
                    // Declared outside the inner try so the fallback handler can still put into
                    // DebugInfo whatever error text was read before a failure.
                    string webExceptionContent = null;
                    try
                    {
                        EntityResultV3<BaseResultV3> webErrorResponse = null;
                        if (webException.Response != null)
                        {
                            // Catch all deserialization errors
                            bool zipContent = false;
                            // The error body is unzipped only when the response header says gzip.
                            // Any other encoding is read as plain UTF-8 text.
                            if (webException.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                zipContent = true;
                            }
                            using (Stream exceptionStream = webException.Response.GetResponseStream())
                            using (
                                Stream newExceptionStream = zipContent
                                                                ? (Stream)
                                                                  new Raldavan.Common.Serialization.GZipStream(
                                                                      exceptionStream,
                                                                      Raldavan.Common.Serialization.
                                                                          CompressionMode.Decompress)
                                                                : exceptionStream)
                                using (StreamReader streamReader = new StreamReader(newExceptionStream, Encoding.UTF8))
                                {
                                    webExceptionContent = streamReader.ReadToEnd();
                                }

                            webErrorResponse = SerializationHelper.Deserialize<EntityResultV3<BaseResultV3>>(
                                webExceptionContent, responseDataFormat);
                            // An error body that does not parse into a result is classified by
                            // HTTP status. A 404 becomes NotFoundException, and anything else
                            // becomes InvalidServerResponseException with the raw text kept in
                            // DebugInfo.
                            if (webErrorResponse == null)
                            {
                                HttpWebResponse webResp = webException.Response as HttpWebResponse;
                                if (webResp != null && webResp.StatusCode == HttpStatusCode.NotFound)
                                {
                                    webErrorResponse = new EntityResultV3<BaseResultV3>
                                    {
                                        ResultCode = EnumResultCode.NotFoundException
                                    };
                                }
                                else
                                {
                                    webErrorResponse = new EntityResultV3<BaseResultV3>
                                    {
                                        ResultCode = EnumResultCode.InvalidServerResponseException,
                                        DebugInfo = webExceptionContent
                                    };
                                }
                            }
                        }
                        else
                        {
                            // A WebException that carries no response at all is reported as
                            // NotFoundException.
                            webErrorResponse = new EntityResultV3<BaseResultV3>
                            {
                                ResultCode = EnumResultCode.NotFoundException
                            };
                        }
                        // The exception keeps the original WebExceptionStatus so callers can tell,
                        // for example, a timeout from a protocol error.
                        APIException<EntityResultV3<BaseResultV3>> exception =
                            new APIException<EntityResultV3<BaseResultV3>>(webErrorResponse,
                                                                                webException.Status);
                        throw exception;
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        APIException<EntityResultV3<BaseResultV3>> exception =
                            new APIException<EntityResultV3<BaseResultV3>>(
                                new EntityResultV3<BaseResultV3>
                                {
                                    ResultCode = EnumResultCode.InvalidServerResponseException,
                                    DebugInfo = webExceptionContent
                                }, webException.Status);
                        throw exception;
                    }
                }
                catch (Exception)
                {
                    // Catch all deserialization errors
                    try
                    {
                        // Parsing the same text a second time either rebuilds the server's result
                        // as an APIException or fails and falls through to the ErrorResultV3
                        // wrapper below.
                        EntityResultV3<BaseResultV3> webErrorResponseBody = SerializationHelper.Deserialize<EntityResultV3<BaseResultV3>>(textResponse, responseDataFormat);
                        APIException<EntityResultV3<BaseResultV3>> exception =
                        new APIException<EntityResultV3<BaseResultV3>>(webErrorResponseBody,
                                                                            WebExceptionStatus.Success);
                        throw exception;
                    }
                    catch (APIException)
                    {
                        // Passes the exception built just above through instead of letting the
                        // next catch replace it.
                        throw;
                    }
                    catch (Exception)
                    {
                        // When the text cannot be parsed, the raw response goes into DebugInfo on
                        // an ErrorResultV3 rather than the endpoint's own result type.
                        APIException<ErrorResultV3> exception = new APIException<ErrorResultV3>(
                        new ErrorResultV3
                        {
                            ResultCode = EnumResultCode.InvalidServerResponseException,
                            DebugInfo = textResponse
                        },
                        WebExceptionStatus.Success);
                        throw exception;
                    }
                }
                // Reaching this line means the post and parsing succeeded with a Success code,
                // because every other path throws.
                return result;
            }
            else
            {
                // Stays null when GetDataAsync throws before returning, and the generic catch
                // below depends on that.
                byte[] binaryResponse = null;
                try
                {
                    // On this path the request object is not serialized. Only the query parameters
                    // are sent.
                    binaryResponse = await this.api.GetDataAsync("AppLists/ReorderLists", q);
                    // The bytes are read with the same format and gzip flag that chose this
                    // branch.
                    var binaryResult = SerializationHelper.DeserializeStream<EntityResultV3<BaseResultV3>>(new MemoryStream(binaryResponse), responseDataFormat, useGZip);
                    if (binaryResult.ResultCode != EnumResultCode.Success)
                        throw new APIException<EntityResultV3<BaseResultV3>>(binaryResult, WebExceptionStatus.Success);
                    return binaryResult;
                }
                catch (WebException webException)
                {
                    try
                    {
                        EntityResultV3<BaseResultV3> webErrorResponse = null;
                        if (webException.Response != null)
                        {
                            // The whole error body is buffered so it can be parsed into a result
                            // the same way as a normal response.
                            binaryResponse = Raldavan.Common.StreamHelper.ReadToEnd(webException.Response.GetResponseStream(), false);
                            webErrorResponse = SerializationHelper.DeserializeStream<EntityResultV3<BaseResultV3>>(new MemoryStream(binaryResponse), responseDataFormat, useGZip);
                        }
                        // When there is no response, webErrorResponse is still null here and the
                        // exception is built around that null.
                        APIException<EntityResultV3<BaseResultV3>> exception = new APIException<EntityResultV3<BaseResultV3>>(webErrorResponse, webException.Status);
                        throw exception;
                    }
                    catch (APIException)
                    {
                        // Passes the exception built just above through instead of letting the
                        // next catch rewrap it.
                        throw;
                    }
                    catch (Exception)
                    {
                        // Unlike the text path, this fallback reports WebExceptionStatus.Success
                        // rather than the original web status.
                        APIException<EntityResultV3<BaseResultV3>> exception =
                            new APIException<EntityResultV3<BaseResultV3>>(
                                new EntityResultV3<BaseResultV3>
                                {
                                    ResultCode = EnumResultCode.InvalidServerResponseException
                                }, WebExceptionStatus.Success);
                        throw exception;
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // When GetDataAsync failed with a non-web error, binaryResponse is still
                        // null. new MemoryStream(null) then throws ArgumentNullException, which
                        // ends in the InvalidServerResponseException handler below.
                        EntityResultV3<BaseResultV3> webErrorResponseBody =
                            SerializationHelper.DeserializeStream<EntityResultV3<BaseResultV3>>(
                                new MemoryStream(binaryResponse), responseDataFormat, useGZip);
                        APIException<EntityResultV3<BaseResultV3>> exception =
                            new APIException<EntityResultV3<BaseResultV3>>(webErrorResponseBody,
                                                                                WebExceptionStatus.Success);
                        throw exception;
                    }
                    catch (APIException)
                    {
                        // Passes the exception built just above through instead of letting the
                        // next catch replace it.
                        throw;
                    }
                    catch (Exception)
                    {
                        // Used when the bytes cannot be parsed at all. It carries no DebugInfo
                        // because the body is binary.
                        APIException<EntityResultV3<BaseResultV3>> exception =
                            new APIException<EntityResultV3<BaseResultV3>>(
                                new EntityResultV3<BaseResultV3>
                                {
                                    ResultCode = EnumResultCode.InvalidServerResponseException
                                }, WebExceptionStatus.Success);
                        throw exception;
                    }
                }
            }
        }
        
        /// <summary>
        /// Asynchronous DeleteList. 
        /// </summary>
        public async Task<ActivityResultV3> DeleteListAsync(ListRequest req)
        {
            // DeleteList sends customerid along with the shared client fields and has no list-id
            // parameters.
            Query q = new Query();
            if (req != null)
            {
                q["customerid"] = this.format(req.CustomerId);
                q["token"] = this.format(req.Token);
                q["uniqueid"] = this.format(req.UniqueId);
                q["countrycode"] = this.format(req.CountryCode);
                q["osversion"] = this.format(req.OsVersion);
                q["clientversion"] = this.format(req.ClientVersion);
                q["currentuiculture"] = this.format(req.CurrentUICulture);
                q["currentculture"] = this.format(req.CurrentCulture);
                q["schemaversion"] = this.format(req.SchemaVersion);
                q["format"] = this.format(req.Format);
                q["networkinterfacetype"] = this.format(req.NetworkInterfaceType);
                q["screenpixelheight"] = this.format(req.ScreenPixelHeight);
                q["screenpixelwidth"] = this.format(req.ScreenPixelWidth);
                q["statistics"] = this.format(req.Statistics);
                q["nocache"] = this.format(req.NoCache);
                q["companionapp"] = this.format(req.CompanionApp);
                q["previewmode"] = this.format(req.PreviewMode);
                q["deviceid"] = this.format(req.DeviceId);
                q["region"] = this.format(req.Region);
                q["devicetype"] = this.format(req.DeviceType);
                q["platformfilter"] = this.format(req.PlatformFilter);
                q["clientplatform"] = this.format(req.ClientPlatform);
                q["clientappid"] = this.format(req.ClientAppId);
            }
            // No Output files, so we follow with a standard ResponseBody post
            string contentTypeEncoding;
            // Format and compression are chosen exactly as in ReorderListsAsync: Xml by default,
            // with the "format" and "compressed" values taken from the dictionary
            // AppendDefaultParameters returns.
            DataFormat responseDataFormat = DataFormat.Xml;
            bool useGZip = false;
            Dictionary<string, string> queryParams = this.api.AppendDefaultParameters(q);
            if (queryParams.TryGetValue("format", out contentTypeEncoding))
            {
                try
                {
                    responseDataFormat = (DataFormat)System.Enum.Parse(typeof(DataFormat), contentTypeEncoding, true);
                }
                catch (ArgumentException)
                {
                }
            }
            if (queryParams.TryGetValue("compressed", out contentTypeEncoding))
            {
                bool compressed;
                if (bool.TryParse(contentTypeEncoding, out compressed))
                {
                    useGZip = compressed;
                }
            }
            Dictionary<string, string> httpHeaders = new Dictionary<string, string>
                                                         {
                                                             { "Content-Type", DataFormatHelper.ConvertToContentType(responseDataFormat) },
                                                             {
                                                                 "Content-Encoding",
                                                                 useGZip
                                                                     ? "gzip"
                                                                     : (responseDataFormat == DataFormat.Protobuf
                                                                            ? "binary"
                                                                            : "UTF-8")
                                                             }
                                                         };
            // The text path applies only to a non-Protobuf format without gzip. Every other
            // combination goes through GetDataAsync.
            if (responseDataFormat != DataFormat.Protobuf && !useGZip)
            {
                // Unlike the reorder call, parameters travel as the query with no request body,
                // and the built headers are passed along.
                string textResponse = await this.api.GetTextAsync(
                    "AppLists/DeleteList",
                    parameters: q,
                    encoding: null,
                    uploadFiles: null,
                    requestHeaders: httpHeaders);
                // This method has no try/catch, so WebExceptions and parsing errors propagate to
                // the caller as they are.
                var textResult = SerializationHelper.Deserialize<ActivityResultV3>(textResponse, responseDataFormat);
                // A parsed result with any code other than Success is thrown as APIException with
                // WebExceptionStatus.Success, because the HTTP call itself succeeded.
                if (textResult.ResultCode != EnumResultCode.Success)
                    throw new APIException<ActivityResultV3>(textResult, WebExceptionStatus.Success);
                return textResult;
            }
            else
            {
                // The binary path sends only the query and does not pass the built headers.
                byte[] binaryResponse = await this.api.GetDataAsync("AppLists/DeleteList", q);
                // The same gzip flag that chose this branch tells DeserializeStream whether to
                // decompress the bytes.
                var binaryResult = SerializationHelper.DeserializeStream<ActivityResultV3>(new MemoryStream(binaryResponse), responseDataFormat, useGZip);
                if (binaryResult.ResultCode != EnumResultCode.Success)
                    throw new APIException<ActivityResultV3>(binaryResult, WebExceptionStatus.Success);
                return binaryResult;
            }
        }
    }
}

#pragma warning restore 1591
