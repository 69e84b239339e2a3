/*
 * Registers a user through a Facebook token by calling the "User/RegisterWithFacebook" endpoint as
 * a GET query and turning the reply into a RegisterResultV3. The request's properties become query
 * parameters. The dictionary returned by api.AppendDefaultParameters then decides whether the
 * exchange runs as text or as binary/compressed data. Text replies are fetched as a string and
 * deserialized directly, while binary or gzip replies are fetched as bytes and deserialized from a
 * stream. Failures surface as APIException instances that wrap a result object: a non-Success
 * result code, a parsed HTTP error body, or an UnhandledException placeholder when nothing could
 * be parsed.
 */
using System;
using System.IO;
using System.Net;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.REST;
using Raldavan.Common;
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;

namespace DraneNo.ApiV3
{
    /// <summary>
    /// Provides APIs for user selections.
    /// </summary>
    public partial class UserAPI : DraneNoAPIV3Base
    {
        #region Registration

        #region RegisterWithFacebook

        /// <summary>
        /// Registers the with facebook.
        /// </summary>
        /// <param name="req">The request.</param>
        /// <param name="outputFormat">The output format.</param>
        /// <returns></returns>
        public async Task<RegisterResultV3> RegisterWithFacebook(RegisterWithFacebookRequest req, DataFormat outputFormat = DataFormat.Default)
        {
            // Declared outside the try blocks so that the catch handlers can reuse the raw
            // response body; it keeps its initial value if the request itself fails.
            string dbg = string.Empty;

            Query query = new Query();

            // With a null request the query stays empty, and only the parameters added by
            // AppendDefaultParameters reach the server.
            if (req != null)
            {
                // Each request property is stored under a lowercase query key, converted to text
                // by format.
                query["facebooktoken"] = format(req.FacebookToken);
                query["username"] = format(req.Username);
                query["passwordhash"] = format(req.PasswordHash);
                query["followerspagesize"] = format(req.FollowersPageSize);
                query["followerspageindex"] = format(req.FollowersPageIndex);
                query["followeduserspagesize"] = format(req.FollowedUsersPageSize);
                query["followeduserspageindex"] = format(req.FollowedUsersPageIndex);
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

            DataFormat dataFormat = DataFormat.Default;
            bool compressed = false;
            // The dictionary returned here, not the query built above, is what the format and
            // compression choices below are read from.
            var result = api.AppendDefaultParameters(query);

            {
                string val;
                // The parse ignores case, so "json" and "Json" both match. An unrecognised value
                // throws ArgumentException, which is swallowed so that dataFormat stays Default.
                if (result.TryGetValue("format", out val))
                {
                    try
                    {
                        dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), val, true);
                    }
                    catch (ArgumentException)
                    {
                    }
                }
                // bool.TryParse accepts only "true" or "false" in any casing. Any other value
                // leaves compressed at false.
                if (result.TryGetValue("compressed", out val))
                {
                    bool c;
                    if (bool.TryParse(val, out c))
                        compressed = c;
                }
            }

            var requestHeaders = new Dictionary<string, string>()
                                     {
                                         {
                                             "Content-Type", 
                                             DataFormatHelper
                                             .ConvertToContentType(
                                                 dataFormat)
                                         }, 
                                         {
                                             "Content-Encoding", 
                                             compressed
                                                 ? "gzip"
                                                 : (dataFormat == DataFormat.Binary
                                                        ? "binary"
                                                        : "UTF-8")
                                         }
                                     };

