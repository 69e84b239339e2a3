/*
 * Fetches the followers of one or more users from "User/Follow" and turns every outcome into
 * either a returned ListResultV3<UserV3> or a thrown APIException. GetFollowers flattens the
 * request into a Query, then reads the effective format and compression from the parameters
 * produced by AppendDefaultParameters. Those two values choose between a text path (GetAsync plus
 * string deserialization) and a byte path (GetDataAsync plus stream deserialization). Both paths
 * treat a non-Success result code, a WebException and any other failure as errors, and wherever
 * they can they rebuild a result object to carry inside the exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Raldavan.Common;
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.REST;
using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
using DataFormatHelper = DraneNo.WindowsPhone8.Model.REST.DataFormatHelper;

namespace DraneNo.ApiV3
{
    /// <summary>
    /// Provides methods for obtaining user data.
    /// </summary>
    public partial class UserAPI : DraneNoAPIV3Base
    {
        /// <summary>
        /// Gets a list of User objects that represent the users who have followed the requested users.
        /// </summary>
        /// <param name="q">Query parameters that serve as criteria for filtering data returned.</param>
        /// <returns>A ListResultV3 wrapping a List of User objects representing the users who have followed the requested user.</returns>
        public async Task<ListResultV3<UserV3>> GetFollowers(MultiUserRequest q)
        {
            // ret is assigned only inside the try blocks, and every catch below ends in a throw,
            // so a return is reached only when ret was deserialized with ResultCode Success.
            int i;
            ListResultV3<UserV3> ret;

            Query query = new Query();

            // Each id becomes an indexed key, so UserIds holding two ids yields userids[0] and
            // userids[1] with the formatted values; a null request or null list adds no ids.
            if (q != null && q.UserIds != null)
            {
                for (i = 0; i < q.UserIds.Count; i++)
                {
                    query[String.Format("userids[{0}]", i)] = this.format(q.UserIds[i]);
                }
            }

            // With a null request none of these keys are set here, so format and compression can
            // come only from the default parameters.
            if (q != null)
            {
                query["token"] = this.format(q.Token);
                query["uniqueid"] = this.format(q.UniqueId);
                query["countrycode"] = this.format(q.CountryCode);
                query["osversion"] = this.format(q.OsVersion);
                query["clientversion"] = this.format(q.ClientVersion);
                query["currentuiculture"] = this.format(q.CurrentUICulture);
                query["currentculture"] = this.format(q.CurrentCulture);
                query["schemaversion"] = this.format(q.SchemaVersion);
                query["format"] = this.format(q.Format);
                query["networkinterfacetype"] = this.format(q.NetworkInterfaceType);
                query["screenpixelheight"] = this.format(q.ScreenPixelHeight);
                query["screenpixelwidth"] = this.format(q.ScreenPixelWidth);
                query["statistics"] = this.format(q.Statistics);
                query["nocache"] = this.format(q.NoCache);
                query["companionapp"] = this.format(q.CompanionApp);
                query["previewmode"] = this.format(q.PreviewMode);
                query["deviceid"] = this.format(q.DeviceId);
                query["region"] = this.format(q.Region);
                query["devicetype"] = this.format(q.DeviceType);
                query["platformfilter"] = this.format(q.PlatformFilter);
                query["clientplatform"] = this.format(q.ClientPlatform);
                query["clientappid"] = this.format(q.ClientAppId);
            }

            // Xml and false are the fallbacks kept when the merged parameters have no usable
            // format or compressed value.
            DataFormat format = DataFormat.Xml;
            bool compressed = false;
            Dictionary<string, string> parameters = this.api.AppendDefaultParameters(query);
            string tmp;

            // Parsing ignores case, so "binary" or "BINARY" selects Binary; a name that is not a
            // DataFormat member throws ArgumentException, which is swallowed so the format stays
            // Xml.
            if (parameters.TryGetValue("format", out tmp))
            {
                try
                {
                    format = (DataFormat)Enum.Parse(typeof(DataFormat), tmp, true);
                }
                catch (ArgumentException) { }
            }

            if (parameters.TryGetValue("compressed", out tmp))
            {
                bool temp;

                // Boolean.TryParse accepts only true or false in any letter case; a value such as
                // "1" fails and leaves compressed false.
                if (Boolean.TryParse(tmp, out temp))
                {
                    compressed = temp;
                }
            }


            Dictionary<String, String> headers = new Dictionary<string, string>();
            headers.Add("Content-Type", DataFormatHelper.ConvertToContentType(format));
            // Gzip takes precedence over the format. Otherwise Binary is sent as binary and
            // every other format as UTF-8.
            headers.Add("Content-Encoding", (compressed ? "gzip" : (format == DataFormat.Binary ? "binary" : "UTF-8")));

            // Text
            {
                // Only uncompressed, non-Binary replies take the text path. Anything compressed
                // or Binary goes through the byte path so the serializer can decode it.
                if (format != DataFormat.Binary && !compressed)
                {
                    string text = String.Empty;

                    try
                    {
                        String url = "User/Follow";

                        // GetAsync receives query itself, while format and compressed above were
                        // read from the merged parameters.
                        text = await this.api.GetAsync(url, query);
                        ret = SerializationHelper.Deserialize<ListResultV3<UserV3>>(text, format);

                        // The WebException clause does not handle this APIException; the catch
                        // (Exception) clause below catches it, deserializes text again and throws
                        // a fresh APIException with the same kind of payload.
                        if (ret.ResultCode != EnumResultCode.Success)
                        {
                            ListResultV3<UserV3> value = SerializationHelper.Deserialize<ListResultV3<UserV3>>(text, format);
                            throw new APIException<ListResultV3<UserV3>>(value, WebExceptionStatus.Success);
                        }
                    }
                    catch (WebException e)
                    {
                        string responseText = null;

                        try
                        {
                            ListResultV3<UserV3> error = null;

                            if (e.Response != null)
                            {
                                bool isCompressed = false;

                                // Compression of an error body is detected from the response's own
                                // Content-Encoding header, since the compressed parameter is
                                // always false on this path.
                                if (e.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                                {
                                    isCompressed = true;
                                }

                                // The body is decoded as UTF-8 whatever format was requested.
                                using (Stream s = e.Response.GetResponseStream()) using (Stream bodyStream = (isCompressed ? new GZipStream(s, CompressionMode.Decompress) : s)) using (StreamReader reader = new StreamReader(bodyStream, Encoding.UTF8))
                                {
                                    responseText = reader.ReadToEnd();
                                }

                                error = SerializationHelper.Deserialize<ListResultV3<UserV3>>(responseText, format);

                                // A body that deserializes to null falls back to the HTTP status.
                                // 404 maps to NetworkError, and anything else maps to
                                // Exception with the raw text kept as DebugInfo.
                                if (error == null)
                                {
                                    HttpWebResponse webResponse = e.Response as HttpWebResponse;

                                    // The as cast leaves webResponse null for a non-HTTP response,
                                    // which then takes the UnknownError branch.
                                    if (webResponse != null && webResponse.StatusCode == HttpStatusCode.NotFound)
                                    {
                                        error = new ListResultV3<UserV3> { ResultCode = EnumResultCode.NetworkError };
                                    }
                                    else
                                    {
                                        error = new ListResultV3<UserV3> { ResultCode = EnumResultCode.UnknownError, DebugInfo = responseText };
                                    }
                                }
                            }
                            else
                            {
                                // With no response at all, as on a connection failure, the caller
                                // sees NetworkError.
                                error = new ListResultV3<UserV3> { ResultCode = EnumResultCode.NetworkError };
                            }

                            // e.Status is carried into the exception so callers can tell, for
                            // example, a Timeout from a ProtocolError.
                            throw new APIException<ListResultV3<UserV3>>(error, e.Status);
                        }
                        catch (APIException)
                        {
                            throw;
                        }
                        catch (Exception)
                        {
                            // Reading or deserializing the body failed; responseText is still null
                            // if the failure came before ReadToEnd finished.
                            throw new APIException<ListResultV3<UserV3>>(new ListResultV3<UserV3> { ResultCode = EnumResultCode.UnknownError, DebugInfo = responseText }, e.Status);
                        }
                    }
                    catch (Exception)
                    {
                        try
                        {
                            // If GetAsync threw before returning, text is still String.Empty, and
                            // whether this deserialization succeeds decides which kind of error
                            // payload is raised.
                            ListResultV3<UserV3> value = SerializationHelper.Deserialize<ListResultV3<UserV3>>(text, format);
                            throw new APIException<ListResultV3<UserV3>>(value, WebExceptionStatus.Success);
                        }
                        catch (APIException)
                        {
                            throw;
                        }
                        catch (Exception)
                        {
                            // This is the one error in the text path that carries an
                            // ErrorResultV3, so it is raised as APIException<ErrorResultV3> with
                            // the raw text as DebugInfo.
                            throw new APIException<ErrorResultV3>(new ErrorResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = text }, WebExceptionStatus.Success);
                        }
                    }

                    return ret;
                }
                else
                {
                    byte[] data = null;

                    try
                    {
                        String url = "User/Follow";

                        data = await this.api.GetDataAsync(url, query);
                        // DeserializeStream receives the compressed flag, so any gzip decoding of
                        // the bytes happens inside the serializer call.
                        ret = SerializationHelper.DeserializeStream<ListResultV3<UserV3>>(new MemoryStream(data), format, compressed);

                        if (ret.ResultCode != EnumResultCode.Success)
                        {
                            // Unlike the text path, ret itself goes into the exception; the catch
                            // (Exception) clause below still catches it and deserializes data once
                            // more.
                            throw new APIException<ListResultV3<UserV3>>(ret, WebExceptionStatus.Success);
                        }
                    }
                    catch (WebException e)
                    {
                        byte[] value = null; 

                        try
                        {
                            ListResultV3<UserV3> error = null;
                            
                            if (e.Response != null)
                            {
                                // The whole error body is buffered and deserialized with the
                                // request's compressed flag rather than the response's
                                // Content-Encoding; if DeserializeStream returns null, that null
                                // becomes the exception's payload.
                                value = StreamHelper.ReadToEnd(e.Response.GetResponseStream(), false);

                                using (MemoryStream ms = new MemoryStream(value))
                                {
                                    error = SerializationHelper.DeserializeStream<ListResultV3<UserV3>>(ms, format, compressed);
                                }
                            }
                            else
                            {
                                error = new ListResultV3<UserV3> { ResultCode = EnumResultCode.NetworkError };
                            }

                            throw new APIException<ListResultV3<UserV3>>(error, e.Status);
                        }
                        catch (APIException)
                        {
                            throw;
                        }
                        catch (Exception)
                        {
                            // A failure while reading or deserializing the error body reports
                            // WebExceptionStatus.Success with an UnknownError result and no
                            // DebugInfo, so e.Status is not passed on here.
                            throw new APIException<ListResultV3<UserV3>>((new ListResultV3<UserV3> { ResultCode = EnumResultCode.UnknownError }), WebExceptionStatus.Success);
                        }
                    }
                    catch (Exception)
                    {
                        try
                        {
                            // new MemoryStream(null) throws ArgumentNullException, so when
                            // GetDataAsync failed without a WebException this attempt fails and
                            // the next clause reports UnknownError.
                            ListResultV3<UserV3> value = SerializationHelper.DeserializeStream<ListResultV3<UserV3>>(new MemoryStream(data), format, compressed);
                            throw new APIException<ListResultV3<UserV3>>(value, WebExceptionStatus.Success);
                        }
                        catch (APIException)
                        {
                            throw;
                        }
                        catch (Exception)
                        {
                            throw new APIException<ListResultV3<UserV3>>((new ListResultV3<UserV3> { ResultCode = EnumResultCode.UnknownError }), WebExceptionStatus.Success);
                        }
                    }

                    return ret;
                }
            }
        }

    }
}
