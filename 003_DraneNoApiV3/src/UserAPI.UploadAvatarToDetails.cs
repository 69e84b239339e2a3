/*
 * Builds and sends requests to the User endpoints of a remote API. Each method copies a non-null
 * request's properties into a Query under fixed key names. It then lets the shared api helper
 * append its default parameters and reads format and compressed from that merged set. XML or
 * compressed replies are fetched as bytes and deserialized from a stream, and anything else is
 * fetched as text. Delete and Details turn any failure inside their request call into an
 * APIException carrying a result object, while the URL helpers only return an address and
 * UploadCoverPicture hands the query to a file post.
 */
using Raldavan.Common;
using Raldavan.Common.Resource;
using Raldavan.Common.REST;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using DraneNo.WindowsPhone8.Model;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.REST;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.Models.Responses;

namespace DraneNo.ApiV3
{
    public partial class UserAPI : DraneNoAPIV3Base
    {
        /// <summary>
        /// Returns the address of User/UploadAvatar built from the query, without sending anything.
        /// </summary>
        public string GetUrlForUploadAvatar(UploadImageRequest req = null, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 2000)
        {
            Query query = new Query();

            // A null req leaves the query empty before defaults are appended.
            if (req != null)
            {
                // Each property passes through format before it is stored. The later lookup of
                // "format" depends on these exact key spellings.
                query["image"] = format(req.Image);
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

            string val;
            // These defaults, JSON and uncompressed, hold when the merged parameters name no
            // format or an unrecognised one.
            DataFormat type = DataFormat.Json;
            bool compressed = false;

            // The lookups below read the dictionary this call returns, while the request itself is
            // built from query.
            var q = api.AppendDefaultParameters(query);
            
            if (q.TryGetValue("format", out val))
            {
                try
                {
                    // The parse ignores case, so "xml" and "XML" both give DataFormat.Xml. An
                    // unknown name such as "yaml" throws ArgumentException, which is swallowed, so
                    // type stays Json.
                    type = (DataFormat)Enum.Parse(typeof(DataFormat), val, true);
                }
                catch(ArgumentException)
                {
                }
            }

            if (q.TryGetValue("compressed", out val))
            {
                bool temp;
                // bool.TryParse accepts only the words true or false in any case. Values such as
                // "1" or "yes" fail, leaving compressed false.
                if (bool.TryParse(val, out temp))
                {
                    compressed = temp;
                }
            }
            
            return api.GetUrl("User/UploadAvatar", query);
        }

        /// <summary>
        /// Posts to User/UploadCoverPicture through api.PostFileAsync and returns the deserialized
        /// EntityChangedResultV3 as the helper gives it. notifyAfterBytes, notification and
        /// chunkTimeout (defaults 0, null and 2000) are passed straight through. No result code is
        /// checked here.
        /// </summary>
        public async Task<EntityChangedResultV3<UserV3>> UploadCoverPicture(UploadImageRequest req = null, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 2000)
        {
            Query query = new Query();

            if (req != null)
            {
                // The image value travels in the same query as the client metadata, using the same
                // keys as the avatar URL helper.
                query["image"] = format(req.Image);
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

            string val;
            DataFormat type = DataFormat.Json;
            bool compressed = false;

            // The format and compressed values taken from this merged dictionary follow the same
            // rules as in the avatar URL helper.
            var q = api.AppendDefaultParameters(query);
            
            if (q.TryGetValue("format", out val))
            {
                try
                {
                    type = (DataFormat)Enum.Parse(typeof(DataFormat), val, true);
                }
                catch(ArgumentException)
                {
                }
            }

            if (q.TryGetValue("compressed", out val))
            {
                bool temp;
                if (bool.TryParse(val, out temp))
                {
                    compressed = temp;
                }
            }
            
            // Because the call is awaited directly, any exception from the post reaches the caller
            // unchanged.
            return await api.PostFileAsync<EntityChangedResultV3<UserV3>>("User/UploadCoverPicture", query, notifyAfterBytes, notification, chunkTimeout);
        }

        /// <summary>
        /// Runs the same query-building steps as the avatar URL helper, but returns the address of
        /// User/UploadCoverPicture, the endpoint UploadCoverPicture posts to.
        /// </summary>
        public string GetUrlForUploadCoverPicture(UploadImageRequest req = null, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 2000)
        {
            Query query = new Query();

            if (req != null)
            {
                query["image"] = format(req.Image);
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

            string val;
            DataFormat type = DataFormat.Json;
            bool compressed = false;

            var q = api.AppendDefaultParameters(query);
            
            if (q.TryGetValue("format", out val))
            {
                try
                {
                    type = (DataFormat)Enum.Parse(typeof(DataFormat), val, true);
                }
                catch(ArgumentException)
                {
                }
            }

            if (q.TryGetValue("compressed", out val))
            {
                bool temp;
                if (bool.TryParse(val, out temp))
                {
                    compressed = temp;
                }
            }
            
            return api.GetUrl("User/UploadCoverPicture", query);
        }

        /// <summary>
        /// Sends User/Delete and returns the parsed BaseResultV3 only when its ResultCode is
        /// Success. Every other outcome inside the request block ends as an APIException. These
        /// include HTTP errors, non-success codes and unreadable bodies.
        /// </summary>
        public async Task<BaseResultV3> Delete(DeleteUserRequest req = null)
        {
            Query query = new Query();

            if (req != null)
            {
                // userid names the account, and the remaining keys are the shared client metadata.
                query["userid"] = format(req.UserId);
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

            string val;
            DataFormat type = DataFormat.Json;
            bool compressed = false;

            // format and compressed are resolved here exactly as in the URL helpers, and they
            // decide which branch below runs.
            var q = api.AppendDefaultParameters(query);
            
            if (q.TryGetValue("format", out val))
            {
                try
                {
                    type = (DataFormat)Enum.Parse(typeof(DataFormat), val, true);
                }
                catch(ArgumentException)
                {
                }
            }

            if (q.TryGetValue("compressed", out val))
            {
                bool temp;
                if (bool.TryParse(val, out temp))
                {
                    compressed = temp;
                }
            }
            
            // This is declared before the try so the catch-all can reparse whatever text arrived.
            string request_result = string.Empty;
            
            Dictionary<string, string> headers = new Dictionary<string, string>();
            // Content-Type follows the chosen format through DataFormatHelper.
            headers.Add("Content-Type", DataFormatHelper.ConvertToContentType(type));
            // Content-Encoding is "gzip" when compressed, otherwise "binary" for XML and "UTF-8"
            // for anything else. For example, format=xml with compressed=false gives "binary".
            headers.Add("Content-Encoding", compressed ? "gzip" : (type == DataFormat.Xml ? "binary" : "UTF-8"));

            // Only DeserializeStream is given the compressed flag, so XML or compressed replies
            // take the byte path. Uncompressed non-XML replies go through the string path.
            if (type == DataFormat.Xml || compressed )
            {
                // This is declared outside the try so the catch-all below can parse the bytes that
                // were received.
                byte[] requestResultBytes = null;

                try
                {
                    byte[] temp = await api.GetDataAsync("User/Delete", query);
                    requestResultBytes = temp;
                    // The bytes are parsed with the same format and compression that were
                    // requested.
                    var er = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(requestResultBytes), type, compressed);

                    if (er.ResultCode != EnumResultCode.Success)
                    {
                        // This APIException is not a WebException, so the catch-all below receives
                        // it. It parses the same bytes again and throws a new APIException with
                        // status Success.
                        throw new APIException<BaseResultV3>(er, WebExceptionStatus.Success);
                    }

                    return er;
                }
                catch (WebException ex)
                {
                    try
                    {
                        BaseResultV3 br = null;

                        // With no response the exception carries a null result. Otherwise the
                        // error body is read as bytes and parsed with the request's format and
                        // compression.
                        if (ex.Response != null)
                        {
                            var ret = ex.Response.GetResponseStream().ReadToEnd(false);

                            br = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(ret), type, compressed);
                        }

                        throw new APIException<BaseResultV3>(br, ex.Status);
                    }
                    catch (APIException)
                    {
                        // This lets the APIException just built pass through instead of being
                        // replaced by the generic one below.
                        throw;
                    }
                    catch (Exception)
                    {
                        // This is reached when the error body cannot be read or parsed, and it
                        // reports UnableToInterpretResult with status Success.
                        throw new APIException<BaseResultV3>(new BaseResultV3() { ResultCode = EnumResultCode.UnableToInterpretResult }, WebExceptionStatus.Success);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // If GetDataAsync failed before bytes arrived, requestResultBytes is null.
                        // MemoryStream then throws ArgumentNullException, and the catch below
                        // reports UnableToInterpretResult.
                        var br = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(requestResultBytes), type, compressed);

                        throw new APIException<BaseResultV3>(br, WebExceptionStatus.Success);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<BaseResultV3>(new BaseResultV3() { ResultCode = EnumResultCode.UnableToInterpretResult }, WebExceptionStatus.Success);
                    }
                }
            }
            else
            {
                try
                {
                    // On the string path the whole reply is read as text and kept in
                    // request_result for the catch blocks.
                    string temp = await api.GetAsync("User/Delete", query);
                    request_result = temp;
                    var er = SerializationHelper.Deserialize<BaseResultV3>(request_result, type);

                    if (er.ResultCode != EnumResultCode.Success)
                    {
                        // On a non-success code the same text is parsed again as BaseResultV3 to
                        // build the exception.
                        var br = SerializationHelper.Deserialize<BaseResultV3>(request_result, type);

                        throw new APIException<BaseResultV3>(br, WebExceptionStatus.Success);
                    }

                    return er;
                }
                catch (WebException ex)
                {
                    // This is declared before the try so the fallback below can put the raw error
                    // text in DebugInfo.
                    string ret = null;

                    try
                    {
                        BaseResultV3 br = null;

                        if (ex.Response != null)
                        {
                            // The error body is read as text and parsed with the request's format.
                            ret = ex.Response.GetResponseStream().ReadToEnd();

                            br = SerializationHelper.Deserialize<BaseResultV3>(ret, type);

                            // When Deserialize returns null, the HTTP status decides the code. A
                            // 404 becomes NotFound, and anything else, such as a 500, becomes
                            // UnableToInterpretResult with the raw text in DebugInfo.
                            if (br == null)
                            {
                                var httpres = ex.Response as HttpWebResponse;
                                if (httpres != null && httpres.StatusCode == HttpStatusCode.NotFound)
                                {
                                    br = new BaseResultV3() { ResultCode = EnumResultCode.NotFound };
                                }
                                else
                                {
                                    br = new BaseResultV3() { ResultCode = EnumResultCode.UnableToInterpretResult, DebugInfo = ret };
                                }
                            }
                        }
                        else
                        {
                            // A WebException without a response is reported as NotFound, keeping
                            // the exception's own status.
                            br = new BaseResultV3() { ResultCode = EnumResultCode.NotFound };
                        }

                        throw new APIException<BaseResultV3>(br, ex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // If reading the stream itself threw, ret is still null. DebugInfo then
                        // holds nothing while the original WebException status is kept.
                        throw new APIException<BaseResultV3>(new BaseResultV3() { ResultCode = EnumResultCode.UnableToInterpretResult, DebugInfo = ret }, ex.Status);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // This also receives the APIException thrown above for a non-success code,
                        // parsing request_result again and throwing a fresh APIException with
                        // status Success.
                        var br = SerializationHelper.Deserialize<BaseResultV3>(request_result, type);

                        throw new APIException<BaseResultV3>(br, WebExceptionStatus.Success);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // This last fallback carries an ErrorResultV3 rather than a BaseResultV3,
                        // with the received text in DebugInfo.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3() { ResultCode = EnumResultCode.UnableToInterpretResult, DebugInfo = request_result }, WebExceptionStatus.Success);
                    }
                }
            }
        }

        /// <summary>
        /// Fetches User/Details and returns EntityResultV3&lt;UserV3&gt; when its ResultCode is
        /// Success, following the same fetch and error flow as Delete. Non-success results are
        /// thrown with WebExceptionStatus.UnknownError rather than Success. The byte-path fallbacks
        /// report EnumResultCode.Unknown instead of UnableToInterpretResult.
        /// </summary>
        public async Task<EntityResultV3<UserV3>> Details(UserDetailsRequest req = null)
        {
            Query query = new Query();

            if (req != null)
            {
                // userid, username, firstname and lastname are the lookup fields. Any of them may
                // be null, in which case format receives null.
                query["userid"] = format(req.UserId);
                query["username"] = format(req.Username);
                query["firstname"] = format(req.Firstname);
                query["lastname"] = format(req.Lastname);
                // Each of the *Information enum values is cast to int?, so format gets its numeric
                // value, or null when the property is null. These keys keep the mixed case exactly
                // as written.
                query["broadcasterInformation"] = format((int?)req.BroadcasterInformation);
                query["credentialsInformation"] = format((int?)req.CredentialsInformation);
                query["userpermissionsInformation"] = format((int?)req.UserpermissionsInformation);
                query["showinformation"] = format((int?)req.Showinformation);
                query["socialnetworkmembershipInformation"] = format((int?)req.SocialnetworkmembershipInformation);
                query["tracklistmembershipInformation"] = format((int?)req.TracklistmembershipInformation);
                query["privatelistmembershipInformation"] = format((int?)req.PrivatelistmembershipInformation);
                query["externallinkmembershipInformation"] = format((int?)req.ExternallinkmembershipInformation);
                query["invitationInformation"] = format((int?)req.InvitationInformation);
                query["uploadInformation"] = format((int?)req.UploadInformation);
                // From here on the keys are the same client metadata used by every method.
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

            string val;
            DataFormat type = DataFormat.Json;
            bool compressed = false;

            // The merged dictionary is read only for format and compressed, while query is what
            // GetDataAsync or GetAsync receives.
            var q = api.AppendDefaultParameters(query);
            
            if (q.TryGetValue("format", out val))
            {
                try
                {
                    type = (DataFormat)Enum.Parse(typeof(DataFormat), val, true);
                }
                catch(ArgumentException)
                {
                }
            }

            if (q.TryGetValue("compressed", out val))
            {
                bool temp;
                if (bool.TryParse(val, out temp))
                {
                    compressed = temp;
                }
            }
            
            string request_result = string.Empty;
            
            Dictionary<string, string> headers = new Dictionary<string, string>();
            // The headers are built with the same rule as in Delete, for example "gzip" whenever
            // compressed is true, whatever the format.
            headers.Add("Content-Type", DataFormatHelper.ConvertToContentType(type));
            headers.Add("Content-Encoding", compressed ? "gzip" : (type == DataFormat.Xml ? "binary" : "UTF-8"));

            if (type == DataFormat.Xml || compressed )
            {
                byte[] requestResultBytes = null;

                try
                {
                    // The byte path is used for XML or compressed replies, as in Delete.
                    byte[] temp = await api.GetDataAsync("User/Details", query);
                    requestResultBytes = temp;
                    var er = SerializationHelper.DeserializeStream<EntityResultV3<UserV3>>(new MemoryStream(requestResultBytes), type, compressed);

                    // On a non-success code the bytes are parsed a second time as BaseResultV3.
                    // The exception therefore carries the base result rather than the entity.
                    if (er.ResultCode != EnumResultCode.Success)
                    {
                        var br = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(requestResultBytes), type, compressed);

                        // Because it is thrown inside the try, this exception is caught by the
                        // catch-all below, which parses the bytes again and rethrows with status
                        // UnknownError.
                        throw new APIException<BaseResultV3>(br, WebExceptionStatus.UnknownError);
                    }

                    return er;
                }
                catch (WebException ex)
                {
                    try
                    {
                        BaseResultV3 br = null;

                        if (ex.Response != null)
                        {
                            // The error body is read as bytes and parsed with the request's format
                            // and compression. A missing response leaves br null inside the
                            // exception.
                            var ret = ex.Response.GetResponseStream().ReadToEnd(false);

                            br = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(ret), type, compressed);
                        }

                        throw new APIException<BaseResultV3>(br, ex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // An unreadable error body gives code Unknown with status UnknownError,
                        // dropping the WebException's own status.
                        throw new APIException<BaseResultV3>(new BaseResultV3() { ResultCode = EnumResultCode.Unknown }, WebExceptionStatus.UnknownError);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // A null requestResultBytes makes MemoryStream throw, which ends in the
                        // Unknown fallback below.
                        var br = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(requestResultBytes), type, compressed);

                        throw new APIException<BaseResultV3>(br, WebExceptionStatus.UnknownError);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<BaseResultV3>(new BaseResultV3() { ResultCode = EnumResultCode.Unknown }, WebExceptionStatus.UnknownError);
                    }
                }
            }
            else
            {
                try
                {
                    // On the string path the reply text is kept in request_result so the catch-all
                    // can reparse it.
                    string temp = await api.GetAsync("User/Details", query);
                    request_result = temp;
                    var er = SerializationHelper.Deserialize<EntityResultV3<UserV3>>(request_result, type);

                    if (er.ResultCode != EnumResultCode.Success)
                    {
                        // The same text is parsed again as BaseResultV3, so the exception carries
                        // the common result fields.
                        var br = SerializationHelper.Deserialize<BaseResultV3>(request_result, type);

                        throw new APIException<BaseResultV3>(br, WebExceptionStatus.UnknownError);
                    }

                    return er;
                }
                catch (WebException ex)
                {
                    // This is kept outside the try so the fallback can report the raw error text
                    // in DebugInfo.
                    string ret = null;

                    try
                    {
                        BaseResultV3 br = null;

                        if (ex.Response != null)
                        {
                            ret = ex.Response.GetResponseStream().ReadToEnd();

                            br = SerializationHelper.Deserialize<BaseResultV3>(ret, type);

                            // A null parse result is classified by HTTP status: 404 becomes
                            // NotFound, and anything else becomes UnableToInterpretResult with the
                            // raw body in DebugInfo.
                            if (br == null)
                            {
                                var httpres = ex.Response as HttpWebResponse;
                                if (httpres != null && httpres.StatusCode == HttpStatusCode.NotFound)
                                {
                                    br = new BaseResultV3() { ResultCode = EnumResultCode.NotFound };
                                }
                                else
                                {
                                    br = new BaseResultV3() { ResultCode = EnumResultCode.UnableToInterpretResult, DebugInfo = ret };
                                }
                            }
                        }
                        else
                        {
                            // A WebException with no response is reported as NotFound.
                            br = new BaseResultV3() { ResultCode = EnumResultCode.NotFound };
                        }

                        throw new APIException<BaseResultV3>(br, ex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // This is reached if reading or parsing the error body threw. ret holds
                        // whatever text was read before the failure, or null.
                        throw new APIException<BaseResultV3>(new BaseResultV3() { ResultCode = EnumResultCode.UnableToInterpretResult, DebugInfo = ret }, ex.Status);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // This also receives the APIException thrown for a non-success code,
                        // reparsing request_result and rethrowing with status UnknownError.
                        var br = SerializationHelper.Deserialize<BaseResultV3>(request_result, type);

                        throw new APIException<BaseResultV3>(br, WebExceptionStatus.UnknownError);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // As in Delete, the final fallback carries an ErrorResultV3 with the
                        // received text in DebugInfo, here with status UnknownError.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3() { ResultCode = EnumResultCode.UnableToInterpretResult, DebugInfo = request_result }, WebExceptionStatus.UnknownError);
                    }
                }
            }
        }
    }
}
