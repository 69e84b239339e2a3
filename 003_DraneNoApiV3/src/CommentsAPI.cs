/*
 * Wraps three comment endpoints, Comments/Create, Comments/Delete and Comments/List, as async
 * calls, each with a matching URL builder over the injected IApi. Each call copies the request's
 * properties into a Query under lower-case keys and lets the api append default parameters. It
 * then reads the "format" and "compressed" entries back to choose how the reply is fetched and
 * decoded: as bytes through GetDataAsync when the format is Binary or compressed is set, and as
 * text through GetAsync otherwise. On the text path, any decoded ResultCode other than Success
 * becomes an APIException. On both paths, transport and parse failures become an APIException
 * carrying a result object with a ResultCode and, where text was read, DebugInfo. The GetUrlFor
 * methods build the same query and return the endpoint URL without sending anything.
 */
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.REST;
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
using DataFormatHelper = DraneNo.WindowsPhone8.Model.REST.DataFormatHelper;

namespace DraneNo.ApiV3
{
    /// <summary>
    /// Comments related api includes features like write comments on list etc
    /// </summary>
    public class CommentsAPI : DraneNoAPIV3Base
    {
        /// <summary>
        /// Hands the IApi to the base class. The this.api and this.format members used below come
        /// from that base; this class adds no state of its own, so one instance can serve any
        /// number of calls.
        /// </summary>
        public CommentsAPI(IApi api) : base(api)
        { }
        

