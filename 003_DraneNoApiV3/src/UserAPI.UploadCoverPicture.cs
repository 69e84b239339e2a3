/*
 * Sends a user's cover picture to the User/UploadCoverPicture endpoint and turns the reply into an
 * EntityChangedResultV3<UserV3>. The request's fields become query values, and the API object then
 * adds its default parameters. The format and compressed entries of that merged set decide how the
 * reply is read. Replies that are neither Binary nor compressed go through PostAsync and are
 * deserialized from a string. All others go through PostDataAsync and are read as bytes. Failures
 * inside the posting blocks end in an APIException that carries a result object and a
 * WebExceptionStatus.
 */
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.REST;
using Raldavan.Common;
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
using DataFormatHelper = DraneNo.WindowsPhone8.Model.REST.DataFormatHelper;

namespace DraneNo.ApiV3
{
    public partial class UserAPI: DraneNoAPIV3Base
    {
        #region UploadCoverPicture (image, token, uniqueid, countrycode, osversion, clientversion, currentuiculture, currentculture, schemaversion, format, networkinterfacetype, screenpixelheight, screenpixelwidth, statistics, nocache, companionapp, previewmode, deviceid, region, devicetype, platformfilter, clientplatform, clientappid, compressed)

        /// <summary>
        /// Uploads a new cover Picture for the User that identifies via a user token or unique id
        /// </summary>
        public async Task<EntityChangedResultV3<UserV3>> UploadCoverPictureAsync (UploadImageRequest req, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 1000)
        {
            // Collects the request's fields under their wire names, and each value goes through
            // this.format before it is stored.
            var query = new Raldavan.Common.REST.Query ();

            // With a null req the query gets none of these fields. The later req.Image access then
            // throws inside the try blocks, and their generic handlers turn that into an
            // APIException.
            if (req != null)
            {
                query ["image"] = this.format ((req).Image);
                query ["token"] = this.format ((req).Token);
                query ["uniqueid"] = this.format ((req).UniqueId);
                query ["countrycode"] = this.format ((req).CountryCode);
                query ["osversion"] = this.format ((req).OsVersion);
                query ["clientversion"] = this.format ((req).ClientVersion);
                query ["currentuiculture"] = this.format ((req).CurrentUICulture);
                query ["currentculture"] = this.format ((req).CurrentCulture);
                query ["schemaversion"] = this.format ((req).SchemaVersion);
                query ["format"] = this.format ((req).Format);
                query ["networkinterfacetype"] = this.format ((req).NetworkInterfaceType);
                query ["screenpixelheight"] = this.format ((req).ScreenPixelHeight);
                query ["screenpixelwidth"] = this.format ((req).ScreenPixelWidth);
                query ["statistics"] = this.format ((req).Statistics);
                query ["nocache"] = this.format ((req).NoCache);
                query ["companionapp"] = this.format ((req).CompanionApp);
                query ["previewmode"] = this.format ((req).PreviewMode);
                query ["deviceid"] = this.format ((req).DeviceId);
                query ["region"] = this.format ((req).Region);
                query ["devicetype"] = this.format ((req).DeviceType);
                query ["platformfilter"] = this.format ((req).PlatformFilter);
                query ["clientplatform"] = this.format ((req).ClientPlatform);
                query ["clientappid"] = this.format ((req).ClientAppId);
            }

            // These defaults apply when the merged parameters give no format or compressed value,
            // or give one that does not parse.
            DataFormat format = DataFormat.Xml;
            bool compressed = false;
            
            // The format and compressed flags are read from the merged parameters rather than from
            // req, so defaults added by AppendDefaultParameters take part in the choice.
            var appendedParams = api.AppendDefaultParameters (query);
            string v;
            if (appendedParams.TryGetValue ("format", out v))
            {
                try
                {
                    // Parsing ignores case, so "binary" matches DataFormat.Binary. A name that
                    // matches no member throws ArgumentException, which is swallowed and leaves
                    // Xml in place.
                    format = (DataFormat)Enum.Parse (typeof (DataFormat), v, true);
                }
                catch (ArgumentException)
                {
                }
            }

            if (appendedParams.TryGetValue ("compressed", out v))
            {
                bool c;
                // Only text that bool.TryParse accepts changes the flag, and any other value keeps
                // compressed false.
                if (bool.TryParse (v, out c))
                {
                    compressed = c;
                }
            }

            #region Create headers

            // Headers are built once here, and the chosen branch below then edits them in place.
            var headers = new Dictionary<string, string> ();

            // This Content-Type is provisional, because both branches replace it with the image's
            // own content type before posting.
            headers.Add ("Content-Type", DataFormatHelper.ConvertToContentType(format));
            // The encoding header is "gzip" when compressed, "binary" for Binary, and "UTF-8"
            // otherwise.
            headers.Add("Content-Encoding", compressed ? "gzip" : format == DataFormat.Binary ? "binary" : "UTF-8");

            #endregion

            byte[] data = null;

            // For example, format Xml with compressed false takes this text branch. Format Binary,
            // or any format with compressed true, takes the byte branch below.
            if (format != DataFormat.Binary && !compressed)
            {
                // Starts empty so the generic handler below has a value to deserialize or report
                // when PostAsync throws before returning.
                string result = String.Empty;
                try
                {
                    using (var tempStream = new MemoryStream ())
                    {
                        // WriteToStream leaves tempStream positioned at its end. ToArray copies
                        // every byte regardless of position, so secondStream starts at position 0
                        // for posting.
                        req.Image.WriteToStream(tempStream);
                        // Replaces the format-based Content-Type so the server receives the
                        // image's type, while Content-Encoding still reflects format and
                        // compressed.
                        headers ["Content-Type"] = req.Image.ContentType;

                        using (var secondStream = new MemoryStream(tempStream.ToArray()))
                        {
                            // The progress settings notifyAfterBytes, notification and
                            // chunkTimeout are handed to PostAsync unchanged.
                            result = await api.PostAsync ("User/UploadCoverPicture", query, null, null, headers, secondStream, notifyAfterBytes, notification, chunkTimeout);
                        }
                    }
                    
                    // The reply is read with the format chosen from the merged parameters. A parse
                    // exception here falls to the generic handler, which tries again with the same
                    // text.
                    var deserialized = SerializationHelper.Deserialize<EntityChangedResultV3<UserV3>> (result, format);
                    return deserialized;
                }
                catch (WebException wex)
                {
                    // Declared outside the inner try so the fallback handler can still report
                    // whatever error text was read.
                    string strdata = null;

                    try
                    {
                        EntityChangedResultV3<UserV3> deserialized = null;
                        if(wex.Response != null)
                        {
                            bool isGzip = false;
                            // Only an exact "gzip" Content-Encoding on the error reply switches on
                            // decompression, and any other value is read as plain UTF-8 text.
                            if(wex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                isGzip = true;
                            }

                            using (var str = wex.Response.GetResponseStream ())
                            {
                                using(var responseStream = isGzip ? new GZipStream (str, CompressionMode.Decompress) : str)
                                {
                                    using(var responseReader = new StreamReader(responseStream, System.Text.Encoding.UTF8))
                                    {
                                        strdata = responseReader.ReadToEnd ();
                                    }
                                }
                            }
                            deserialized = SerializationHelper.Deserialize<EntityChangedResultV3<UserV3>> (strdata, format);
                            
                            // An error body that does not deserialize becomes a NOT_FOUND mapped
                            // to NetworkError. Any other such body becomes UnknownError, with
                            // the raw text kept in DebugInfo.
                            if(deserialized == null)
                            {
                                var response = wex.Response as HttpWebResponse;
                                
                                if(response != null && response.StatusCode == HttpStatusCode.NotFound)
                                {
                                    deserialized = new EntityChangedResultV3<UserV3>(){ ResultCode = EnumResultCode.NetworkError };
                                }
                                else
                                {
                                    deserialized = new EntityChangedResultV3<UserV3>(){ ResultCode = EnumResultCode.UnknownError, DebugInfo = strdata };
                                }
                            }
                        }
                        else
                        {
                            deserialized = new EntityChangedResultV3<UserV3>(){ ResultCode = EnumResultCode.NetworkError };
                        }
                        
                        // The WebException's own status goes with the result, so callers can tell
                        // transport problems apart from the result code the server reported.
                        throw new APIException<EntityChangedResultV3<UserV3>> (deserialized, wex.Status);
                    }
                    catch(Raldavan.Common.REST.APIException)
                    {
                        // Lets the APIException thrown just above pass through untouched, so the
                        // catch-all that follows does not wrap it again.
                        throw;
                    }
                    catch (Exception)
                    {
                        // Any failure while reading the error response ends as UnknownError. It
                        // keeps the transport status and whatever text was read.
                        throw new APIException<EntityChangedResultV3<UserV3>> (new EntityChangedResultV3<UserV3>(){ ResultCode = EnumResultCode.UnknownError, DebugInfo = strdata }, wex.Status);
                    }
                }
                catch (Exception)
                {
                    // Reached for failures that are not WebExceptions, including a parse error at
                    // the first deserialize. If the text deserializes this time, it is raised as
                    // an APIException with status Success.
                    try
                    {
                        var deserialized = SerializationHelper.Deserialize<EntityChangedResultV3<UserV3>> (result, format);
                        throw new APIException<EntityChangedResultV3<UserV3>> (deserialized, WebExceptionStatus.Success);
                    }
                    catch(Raldavan.Common.REST.APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // This is the only path that raises APIException<ErrorResultV3>, and every
                        // other path wraps EntityChangedResultV3<UserV3>. DebugInfo holds the raw
                        // text, which is empty when PostAsync never returned.
                        throw new APIException<ErrorResultV3> (new ErrorResultV3 () { ResultCode = EnumResultCode.UnknownError, DebugInfo = result }, WebExceptionStatus.Success);
                    }
                }
            }
            else
            {
                try
                {
                    // Binary and compressed responses are handled as raw bytes, and DeserializeStream
                    // applies decompression when compressed is set.
                    using (var tempStream = new MemoryStream ())
                    {
                        // Writing to a temporary stream and copying its bytes gives PostDataAsync
                        // a fresh stream positioned at 0, as in the text branch.
                        req.Image.WriteToStream(tempStream);
                        headers ["Content-Type"] = req.Image.ContentType;
                        data = await api.PostDataAsync("User/UploadCoverPicture", query, headers, new MemoryStream(tempStream.ToArray()), notifyAfterBytes, notification, chunkTimeout);
                    }
                    // DeserializeStream reads the raw bytes using format and compressed, so on
                    // this branch the reply is never handled as a string.
                    var deserialized = SerializationHelper.DeserializeStream<EntityChangedResultV3<UserV3>> (new MemoryStream(data), format, compressed);
                    
                    return deserialized;
                }
                catch (WebException wex)
                {
                    try
                    {
                        EntityChangedResultV3<UserV3> deserialized = null;
                        if(wex.Response != null)
                        {
                            // The error body's headers are not checked for gzip here, so
                            // decompression depends only on the compressed flag passed to
                            // DeserializeStream.
                            data = StreamHelper.ReadToEnd(wex.Response.GetResponseStream(), false);
                            deserialized = SerializationHelper.DeserializeStream<EntityChangedResultV3<UserV3>>(new MemoryStream(data), format, compressed);
                        }
                        else
                        {
                            deserialized = new EntityChangedResultV3<UserV3>(){ ResultCode = EnumResultCode.NetworkError };
                        }
                        // A null Response means no reply arrived, which maps to NetworkError, and
                        // the WebException's status travels with either result.
                        throw new APIException<EntityChangedResultV3<UserV3>> (deserialized, wex.Status);
                    }
                    catch(Raldavan.Common.REST.APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // Any failure while reading or parsing the error body ends as UnknownError
                        // with status Success, and no raw text is kept in DebugInfo.
                        throw new APIException<EntityChangedResultV3<UserV3>> (new EntityChangedResultV3<UserV3>(){ ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // If PostDataAsync threw, data is still null. Constructing the MemoryStream
                        // then throws, so the handler below reports UnknownError.
                        var deserialized = SerializationHelper.DeserializeStream<EntityChangedResultV3<UserV3>> (new MemoryStream(data), format, compressed);
                        // A reply already in data that parses is raised with status Success, even
                        // though a later step failed.
                        throw new APIException<EntityChangedResultV3<UserV3>> (deserialized, WebExceptionStatus.Success);
                    }
                    catch(Raldavan.Common.REST.APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // Ends every remaining failure as a bare UnknownError with status Success
                        // and no DebugInfo.
                        throw new APIException<EntityChangedResultV3<UserV3>> (new EntityChangedResultV3<UserV3>(){ ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
                    }
                }
            }
        }

        #endregion
    }
}
