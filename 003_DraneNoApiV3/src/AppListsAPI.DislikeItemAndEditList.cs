/*
 * Calls two app-list endpoints, AppLists/DislikeAppListItem and AppLists/EditList, through the api
 * client held by the base class. Each method copies the request's fields into a Query, merges in
 * defaults with api.AppendDefaultParameters, and reads the merged "format" and "compressed" values
 * to choose a path. The text path uses GetAsync and string deserialization; the binary path uses
 * GetDataAsync and stream deserialization. A reply whose ResultCode is not Success, an HTTP error
 * or a parse failure leaves the method as an APIException wrapping a result object, so a value is
 * returned only on success.
 */
using Raldavan.Common;
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.REST;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace DraneNo.ApiV3
{
    public partial class AppListsAPI : DraneNoAPIV3Base
    {
        /// <summary>
        /// Sends a dislike for one item of an app list and returns the server's BaseResultV3. A
        /// null req still sends a request, carrying only whatever defaults AppendDefaultParameters
        /// adds.
        /// </summary>
        public async Task<BaseResultV3> DislikeAppListItemAsync(AppListItemRequest req)
        {
            Query query = new Query();

            if (req != null)
            {
                // The three ids name the list, its publisher and the item; the remaining keys
                // describe the client, device and session.
                query["applistid"] = format(req.AppListId);
                query["publisherid"] = format(req.PublisherId);
                query["applistitemid"] = format(req.AppListItemId);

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

            // With no usable "format" value this default is kept. Whether the text or the binary
            // branch then runs depends on which DataFormat member the default is.
            DataFormat resultFormat = default(DataFormat);
            bool resultCompression = false;

            // The format and compression flags are read from the merged result, but the request
            // calls below pass query itself.
            var resultQuery = api.AppendDefaultParameters( query );
            string resultStr;

            if (resultQuery.TryGetValue("format", out resultStr))
            {
                // The parse ignores case, so "JSON" and "json" are treated alike. A value that
                // names no DataFormat member throws ArgumentException, which is swallowed, and the
                // earlier value is kept.
                try{ resultFormat = (DataFormat)Enum.Parse(typeof(DataFormat), resultStr, true); }catch(ArgumentException){}
            }

            if (resultQuery.TryGetValue("compressed", out resultStr))
            {
                bool tmp;
                // bool.TryParse accepts only "true" or "false" in any case. For example "1" or
                // "yes" fails and leaves compression off.
                if (bool.TryParse(resultStr, out tmp))
                {
                    resultCompression = tmp;
                }
            }

            // The Content-Encoding value follows a fixed order: compressed gives "gzip" whatever
            // the format; otherwise Binary gives "binary"; any other format gives "UTF-8".
            var headerContent = new Dictionary<string, string> {
                { "Content-Type", DataFormatHelper.ConvertToContentType(resultFormat) },
                { "Content-Encoding", resultCompression ? "gzip" : resultFormat == DataFormat.Binary ? "binary" : "UTF-8" } //ex: application/json or application/json; charset=binary
            };

            // The text path runs only for an uncompressed, non-binary format. A compressed JSON
            // reply, for example, takes the binary branch, where the compression flag is passed to
            // the deserializer.
            if (resultFormat != DataFormat.Binary && !resultCompression) //Text Content
            {
                BaseResultV3 res = null;
                // Starts as an empty string so the general handler below always has something to
                // parse or report, even if the call threw before any text arrived.
                string text = string.Empty;
               
                try
                {
                    text = await api.GetAsync("AppLists/DislikeAppListItem", query);

                    res = SerializationHelper.Deserialize<BaseResultV3>(text, resultFormat);

                    // This try has no catch for APIException, so the exception thrown here goes to
                    // the general handler below. That handler parses text again and throws an
                    // equivalent APIException with WebExceptionStatus.Success.
                    if (res.ResultCode != EnumResultCode.Success)
                    {
                        res = SerializationHelper.Deserialize<BaseResultV3>(text, resultFormat);
                        throw new APIException<BaseResultV3>(res, WebExceptionStatus.Success);
                    }

                }
                catch (WebException ex)
                {
                    // Declared outside the inner try so the fallback handler can still put
                    // whatever body was read into DebugInfo.
                    string errorBody = null;

                    try
                    {
                        BaseResultV3 errRes = null;
                        if (ex.Response != null)
                        {
                            bool isGzipped = false;
                            // Only an exact "gzip" header turns on decompression; any other
                            // encoding is read as plain UTF-8 text.
                            if (ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip") isGzipped = true;

                            using (var stream = ex.Response.GetResponseStream())
                            {
                                using (var resultStream = isGzipped ? new GZipStream(stream, CompressionMode.Decompress) : stream)
                                {
                                    using (StreamReader reader = new StreamReader(resultStream, Encoding.UTF8))
                                    {
                                        errorBody = reader.ReadToEnd();
                                    }
                                }
                            }

                            // The error body is parsed in the same format as a normal reply. A
                            // null result falls back to the HTTP status below.
                            errRes = SerializationHelper.Deserialize<BaseResultV3>(errorBody, resultFormat);

                            if (errRes == null)
                            {
                                var resp = ex.Response as HttpWebResponse;
                                // A 404 with no parseable body maps to ErrorCodeServer.NotFound,
                                // cast into the EnumResultCode range. Any other status becomes a
                                // generic Error carrying the raw body.
                                if (resp != null && resp.StatusCode == HttpStatusCode.NotFound)
                                {
                                    errRes = new BaseResultV3 { ResultCode = (EnumResultCode)ErrorCodeServer.NotFound };
                                }
                                else
                                {
                                    errRes = new BaseResultV3 { ResultCode = EnumResultCode.Error, DebugInfo = errorBody };
                                }
                            }
                        }
                        else
                        {
                            // A WebException with no response, such as a failed connection, is
                            // also reported as NotFound.
                            errRes = new BaseResultV3 { ResultCode = (EnumResultCode)ErrorCodeServer.NotFound };
                        }

                        // Keeps the WebException's Status so callers can tell transport failures
                        // from server replies.
                        throw new APIException<BaseResultV3>(errRes, ex.Status);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        // Reached when reading the stream or parsing the body throws. The catch
                        // just above lets the intended APIException pass through unchanged.
                        throw new APIException<BaseResultV3>(new BaseResultV3 { ResultCode = EnumResultCode.Error, DebugInfo = errorBody }, ex.Status);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // Covers failures other than WebException, including the non-success
                        // APIException from above. The text is parsed again; if that parse throws,
                        // the catch below reports an ErrorResultV3 instead, so callers can receive
                        // either generic APIException type.
                        var tmp = SerializationHelper.Deserialize<BaseResultV3>(text, resultFormat);
                        throw new APIException<BaseResultV3>(tmp, WebExceptionStatus.Success);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        throw new APIException<ErrorResultV3>(new ErrorResultV3 { ResultCode = EnumResultCode.Error, DebugInfo = text }, WebExceptionStatus.Success);
                    }
                }

                // Reached only when the reply parsed and its ResultCode was Success.
                return res;
            }
            else //Binary Content
            {
                byte[] resBinary = null;
                try
                {
                    // The raw bytes are wrapped in a MemoryStream, and the deserializer gets both
                    // the format and the compression flag.
                    resBinary = await api.GetDataAsync("AppLists/DislikeAppListItem", query);
                    var binaryResult = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(resBinary), resultFormat, resultCompression);
                    // As in the text path, this throw is caught by the general handler below,
                    // which deserializes resBinary again and rethrows it.
                    if (binaryResult.ResultCode != EnumResultCode.Success)
                        throw new APIException<BaseResultV3>(binaryResult, WebExceptionStatus.Success);
                    return binaryResult;
                }
                catch (WebException ex)
                {
                    byte[] textData = null;

                    try
                    {
                        BaseResultV3 res = null;
                        if (ex.Response != null)
                        {
                            // The error body is read fully into memory first, so a failed parse
                            // still leaves textData set.
                            textData = StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
                            res = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(textData), resultFormat, resultCompression);
                        }

                        // With no response, res stays null and the exception carries a null result
                        // with the original status.
                        throw new APIException<BaseResultV3>(res, ex.Status);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        // Unlike the text path, this fallback reports WebExceptionStatus.Success
                        // rather than ex.Status.
                        throw new APIException<BaseResultV3>(new BaseResultV3 { ResultCode = EnumResultCode.Error }, WebExceptionStatus.Success);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // If GetDataAsync threw, resBinary is still null, so this parse attempt
                        // fails and the catch below throws a generic Error result.
                        var tmp = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(resBinary), resultFormat, resultCompression);
                        throw new APIException<BaseResultV3>(tmp, WebExceptionStatus.Success);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        throw new APIException<BaseResultV3>(new BaseResultV3 { ResultCode = EnumResultCode.Error }, WebExceptionStatus.Success);
                    }
                }
            }
        }


        /// <summary>
        /// Edits an app list and returns the updated list wrapped in a result. As in
        /// DislikeAppListItemAsync, a reply with a non-success ResultCode is thrown.
        /// </summary>
        public async Task<EntityResultV3<AppListV3>> EditListAsync(EditListRequest req)
        {
            Query query = new Query();

            if (req != null)
            {
                // Keys come from members of S; the fields match those of the dislike call, minus
                // the item id.
                query[S.App_list_id] = format(req.AppListId);
                query[S.Publisher_id] = format(req.PublisherId);

                query[S.Token] = format(req.Token);
                query[S.Unique_id] = format(req.UniqueId);
                query[S.Country_Code] = format(req.CountryCode);
                query[S.Os_version] = format(req.OsVersion);
                query[S.Client_version] = format(req.ClientVersion);
                query[S.Current_UI_culture] = format(req.CurrentUICulture);
                query[S.Current_culture] = format(req.CurrentCulture);
                query[S.Schemaversion] = format(req.SchemaVersion);
                query[S.Format] = format(req.Format);
                query[S.Network_interface_type] = format(req.NetworkInterfaceType);
                query[S.Screen_pixel_height] = format(req.ScreenPixelHeight);
                query[S.Screen_pixel_width] = format(req.ScreenPixelWidth);
                query[S.Statistics] = format(req.Statistics);
                query[S.no_cache] = format(req.NoCache);
                query[S.Companion_app] = format(req.CompanionApp);
                query[S.Preview_mode] = format(req.PreviewMode);
                query[S.Device_id] = format(req.DeviceId);
                query[S.Region] = format(req.Region);
                query[S.Device_type] = format(req.DeviceType);
                query[S.Platformfilter] = format(req.PlatformFilter);
                query[S.Client_platform] = format(req.ClientPlatform);
                query[S.Client_app_id] = format(req.ClientAppId);
            }

            // Binary is the default here, so with no "format" value, or one that does not parse,
            // the request takes the binary branch.
            DataFormat resultFormat = DataFormat.Binary;
            bool resultCompression = false;

            var resultQuery = api.AppendDefaultParameters( query );
            string resultStr;

            if (resultQuery.TryGetValue(S.format, out resultStr))
            {
                try{ resultFormat = (DataFormat)Enum.Parse(typeof(DataFormat), resultStr, true); }catch(ArgumentException){}
            }

            if (resultQuery.TryGetValue(S.compressed, out resultStr))
            {
                bool tmp;
                if (bool.TryParse(resultStr, out tmp))
                {
                    resultCompression = tmp;
                }
            }

            var headerContent = new Dictionary<string, string> {
                { "Content-Type", DataFormatHelper.ConvertToContentType(resultFormat) },
                { "Content-Encoding", resultCompression ? "gzip" : resultFormat == DataFormat.Binary ? "binary" : "UTF-8" } //ex: application/json or application/json; charset=binary
            };

            if (resultFormat != DataFormat.Binary && !resultCompression) //Text Content
            {
                EntityResultV3<AppListV3> res = null;
                string text = string.Empty;
               
                try
                {
                    // The reply is expected to hold the edited AppListV3 inside an EntityResultV3.
                    text = await api.GetAsync("AppLists/EditList", query);

                    // As in DislikeAppListItemAsync, a code other than Success is thrown.
                    res = SerializationHelper.Deserialize<EntityResultV3<AppListV3>>(text, resultFormat);
                    if (res.ResultCode != EnumResultCode.Success)
                        throw new APIException<EntityResultV3<AppListV3>>(res, WebExceptionStatus.Success);

                }
                catch (APIException) { throw; }
                catch (WebException ex)
                {
                    string errorBody = null;

                    try
                    {
                        EntityResultV3<AppListV3> errRes = null;
                        if (ex.Response != null)
                        {
                            bool isGzipped = false;
                            if (ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip") isGzipped = true;

                            using (var stream = ex.Response.GetResponseStream())
                            {
                                using (var resultStream = isGzipped ? new GZipStream(stream, CompressionMode.Decompress) : stream)
                                {
                                    using (StreamReader reader = new StreamReader(resultStream, Encoding.UTF8))
                                    {
                                        errorBody = reader.ReadToEnd();
                                    }
                                }
                            }

                            // A parsed error body keeps the server's own ResultCode and details;
                            // only a null parse falls through to the status-based choice.
                            errRes = SerializationHelper.Deserialize<EntityResultV3<AppListV3>>(errorBody, resultFormat);

                            if (errRes == null)
                            {
                                var resp = ex.Response as HttpWebResponse;
                                if (resp != null && resp.StatusCode == HttpStatusCode.NotFound)
                                {
                                    errRes = new EntityResultV3<AppListV3> { ResultCode = (EnumResultCode)ErrorCodeServer.NotFound };
                                }
                                else
                                {
                                    errRes = new EntityResultV3<AppListV3> { ResultCode = EnumResultCode.Error, DebugInfo = errorBody };
                                }
                            }
                        }
                        else
                        {
                            // As in the dislike call, a missing response is reported as NotFound
                            // together with ex.Status.
                            errRes = new EntityResultV3<AppListV3> { ResultCode = (EnumResultCode)ErrorCodeServer.NotFound };
                        }

                        throw new APIException<EntityResultV3<AppListV3>>(errRes, ex.Status);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        throw new APIException<EntityResultV3<AppListV3>>(new EntityResultV3<AppListV3> { ResultCode = EnumResultCode.Error, DebugInfo = errorBody }, ex.Status);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // Reached on non-WebException failures such as a null parse result. Here
                        // the status is UnknownError, not the Success used by the dislike call.
                        var tmp = SerializationHelper.Deserialize<EntityResultV3<AppListV3>>(text, resultFormat);
                        throw new APIException<EntityResultV3<AppListV3>>(tmp, WebExceptionStatus.UnknownError);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        throw new APIException<ErrorResultV3>(new ErrorResultV3 { ResultCode = EnumResultCode.Error, DebugInfo = text }, WebExceptionStatus.UnknownError);
                    }
                }

                // Returned only when the reply parsed with ResultCode Success.
                return res;
            }
            else //Binary Content
            {
                byte[] resBinary = null;
                try
                {
                    // Uses the same endpoint as the text path, but fetches raw bytes.
                    resBinary = await api.GetDataAsync("AppLists/EditList", query);
                    var binaryResult = SerializationHelper.DeserializeStream<EntityResultV3<AppListV3>>(new MemoryStream(resBinary), resultFormat, resultCompression);
                    if (binaryResult.ResultCode != EnumResultCode.Success)
                        throw new APIException<EntityResultV3<AppListV3>>(binaryResult, WebExceptionStatus.Success);
                    return binaryResult;
                }
                catch (APIException) { throw; }
                catch (WebException ex)
                {
                    byte[] textData = null;

                    try
                    {
                        EntityResultV3<AppListV3> res = null;
                        if (ex.Response != null)
                        {
                            // Reads the whole error stream into a byte array before deserializing,
                            // using the same format and compression flag as a normal reply.
                            textData = ex.Response.GetResponseStream().ReadToEnd();
                            res = SerializationHelper.DeserializeStream<EntityResultV3<AppListV3>>(new MemoryStream(textData), resultFormat, resultCompression);
                        }

                        throw new APIException<EntityResultV3<AppListV3>>(res, ex.Status);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        // Any failure while reading or parsing the error body becomes a generic
                        // Error marked UnknownError.
                        throw new APIException<EntityResultV3<AppListV3>>(new EntityResultV3<AppListV3> { ResultCode = EnumResultCode.Error }, WebExceptionStatus.UnknownError);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // resBinary is null when GetDataAsync itself threw, so this parse attempt
                        // fails and leads to the generic Error below.
                        var tmp = SerializationHelper.DeserializeStream<EntityResultV3<AppListV3>>(new MemoryStream(resBinary), resultFormat, resultCompression);
                        throw new APIException<EntityResultV3<AppListV3>>(tmp, WebExceptionStatus.UnknownError);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        throw new APIException<EntityResultV3<AppListV3>>(new EntityResultV3<AppListV3> { ResultCode = EnumResultCode.Error }, WebExceptionStatus.UnknownError);
                    }
                }
            }
        }
    }
}