            // Plain-text transport is used only when the format is not Binary and compression is
            // off; every other combination takes the byte-stream branch below.
            if (dataFormat != DataFormat.Binary && !compressed)
            {
                try
                {
                    dbg =
                        await api.GetAsync("User/RegisterWithFacebook",
                            query);
                    // A reply whose ResultCode is not Success is turned into an exception. That
                    // exception is then caught by the general handler further down, which
                    // deserializes dbg again and throws a fresh APIException with the same
                    // payload.
                    var obj = SerializationHelper.Deserialize<RegisterResultV3>(dbg, dataFormat);
                    // check for success
                    if (obj.ResultCode != EnumResultCode.Success)
                    {
                        RegisterResultV3 temp = SerializationHelper.Deserialize<RegisterResultV3>(dbg, dataFormat);
                        throw new APIException<RegisterResultV3>(temp);
                    }
                    else
                        return obj;
                }
                catch (WebException exc)
                {
                    // Kept outside the inner try so that the fallback handler can still attach
                    // whatever error body was read as DebugInfo; it is null if reading never
                    // happened.
                    string text = null;
                    try
                    {
                        RegisterResultV3 r = null;
                        if (exc.Response != null)
                        {
                            bool gzip = false;
                            // The error body is decompressed only when the server labels it gzip;
                            // otherwise the raw stream is read as UTF-8.
                            if (exc.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                                gzip = true;
                            using (Stream stream = exc.Response.GetResponseStream())
                            using (Stream realStream = gzip ? new GZipStream(stream, CompressionMode.Decompress) : stream)
                            using (StreamReader reader = new StreamReader(realStream, Encoding.UTF8))
                                text = reader.ReadToEnd();
                            r = SerializationHelper.Deserialize<RegisterResultV3>(text, dataFormat);
                            // When the error body does not deserialize into a result, an HTTP 404
                            // maps to ErrorNotSpecified. Any other status maps to
                            // UnhandledException with the raw text kept for debugging.
                            if (r == null)
                            {
                                HttpWebResponse exceptionResponse = exc.Response as HttpWebResponse;
                                if (exceptionResponse != null && exceptionResponse.StatusCode == HttpStatusCode.NotFound)
                                    r = new RegisterResultV3() { ResultCode = EnumResultCode.ErrorNotSpecified };
                                else
                                    r = new RegisterResultV3()
                                            {ResultCode = EnumResultCode.UnhandledException, DebugInfo = text};
                            }
                        }
                        else
                            r = new RegisterResultV3()
                                    {ResultCode = EnumResultCode.ErrorNotSpecified};
                        // The WebException status travels with the exception, so callers can tell
                        // transport failures apart from server-reported errors.
                        throw new APIException<RegisterResultV3>(r, exc.Status);
                    }
                    catch (APIException)
                    {
                        // Lets the APIException built just above leave unchanged instead of being
                        // rewrapped by the general clause that follows.
                        throw;
                    }
                    catch (Exception)
                    {
                        // Reached when reading or parsing the error response itself fails, for
                        // example because of a broken gzip stream.
                        throw new APIException<RegisterResultV3>(
                            new RegisterResultV3()
                                {ResultCode = EnumResultCode.UnhandledException, DebugInfo = text}, exc.Status);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // Covers non-web failures, including the non-Success exception thrown
                        // above. The code tries to recover a result from whatever body arrived in
                        // dbg.
                        var obj = SerializationHelper.Deserialize<RegisterResultV3>(dbg, dataFormat);
                        throw new APIException<RegisterResultV3>(obj);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // This fallback throws an APIException of ErrorResultV3 rather than
                        // RegisterResultV3, so a handler that catches only the RegisterResultV3
                        // form will not see it.
                        throw new APIException<ErrorResultV3>(
                            new ErrorResultV3() {ResultCode = EnumResultCode.UnhandledException, DebugInfo = dbg});
                    }
                }
            }
            else
            {
                // Stays null if GetDataAsync fails, which the final handler depends on.
                byte[] data = null;
                try
                {
                    // get from server
                    data =
                        await
                        api.GetDataAsync("User/RegisterWithFacebook",
                                                    query);
                    // The compressed flag is passed through so that DeserializeStream can unpack
                    // gzip data itself.
                    return SerializationHelper.DeserializeStream<RegisterResultV3>(new MemoryStream(data), dataFormat, compressed);
                }
                catch (WebException exc)
                {
                    byte[] textBuffer = null;
                    try
                    {
                        RegisterResultV3 r = null;
                        if (exc.Response != null)
                        {
                            // The whole error body is buffered first and then deserialized with
                            // the same format and compression settings as a successful reply.
                            textBuffer = exc.Response.GetResponseStream().ReadToEnd();
                            r = SerializationHelper.DeserializeStream<RegisterResultV3>(
                                    new MemoryStream(textBuffer), dataFormat, compressed);
                        }
                        // If there was no response, r is still null and the exception carries no
                        // result object.
                        throw new APIException<RegisterResultV3>(r, exc.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<RegisterResultV3>(
                            new RegisterResultV3() {ResultCode = EnumResultCode.UnhandledException});
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // When the download itself failed, data is null and constructing the
                        // MemoryStream throws ArgumentNullException. The clause below then turns
                        // that into an UnhandledException result.
                        var obj = SerializationHelper.DeserializeStream<RegisterResultV3>(new MemoryStream(data), dataFormat, compressed);
                        throw new APIException<RegisterResultV3>(obj);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // Unlike the text branch, no debug text is attached here because the body
                        // is binary.
                        throw new APIException<RegisterResultV3>(
                            new RegisterResultV3() {ResultCode = EnumResultCode.UnhandledException});
                    }
                }
            }
        }

        #endregion
        
        #endregion
    }
}