        /// <summary>
        /// Write comment on applist item with mandatory information.
        /// </summary>
        /// <returns>EntityResultV3 of CommentV3</returns>
        public async Task<EntityResultV3<CommentV3>> Create(CreateCommentRequest req = null)
        {
            // Starts empty. With req null no request fields are added, and the call relies
            // entirely on what AppendDefaultParameters supplies.
            var query = new Query();
            if (req != null)
            {
                // Every property passes through the base format helper before it is stored, so
                // ids, flags and pixel sizes all reach the query in one shared string form. The
                // key names are the query-string names sent to the endpoint.
                query["text"] = this.format(req.Text);
                query["applistid"] = this.format(req.AppListId); 
                query["publisherid"] = this.format(req.PublisherId); 
                query["applistitemid"] = this.format(req.AppListItemId); 
                query["token"] = this.format(req.Token); 
                query["uniqueid"] = this.format(req.UniqueId); 
                query["countrycode"] = this.format(req.CountryCode); 
                query["osversion"] = this.format(req.OsVersion); 
                query["clientversion"] = this.format(req.ClientVersion); 
                query["currentuiculture"] = this.format(req.CurrentUICulture); 
                query["currentculture"] = this.format(req.CurrentCulture); 
                query["schemaversion"] = this.format(req.SchemaVersion); 
                // The request's own Format value is written under "format". That is the key read
                // back after the defaults are appended to decide between the byte path and the
                // text path.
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
            
            // Defaults are appended after the request fields. The returned dictionary is consulted
            // only for "format" and "compressed"; the calls further down pass query itself.
            var defaultQuery = this.api.AppendDefaultParameters(query);
            String strFormat;
            // Xml is the fallback when there is no "format" entry or its text names no DataFormat
            // member.
            DataFormat format = DataFormat.Xml;
            if (defaultQuery.TryGetValue("format", out strFormat))
            {
                // Parsing ignores case, so "binary", "Binary" and "BINARY" all give
                // DataFormat.Binary. An unknown name throws ArgumentException, as does null
                // through ArgumentNullException, which derives from it. Either way the exception
                // is swallowed and format stays Xml.
                try { format = (DataFormat)Enum.Parse(typeof(DataFormat), strFormat, true); } catch (ArgumentException) { }
            }
            String strCompressed;
            Boolean compressed = false;
            if (defaultQuery.TryGetValue("compressed", out strCompressed))
            {
                // TryParse accepts only "true" or "false", in any case. For example, "True" gives
                // true, while "1" or "yes" fail and leave compressed at false, so those requests
                // take the text path unless the format is Binary.
                Boolean.TryParse(strCompressed, out compressed);
            }
            
            // Content-Encoding is picked in order. Compressed wins and gives "gzip", even for
            // Binary. Otherwise Binary gives "binary", and any other format gives "UTF-8".
            // Example: Xml with compressed true gives "gzip", and Binary with compressed false
            // gives "binary".
            Dictionary<String, String> headers = new Dictionary<string, string>()
            {
                { "Content-Type", format.ConvertToContentType() },
                { "Content-Encoding", compressed ? "gzip" : format == DataFormat.Binary ? "binary" : "UTF-8" },
            };
            // Either condition alone selects raw bytes, so the serializer can decompress or decode
            // binary data itself. Example: Xml with compressed true still takes this branch, and
            // DeserializeStream is then called with compressed true.
            if (format == DataFormat.Binary || compressed)
            {
                // Declared outside the try so the general handler can decode it again. If
                // GetDataAsync itself threw, it is still null at that point.
                Byte[] result = null;
                try
                {
                    
                    // Endpoint path and query are the only inputs; the Dictionary cast relies on
                    // Query converting to or deriving from Dictionary<String, String>.
                    result = await this.api.GetDataAsync("Comments/Create", (Dictionary<String, String>)query);
                    // Unlike the text path, the ResultCode is not checked here. A reply that
                    // decodes is returned whatever its code, so callers must inspect ResultCode
                    // themselves on this path.
                    return (EntityResultV3<CommentV3>)SerializationHelper.DeserializeStream<EntityResultV3<CommentV3>>(new MemoryStream(result), format, compressed);
                }
                catch (WebException we)
                {
                    Byte[] payload = null;
                    try
                    {
                        EntityResultV3<CommentV3> errorResult = null;
                        // Without a response object, as with a failed connection, errorResult
                        // stays null. The APIException then carries a null result together with
                        // the WebException status.
                        if (we.Response != null)
                        {
                            // The error body is read in full and decoded with the same format and
                            // compression flags that a normal reply would use. A body in some
                            // other encoding fails to decode and ends in the UnknownError case
                            // below.
                            payload = Raldavan.Common.StreamHelper.ReadToEnd(we.Response.GetResponseStream());
                            errorResult = (EntityResultV3<CommentV3>)SerializationHelper.DeserializeStream<EntityResultV3<CommentV3>>(new MemoryStream(payload), format, compressed);
                        }
                        // Thrown inside the inner try so that the catch (APIException) clause
                        // below rethrows it unchanged. The general catch would otherwise replace
                        // it with UnknownError.
                        throw new APIException<EntityResultV3<CommentV3>>(errorResult, we.Status);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        // Any failure while reading or decoding the error body ends here as
                        // UnknownError. Its status is Success, so the original WebException status
                        // is not passed on from this branch.
                        throw new APIException<EntityResultV3<CommentV3>>(new EntityResultV3<CommentV3>
                                                                          {
                                                                              ResultCode = EnumResultCode.UnknownError
                                                                          }, WebExceptionStatus.Success);
                    }
                }
                catch (Exception)
                {
                    // Reached when the fetch or the decode fails with something other than a
                    // WebException. The bytes are decoded once more; if that works, the result is
                    // thrown as an APIException instead of being returned.
                    try
                   {
                   
                       // If result is still null because GetDataAsync threw, new
                       // MemoryStream(null) throws ArgumentNullException, which lands in the
                       // UnknownError branch just below.
                       var parsedComments = (EntityResultV3<CommentV3>)SerializationHelper.DeserializeStream<EntityResultV3<CommentV3>>(new MemoryStream(result), format, compressed);
                       throw new APIException<EntityResultV3<CommentV3>>(parsedComments, WebExceptionStatus.Success);
                   }
                   catch (APIException) { throw; }
                   catch (Exception)
                   {
                       // The final fallback for the byte path carries no DebugInfo, since no text
                       // form of the reply exists here.
                       throw new APIException<EntityResultV3<CommentV3>>(new EntityResultV3<CommentV3>
                       {
                           ResultCode = EnumResultCode.UnknownError
                       }, WebExceptionStatus.Success);
                   }
                    
                }
                
            }
            else
            {
                // Starts as an empty string, so the general handler always has text to decode and
                // place in DebugInfo, even when GetAsync never returned.
                var result = string.Empty;
                try
                {

                    // The reply is taken as a string and decoded by format alone; no decompression
                    // happens on this path because compressed was false to get here.
                    result = await this.api.GetAsync("Comments/Create", (Dictionary<String, String>)query);

                    // Holds the whole decoded reply, successful or not. If Deserialize returns
                    // null, reading ResultCode throws NullReferenceException, and the general
                    // catch further down handles that.
                    var deserializedError = (EntityResultV3<CommentV3>)SerializationHelper.Deserialize<EntityResultV3<CommentV3>>(result, format);
                    // Only Success counts as a normal return. Every other code, NetworkError
                    // included, is raised as an APIException even though the server answered.
                    if (deserializedError.ResultCode != EnumResultCode.Success)
                    {
                        // The text is decoded a second time, and that second object is the one
                        // placed in the exception.
                        var errorResult = (EntityResultV3<CommentV3>)SerializationHelper.Deserialize<EntityResultV3<CommentV3>>(result, format);
                        throw new APIException<EntityResultV3<CommentV3>>(errorResult, WebExceptionStatus.Success);
                    }
                    return deserializedError;
                }
                catch (WebException wex)
                {

                    // Declared before the try so the fallback handler can attach whatever text was
                    // read. It is null if the failure came before the body was read.
                    string body = null;
                    try
                    {

                        EntityResultV3<CommentV3> errorResult = null;
                        if (wex.Response != null)
                        {
                            Boolean gzip = false;
                            // The header comparison is exact and case-sensitive. "gzip" turns on
                            // decompression, while "GZIP" or "gzip, deflate" leave the body to be
                            // read as plain text.
                            if (wex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                gzip = true;
                            }
                            // Whether or not it was gunzipped, the body is always read as UTF-8
                            // text. The usings close the reader and the streams before decoding
                            // starts.
                            using (var respStream = wex.Response.GetResponseStream())
                            {
                                using (var stream = gzip ? new GZipStream(respStream, CompressionMode.Decompress) : respStream)
                                {
                                    using (var sr = new StreamReader(stream, Encoding.UTF8))
                                    {
                                        body = sr.ReadToEnd();
                                    }
                                }
                            }
                            // Decoded with the format chosen for the request, not with the content
                            // type of the error response.
                            errorResult = (EntityResultV3<CommentV3>)SerializationHelper.Deserialize<EntityResultV3<CommentV3>>(body, format);
                            // A null here means the body did not decode into a result object. Only
                            // in that case is the HTTP status consulted.
                            if (errorResult == null)
                            {
                                var httpReponse = wex.Response as HttpWebResponse;
                                // A 404 means the endpoint itself was not found, so the call is
                                // reported as NetworkError rather than a server error.
                                if (httpReponse != null && httpReponse.StatusCode == HttpStatusCode.NotFound)
                                {
                                    // page not found
                                    errorResult = new EntityResultV3<CommentV3>() { ResultCode = EnumResultCode.NetworkError };
                                }
                                else
                                {
                                    // Any other status, for example a 500 that returns an HTML
                                    // page, keeps the raw body in DebugInfo so the caller can see
                                    // what came back.
                                    errorResult = new EntityResultV3<CommentV3>() { ResultCode = EnumResultCode.UnknownError, DebugInfo = body };
                                }
                            }
                        }
                        else
                        {
                            // No response at all, as with a connection failure, is also reported
                            // as NetworkError.
                            errorResult = new EntityResultV3<CommentV3>() { ResultCode = EnumResultCode.NetworkError };
                        }
                        // Carries wex.Status, so a caller can tell a protocol error from a timeout
                        // or a connection failure while still reading the result object.
                        throw new APIException<EntityResultV3<CommentV3>>(errorResult, wex.Status);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        // Reached if reading, decompressing or decoding the error body throws.
                        // Unlike the byte path, this fallback keeps both wex.Status and whatever
                        // body text was read.
                        throw new APIException<EntityResultV3<CommentV3>>(new EntityResultV3<CommentV3>
                        {
                            ResultCode = EnumResultCode.UnknownError,
                            DebugInfo = body
                        }, wex.Status);
                    }
                }
                catch (Exception)
                {
                    // Handles the remaining failures from the try above, such as the
                    // NullReferenceException raised when the reply decodes to null.
                    try
                    {
                        // result is the text from GetAsync, or empty if that call threw. Decoding
                        // is retried, and a parsed object is thrown inside an APIException
                        // whatever its ResultCode.
                        var parsedError = (EntityResultV3<CommentV3>)SerializationHelper.Deserialize<EntityResultV3<CommentV3>>(result, format);
                        throw new APIException<EntityResultV3<CommentV3>>(parsedError, WebExceptionStatus.Success);

                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        // When even that fails, the exception wraps an ErrorResultV3 with the raw
                        // reply text in DebugInfo, empty if GetAsync threw. Its payload type
                        // differs from the endpoint's result type, so a catch written for
                        // APIException<EntityResultV3<CommentV3>> does not match it.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3
                                                                      {
                                                                          ResultCode = EnumResultCode.UnknownError,
                                                                          DebugInfo = result
                                                                      }, WebExceptionStatus.Success);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the same query as Create and returns the Comments/Create URL without sending a
        /// request. A null req yields the bare endpoint URL with whatever GetUrl adds.
        /// </summary>
        public String GetUrlForCreate(CreateCommentRequest req = null)
        {
            var query = new Query();
            if (req != null)
            {
                // Key names and order match Create exactly. A field added to one method has to be
                // added to the other, or the URL and the call will differ.
                query["text"] = this.format(req.Text);
                query["applistid"] = this.format(req.AppListId); 
                query["publisherid"] = this.format(req.PublisherId); 
                query["applistitemid"] = this.format(req.AppListItemId); 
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
            
            // The format and compression steps mirror Create. Appending defaults here keeps this
            // method doing the same preparation Create does before sending.
            var defaultQuery = this.api.AppendDefaultParameters(query);
            String strFormat;
            DataFormat format = DataFormat.Xml;
            if (defaultQuery.TryGetValue("format", out strFormat))
            {
                try { format = (DataFormat)Enum.Parse(typeof(DataFormat), strFormat, true); } catch (ArgumentException) { }
            }
            String strCompressed;
            Boolean compressed = false;
            if (defaultQuery.TryGetValue("compressed", out strCompressed))
            {
                Boolean.TryParse(strCompressed, out compressed);
            }
            
            
            // Built from query, the same dictionary Create passes to GetAsync or GetDataAsync.
            return this.api.GetUrl("Comments/Create", (Dictionary<String, String>)query);
        }

        /// <summary>
        /// Deletes a comment left on a list.
        /// </summary>
        /// <returns>BaseResultV3</returns>
        public async Task<BaseResultV3> Delete(CommentRequest req = null)
        {
            // Uses the same key set as Create, except that commentid takes the place of text.
            var query = new Query();
            if (req != null)
            {
                // commentid names the comment to remove; the other keys carry the same list,
                // client and device fields as Create.
                query["commentid"] = this.format(req.CommentId); 
                query["applistid"] = this.format(req.AppListId); 
                query["publisherid"] = this.format(req.PublisherId); 
                query["applistitemid"] = this.format(req.AppListItemId); 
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
            
            // Format and compression are derived exactly as in Create. A Binary format or a "true"
            // compressed entry sends the delete through GetDataAsync.
            var defaultQuery = this.api.AppendDefaultParameters(query);
            String strFormat;
            DataFormat format = DataFormat.Xml;
            if (defaultQuery.TryGetValue("format", out strFormat))
            {
                try { format = (DataFormat)Enum.Parse(typeof(DataFormat), strFormat, true); } catch (ArgumentException) { }
            }
            String strCompressed;
            Boolean compressed = false;
            if (defaultQuery.TryGetValue("compressed", out strCompressed))
            {
                Boolean.TryParse(strCompressed, out compressed);
            }
            
            // Same header choice as Create. For example, Binary with compressed false gives
            // "binary" and Xml with compressed false gives "UTF-8".
            Dictionary<String, String> headers = new Dictionary<string, string>()
            {
                { "Content-Type", format.ConvertToContentType() },
                { "Content-Encoding", compressed ? "gzip" : format == DataFormat.Binary ? "binary" : "UTF-8" },
            };
            // Same split as Create. The byte path returns the decoded BaseResultV3 without
            // checking its code, while the text path rejects any code other than Success.
            if (format == DataFormat.Binary || compressed)
            {
                Byte[] result = null;
                try
                {
                    
                    result = await this.api.GetDataAsync("Comments/Delete", (Dictionary<String, String>)query);
                    // A reply that decodes with a failure code still returns normally here, so
                    // success has to be read from ResultCode.
                    return (BaseResultV3)SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(result), format, compressed);
                }
                catch (WebException we)
                {
                    Byte[] payload = null;
                    try
                    {
                        BaseResultV3 errorResult = null;
                        // No response means errorResult stays null, and the APIException carries
                        // only we.Status.
                        if (we.Response != null)
                        {
                            // The error body is decoded with the request's format and compression
                            // flags, exactly like a normal reply.
                            payload = Raldavan.Common.StreamHelper.ReadToEnd(we.Response.GetResponseStream());
                            errorResult = (BaseResultV3)SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(payload), format, compressed);
                        }
                        throw new APIException<BaseResultV3>(errorResult, we.Status);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        // A failure while decoding the error body drops we.Status and reports
                        // Success with UnknownError.
                        throw new APIException<BaseResultV3>(new BaseResultV3
                                                                          {
                                                                              ResultCode = EnumResultCode.UnknownError
                                                                          }, WebExceptionStatus.Success);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // If GetDataAsync threw, result is null, MemoryStream rejects it, and the
                        // UnknownError branch below is taken.
                        var parsedError = (BaseResultV3)SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(result), format, compressed);
                        throw new APIException<BaseResultV3>(parsedError, WebExceptionStatus.Success);

                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        // The last resort for the byte path carries no DebugInfo.
                        throw new APIException<BaseResultV3>(new BaseResultV3
                                                                          {
                                                                              ResultCode = EnumResultCode.UnknownError
                                                                          }, WebExceptionStatus.Success);
                    }
                }
                
            }
            else
            {
                // Empty rather than null, so the fallback can always attempt a decode and fill
                // DebugInfo.
                var result = string.Empty;
                try
                {

                    // Delete is sent through the same GET-style call as List, with the id carried
                    // in the query string.
                    result = await this.api.GetAsync("Comments/Delete", (Dictionary<String, String>)query);

                    // If this decodes to null, reading ResultCode throws and control moves to the
                    // general catch at the end.
                    var deserializedError =(BaseResultV3)SerializationHelper.Deserialize<BaseResultV3>(result, format);
                    // Any code other than Success, including NetworkError, becomes an APIException even
                    // though the call reached the server.
                    if (deserializedError.ResultCode != EnumResultCode.Success)
                    {
                        // The error object thrown is a fresh decode of the same text, not the
                        // instance just checked.
                        var errorResult = (BaseResultV3)SerializationHelper.Deserialize<BaseResultV3>(result, format);
                        throw new APIException<BaseResultV3>(errorResult, WebExceptionStatus.Success);
                    }
                    // Only a Success result reaches the caller as a return value.
                    return deserializedError;
                }
                catch (WebException wex)
                {

                    // Null until the error stream has been read; it stays null in DebugInfo if
                    // reading fails first.
                    string body = null;
                    try
                    {

                        BaseResultV3 errorResult = null;
                        if (wex.Response != null)
                        {
                            Boolean gzip = false;
                            // Only an exact "gzip" value triggers decompression; any other value,
                            // or a missing header, is read as plain UTF-8.
                            if (wex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                gzip = true;
                            }
                            // The stream is fully read and closed before decoding, so the decode
                            // works on a complete string.
                            using (var respStream = wex.Response.GetResponseStream())
                            {
                                using (var stream = gzip ? new GZipStream(respStream, CompressionMode.Decompress) : respStream)
                                {
                                    using (var sr = new StreamReader(stream, Encoding.UTF8))
                                    {
                                        body = sr.ReadToEnd();
                                    }
                                }
                            }
                            // Decoded by the request format, not the response's content type.
                            errorResult = (BaseResultV3)SerializationHelper.Deserialize<BaseResultV3>(body, format);
                            // A 404 whose body does not parse is reported as NetworkError. Any other
                            // unparsed body is reported as Error with the body attached.
                            if (errorResult == null)
                            {
                                var httpReponse = wex.Response as HttpWebResponse;
                                if (httpReponse != null && httpReponse.StatusCode == HttpStatusCode.NotFound)
                                {
                                    // page not found
                                    errorResult = new BaseResultV3() { ResultCode = EnumResultCode.NetworkError };
                                }
                                else
                                {
                                    errorResult = new BaseResultV3() { ResultCode = EnumResultCode.UnknownError, DebugInfo = body };
                                }
                            }
                        }
                        else
                        {
                            // A missing response, such as a connection failure or a timeout before
                            // any reply, is mapped to NetworkError, and wex.Status tells them
                            // apart.
                            errorResult = new BaseResultV3() { ResultCode = EnumResultCode.NetworkError };
                        }
                        // Thrown inside the inner try and rethrown untouched by the APIException
                        // clause below.
                        throw new APIException<BaseResultV3>(errorResult, wex.Status);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        // Reading or decoding failed partway; body holds any text read so far, and
                        // wex.Status is kept.
                        throw new APIException<BaseResultV3>(new BaseResultV3
                                                                          {
                                                                              ResultCode = EnumResultCode.UnknownError,
                                                                              DebugInfo = body
                                                                          }, wex.Status);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // Retries the decode on the reply text, which is empty if GetAsync threw.
                        var parsedError = (BaseResultV3)SerializationHelper.Deserialize<BaseResultV3>(result, format);
                        throw new APIException<BaseResultV3>(parsedError, WebExceptionStatus.Success);

                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        // Here the payload type is ErrorResultV3 rather than BaseResultV3, with
                        // the raw text in DebugInfo, so a catch for APIException<BaseResultV3>
                        // does not receive it.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3
                                                                      {
                                                                          ResultCode = EnumResultCode.UnknownError,
                                                                          DebugInfo = result
                                                                      }, WebExceptionStatus.Success);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the Comments/Delete URL for the same query Delete would send; nothing is sent
        /// and no result is decoded.
        /// </summary>
        public String GetUrlForDelete(CommentRequest req = null)
        {
            var query = new Query();
            if (req != null)
            {
                // Must stay in step with Delete's key list, or the URL will not reproduce the
                // request.
                query["commentid"] = this.format(req.CommentId); 
                query["applistid"] = this.format(req.AppListId); 
                query["publisherid"] = this.format(req.PublisherId); 
                query["applistitemid"] = this.format(req.AppListItemId); 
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
            
            var defaultQuery = this.api.AppendDefaultParameters(query);
            String strFormat;
            DataFormat format = DataFormat.Xml;
            if (defaultQuery.TryGetValue("format", out strFormat))
            {
                try { format = (DataFormat)Enum.Parse(typeof(DataFormat), strFormat, true); } catch (ArgumentException) { }
            }
            String strCompressed;
            Boolean compressed = false;
            if (defaultQuery.TryGetValue("compressed", out strCompressed))
            {
                Boolean.TryParse(strCompressed, out compressed);
            }
            
            
            // Built from query, the dictionary Delete passes to its fetch call.
            return this.api.GetUrl("Comments/Delete", (Dictionary<String, String>)query);
        }

        /// <summary>
        /// List of comments by page, the result will contain pagination information for further full list request.
        /// </summary>
        /// <returns>ListResultV3 of CommentV3</returns>
        public async Task<ListResultV3<CommentV3>> List(ListCommentsRequest req = null)
        {
            // pageindex and pagesize replace Create's text field; the remaining keys are shared.
            var query = new Query();
            if (req != null)
            {
                // Both paging values are passed through format unchecked, so zero or negative
                // numbers reach the server as given; any range rules are the server's to enforce.
                query["pageindex"] = this.format(req.PageIndex); 
                query["pagesize"] = this.format(req.PageSize); 
                query["applistid"] = this.format(req.AppListId); 
                query["publisherid"] = this.format(req.PublisherId); 
                query["applistitemid"] = this.format(req.AppListItemId); 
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
            
            // Format and compression are read back exactly as in the other two calls; a list
            // request asking for Binary is decoded from bytes.
            var defaultQuery = this.api.AppendDefaultParameters(query);
            String strFormat;
            DataFormat format = DataFormat.Xml;
            if (defaultQuery.TryGetValue("format", out strFormat))
            {
                try { format = (DataFormat)Enum.Parse(typeof(DataFormat), strFormat, true); } catch (ArgumentException) { }
            }
            String strCompressed;
            Boolean compressed = false;
            if (defaultQuery.TryGetValue("compressed", out strCompressed))
            {
                Boolean.TryParse(strCompressed, out compressed);
            }
            
            Dictionary<String, String> headers = new Dictionary<string, string>()
            {
                { "Content-Type", format.ConvertToContentType() },
                { "Content-Encoding", compressed ? "gzip" : format == DataFormat.Binary ? "binary" : "UTF-8" },
            };
            // Byte path for Binary or compressed replies, text path otherwise, with the same rules
            // as Create and Delete.
            if (format == DataFormat.Binary || compressed)
            {
                Byte[] result = null;
                try
                {
                    
                    result = await this.api.GetDataAsync("Comments/List", (Dictionary<String, String>)query);
                    // The list is returned without a ResultCode check on this path, so a failure
                    // code arrives as a normal return value.
                    return (ListResultV3<CommentV3>)SerializationHelper.DeserializeStream<ListResultV3<CommentV3>>(new MemoryStream(result), format, compressed);
                }
                catch (WebException we)
                {
                    Byte[] payload = null;
                    try
                    {
                        ListResultV3<CommentV3> errorResult = null;
                        if (we.Response != null)
                        {
                            payload = Raldavan.Common.StreamHelper.ReadToEnd(we.Response.GetResponseStream());
                            // The error body uses the same decoding as a successful list reply; if
                            // it does not decode, the catch below reports UnknownError.
                            errorResult = (ListResultV3<CommentV3>)SerializationHelper.DeserializeStream<ListResultV3<CommentV3>>(new MemoryStream(payload), format, compressed);
                        }
                        throw new APIException<ListResultV3<CommentV3>>(errorResult, we.Status);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        // Any failure while reading the error body ends with UnknownError and
                        // status Success.
                        throw new APIException<ListResultV3<CommentV3>>(new ListResultV3<CommentV3>
                                                                          {
                                                                              ResultCode = EnumResultCode.UnknownError
                                                                          }, WebExceptionStatus.Success);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // A null result from a failed fetch makes MemoryStream throw, leading to
                        // the UnknownError branch.
                        var parsedError = (ListResultV3<CommentV3>)SerializationHelper.DeserializeStream<ListResultV3<CommentV3>>(new MemoryStream(result), format, compressed);
                        throw new APIException<ListResultV3<CommentV3>>(parsedError, WebExceptionStatus.Success);

                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        throw new APIException<ListResultV3<CommentV3>>(new ListResultV3<CommentV3>
                                                                          {
                                                                              ResultCode = EnumResultCode.UnknownError
                                                                          }, WebExceptionStatus.Success);
                    }
                }
                
            }
            else
            {
                var result = string.Empty;
                try
                {

                    // Text replies are decoded as a ListResultV3 of CommentV3 by the format parsed
                    // above.
                    result = await this.api.GetAsync("Comments/List", (Dictionary<String, String>)query);

                    // A null decode throws on the ResultCode read, and the general catch further
                    // down handles it.
                    var deserializedError =(ListResultV3<CommentV3>)SerializationHelper.Deserialize<ListResultV3<CommentV3>>(result, format);
                    // A page that decodes with any code other than Success is not returned; the
                    // caller receives an APIException instead.
                    if (deserializedError.ResultCode != EnumResultCode.Success)
                    {
                        var errorResult = (ListResultV3<CommentV3>)SerializationHelper.Deserialize<ListResultV3<CommentV3>>(result, format);
                        throw new APIException<ListResultV3<CommentV3>>(errorResult, WebExceptionStatus.Success);
                    }
                    // Only a Success page is returned, together with whatever paging fields the
                    // decoded result carries.
                    return deserializedError;
                }
                catch (WebException wex)
                {

                    // Kept outside the inner try so the fallback can still attach partial or null
                    // text.
                    string body = null;
                    try
                    {

                        ListResultV3<CommentV3> errorResult = null;
                        if (wex.Response != null)
                        {
                            Boolean gzip = false;
                            // The same exact-match "gzip" rule as Create and Delete applies.
                            if (wex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                gzip = true;
                            }
                            using (var respStream = wex.Response.GetResponseStream())
                            {
                                using (var stream = gzip ? new GZipStream(respStream, CompressionMode.Decompress) : respStream)
                                {
                                    using (var sr = new StreamReader(stream, Encoding.UTF8))
                                    {
                                        body = sr.ReadToEnd();
                                    }
                                }
                            }
                            // The error text is decoded as a list result, using the request
                            // format.
                            errorResult = (ListResultV3<CommentV3>)SerializationHelper.Deserialize<ListResultV3<CommentV3>>(body, format);
                            if (errorResult == null)
                            {
                                var httpReponse = wex.Response as HttpWebResponse;
                                // An endpoint that does not exist is mapped to NetworkError. A readable
                                // error body takes priority over this check.
                                if (httpReponse != null && httpReponse.StatusCode == HttpStatusCode.NotFound)
                                {
                                    // page not found
                                    errorResult = new ListResultV3<CommentV3>() { ResultCode = EnumResultCode.NetworkError };
                                }
                                else
                                {
                                    errorResult = new ListResultV3<CommentV3>() { ResultCode = EnumResultCode.UnknownError, DebugInfo = body };
                                }
                            }
                        }
                        else
                        {
                            // No response at all is reported as NetworkError, with wex.Status
                            // passed on below.
                            errorResult = new ListResultV3<CommentV3>() { ResultCode = EnumResultCode.NetworkError };
                        }
                        // wex.Status travels with the result, for example ProtocolError for an
                        // HTTP error reply.
                        throw new APIException<ListResultV3<CommentV3>>(errorResult, wex.Status);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        // Decoding trouble inside the error handler yields UnknownError, with the
                        // body text and wex.Status kept.
                        throw new APIException<ListResultV3<CommentV3>>(new ListResultV3<CommentV3>
                                                                          {
                                                                              ResultCode = EnumResultCode.UnknownError,
                                                                              DebugInfo = body
                                                                          }, wex.Status);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // Reached for non-web failures; result is the reply text, or empty if
                        // GetAsync threw before returning.
                        var parsedError = (ListResultV3<CommentV3>)SerializationHelper.Deserialize<ListResultV3<CommentV3>>(result, format);
                        throw new APIException<ListResultV3<CommentV3>>(parsedError, WebExceptionStatus.Success);

                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        // The payload becomes ErrorResultV3 instead of ListResultV3<CommentV3>,
                        // with the raw text in DebugInfo, so callers catching only the list result
                        // type miss it.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3
                                                                      {
                                                                          ResultCode = EnumResultCode.UnknownError,
                                                                          DebugInfo = result
                                                                      }, WebExceptionStatus.Success);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the query List would send and returns the Comments/List URL, for example for
        /// paging requests made outside this class.
        /// </summary>
        public String GetUrlForList(ListCommentsRequest req = null)
        {
            var query = new Query();
            if (req != null)
            {
                // Paging keys come first, as in List; both lists must change together.
                query["pageindex"] = this.format(req.PageIndex); 
                query["pagesize"] = this.format(req.PageSize); 
                query["applistid"] = this.format(req.AppListId); 
                query["publisherid"] = this.format(req.PublisherId); 
                query["applistitemid"] = this.format(req.AppListItemId); 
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
            
            var defaultQuery = this.api.AppendDefaultParameters(query);
            String strFormat;
            DataFormat format = DataFormat.Xml;
            if (defaultQuery.TryGetValue("format", out strFormat))
            {
                try { format = (DataFormat)Enum.Parse(typeof(DataFormat), strFormat, true); } catch (ArgumentException) { }
            }
            String strCompressed;
            Boolean compressed = false;
            if (defaultQuery.TryGetValue("compressed", out strCompressed))
            {
                Boolean.TryParse(strCompressed, out compressed);
            }
            
            
            // Built from query, the same dictionary List passes to its fetch call.
            return this.api.GetUrl("Comments/List", (Dictionary<String, String>)query);
        }
    }
}
