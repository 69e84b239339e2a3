/*
 * Sends two User endpoint requests, RegisterWithTwitter and SetInstalledAppsCount, as GET queries
 * and turns each reply into a result object or an APIException. Each method copies its request's
 * fields into a Query and passes it to api.AppendDefaultParameters. The reply format and
 * compression flag are read from the dictionary that call returns. Each method then takes one of
 * two paths: text through GetAsync and Deserialize, or bytes through GetDataAsync and
 * DeserializeStream. When a call fails, the code tries to read the server's error body as the same
 * result type and otherwise builds one with NotFound or DeserializationError, so most failures
 * surface as APIException values carrying a result code.
 */
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using Raldavan.Common;
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Model = DraneNo.WindowsPhone8.Model;

namespace DraneNo.ApiV3
{
    public partial class UserAPI : DraneNoAPIV3Base
    {
        /// <summary>
        /// Registers through Twitter credentials and returns the parsed RegisterResultV3 only when
        /// its ResultCode is Success. Every other outcome throws.
        /// </summary>
        public async Task<RegisterResultV3> RegisterWithTwitter( RegisterWithTwitterRequest req )
        {
            // When req is null no field is copied, and the empty query still goes through every
            // step below.
            Query query = new Query();
            if (req != null)
            {
                // Each request field is stored under a lowercase literal key after passing through
                // format. SetInstalledAppsCount builds the same kind of keys from DataFlag
                // constants.
                query["twitteraccesstoken"] = format(req.TwitterAccessToken);
                query["twitteraccesstokensecret"] = format(req.TwitterAccessTokenSecret);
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
            // Plain and false are the defaults that stay in effect when the returned dictionary
            // has no usable format or compressed entry.
            Model.REST.DataFormat dataFormat = Model.REST.DataFormat.Plain;
            bool compressed = false;
            // The dictionary returned here, not req.Format, decides how the reply is read. Only
            // its format and compressed entries are used below.
            Dictionary<string, string> headers = api.AppendDefaultParameters(query);
            string rawDataFormat = null;
            if (headers.TryGetValue("format", out rawDataFormat))
            {
                try
                {
                    // Parsing ignores case, so "binary" and "BINARY" both select Binary. An
                    // unknown name throws ArgumentException, and Plain is kept. A numeric string
                    // also parses, to that number cast to the enum.
                    dataFormat = (Model.REST.DataFormat)Enum.Parse(typeof(Model.REST.DataFormat), rawDataFormat, true);
                }
                catch (ArgumentException)
                {
                    // parse fail when rawDataFormat illegal.
                }
            }
            // rawDataFormat is reused to hold the compressed entry. A value of "True" sets
            // compressed, while "yes" fails TryParse and leaves it false.
            bool result = false;
            if (headers.TryGetValue("compressed", out rawDataFormat))
            {
                if (bool.TryParse(rawDataFormat, out result))
                {
                    compressed = result;
                }
            }
            // Content-Encoding is gzip when compressed, otherwise binary for Binary and UTF-8 for
            // anything else. For example, Plain with compressed false gives Content-Type for Plain
            // and UTF-8.
            Dictionary<string, string> chunkedHeaders = new Dictionary<string, string>();
            chunkedHeaders.Add("Content-Type", Model.REST.DataFormatHelper.ConvertToContentType(dataFormat));
            chunkedHeaders.Add("Content-Encoding", compressed ? "gzip" : (dataFormat == Model.REST.DataFormat.Binary ? "binary" : "UTF-8"));
            // Only an uncompressed, non-Binary reply is read as text. Because every branch of this
            // block returns or throws, a Binary or compressed reply reaches the byte path below.
            // For example, Plain with compressed true goes through GetDataAsync.
            if (dataFormat != Model.REST.DataFormat.Binary && !compressed)
            {
                // Starts as the empty string so the general catch below has a defined value to
                // parse even when GetAsync itself threw.
                string rawResult = string.Empty;
                try
                {
                    rawResult = await api.GetAsync("User/RegisterWithTwitter", query);

                    RegisterResultV3 ret = Model.REST.SerializationHelper.Deserialize<RegisterResultV3>(rawResult, dataFormat);
                    // A reply that parses but reports anything other than Success becomes an
                    // APIException with status 0. It is not a WebException, so the general catch
                    // below receives it, parses rawResult again and throws a new APIException
                    // built the same way.
                    if (ret.ResultCode != Model.Models.EnumResultCode.Success)
                    {
                        RegisterResultV3 err = Model.REST.SerializationHelper.Deserialize<RegisterResultV3>(rawResult, dataFormat);
                        throw new APIException<RegisterResultV3>(err, 0);
                    }
                    return ret;
                }
                catch (WebException exception)
                {
                    // Declared outside the inner try so the fallback catch can still attach
                    // whatever body text was read before a later step failed.
                    string responseString = null;
                    try
                    {
                        RegisterResultV3 err = null;
                        if (exception.Response != null)
                        {
                            // Only an exact, case-sensitive "gzip" Content-Encoding header selects
                            // decompression, whatever the compressed flag says. Any other value is
                            // read as plain bytes.
                            bool usingGZip = false;
                            if (exception.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                                usingGZip = true;

                            using (var responseStream = exception.Response.GetResponseStream())
                            using (var dspStream = usingGZip ? new GZipStream(
                                responseStream,
                                Raldavan.Common.Serialization.CompressionMode.Decompress) :
                                responseStream)
                            using (var sr = new System.IO.StreamReader(dspStream, System.Text.Encoding.UTF8))
                            {
                                // The whole error body is decoded as UTF-8 and then parsed with
                                // the format chosen for the request, not one taken from the
                                // response.
                                responseString = sr.ReadToEnd();
                            }
                            err = Model.REST.SerializationHelper.Deserialize<RegisterResultV3>(responseString, dataFormat);

                            // When the body yields no result, an HTTP 404 maps to NotFound. Any
                            // other status, or a response that is not an HttpWebResponse, maps to
                            // DeserializationError with the raw body kept in DebugInfo.
                            if (err == null)
                            {
                                HttpWebResponse webResponse = exception.Response as System.Net.HttpWebResponse;
                                if (webResponse != null &&
                                    webResponse.StatusCode == System.Net.HttpStatusCode.NotFound)
                                {
                                    err = new RegisterResultV3()
                                    {
                                        ResultCode = Model.Models.EnumResultCode.NotFound
                                    };
                                }
                                else
                                {
                                    err = new RegisterResultV3()
                                    {
                                        ResultCode = EnumResultCode.DeserializationError,
                                        DebugInfo = responseString
                                    };
                                }
                            }
                        }
                        else
                        {
                            // With no response object there is neither a body nor a status code,
                            // so NotFound is reported.
                            err = new RegisterResultV3()
                            {
                                ResultCode = Model.Models.EnumResultCode.NotFound
                            };
                        }
                        // The WebException's Status is passed on, unlike the 0 used when the error
                        // was found inside a successful reply.
                        throw new APIException<RegisterResultV3>(err, exception.Status);
                    }
                    catch (APIException)
                    {
                        // Lets the APIException built just above pass through unchanged instead of
                        // being replaced by the broader catch below.
                        throw;
                    }
                    catch (Exception)
                    {
                        // Reading or decoding the error body failed, so the DeserializationError
                        // carries whatever text was read, which is null if the failure came before
                        // ReadToEnd finished.
                        throw new APIException<RegisterResultV3>(new RegisterResultV3()
                        {
                            ResultCode = EnumResultCode.DeserializationError,
                            DebugInfo = responseString
                        }, exception.Status);
                    }
                }
                catch (Exception)
                {
                    // Handles the non-Success APIException thrown in the try and any other non-web
                    // failure, such as a Deserialize error on the reply.
                    try
                    {
                        // rawResult is parsed again. If GetAsync never returned, it is still the
                        // empty string.
                        RegisterResultV3 err = Model.REST.SerializationHelper.Deserialize<RegisterResultV3>(rawResult, dataFormat);
                        throw new APIException<RegisterResultV3>(err, 0);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // This last fallback throws with ErrorResultV3 rather than
                        // RegisterResultV3, so callers matching on the generic result type have to
                        // allow for both here.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3
                        {
                            ResultCode = EnumResultCode.DeserializationError,
                            DebugInfo = rawResult
                        }, 0);
                    }
                }
            }
            // Stays null until GetDataAsync returns. If that call fails with something other than
            // a WebException, the catch-all passes null to the MemoryStream constructor, which
            // throws ArgumentNullException, and the result is DeserializationError.
            byte[] rawBinaryData = null;
            try
            {
                rawBinaryData = await api.GetDataAsync("User/RegisterWithTwitter", query);

                // On this path decompression is driven by the compressed flag handed to
                // DeserializeStream, not by the response header that the text error path checks.
                return Model.REST.SerializationHelper.DeserializeStream<RegisterResultV3>(new System.IO.MemoryStream(rawBinaryData), dataFormat, compressed);
            }
            catch (WebException exception)
            {
                try
                {
                    RegisterResultV3 err = null;
                    if (exception.Response != null)
                    {
                        // The error body is read fully into rawBinaryData and decoded with the
                        // same format and compressed flag as a successful reply.
                        rawBinaryData = StreamHelper.ReadToEnd(exception.Response.GetResponseStream(), false);

                        err = Model.REST.SerializationHelper.DeserializeStream<RegisterResultV3>(new System.IO.MemoryStream(rawBinaryData), dataFormat, compressed);
                    }
                    else
                    {
                        // Without a response there is no body to read, so NotFound is reported,
                        // as on the text path.
                        err = new RegisterResultV3()
                        {
                            ResultCode = Model.Models.EnumResultCode.NotFound
                        };
                    }
                    throw new APIException<RegisterResultV3>(err, exception.Status);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (Exception)
                {
                    // Any failure while reading or decoding the error body yields
                    // DeserializationError with status 0 and no DebugInfo, since the bytes are not
                    // kept as text.
                    throw new APIException<RegisterResultV3>(new RegisterResultV3
                    {
                        ResultCode = EnumResultCode.DeserializationError
                    }, 0);
                }
            }
            catch (Exception)
            {
                try
                {
                    // Also reached when DeserializeStream failed in the try, so decoding is
                    // retried once on the same bytes before DeserializationError is reported.
                    RegisterResultV3 err = Model.REST.SerializationHelper.DeserializeStream<RegisterResultV3>(new System.IO.MemoryStream(rawBinaryData), dataFormat, compressed);
                    throw new APIException<RegisterResultV3>(err, 0);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (Exception)
                {
                    throw new APIException<RegisterResultV3>(new RegisterResultV3
                    {
                        ResultCode = EnumResultCode.DeserializationError
                    }, 0);
                }
            }
        }
        /// <summary>
        /// Sends the installed-apps count along with the same client and device fields. Format
        /// selection, both paths and the error mapping match RegisterWithTwitter, but BaseResultV3
        /// is the result type.
        /// </summary>
        public async Task<BaseResultV3> SetInstalledAppsCount( SetInstalledAppsCountRequest req )
        {
            Query query = new Query();
            if (req != null)
            {
                // Keys come from DataFlag constants, used under the names they have, so the query
                // text depends on those constants' values.
                query[DataFlag.INSTALLEDAPPSCOUNT] = format(req.InstalledAppsCount);
                query[DataFlag.COUNTRYCODE] = format(req.CountryCode);
                query[DataFlag.OSVERSION] = format(req.OsVersion);
                query[DataFlag.CLIENTVERSION] = format(req.ClientVersion);
                query[DataFlag.CURRENTUICULTURE] = format(req.CurrentUICulture);
                query[DataFlag.CURRENTCULTURE] = format(req.CurrentCulture);
                query[DataFlag.SCHEMAVERSION] = format(req.SchemaVersion);
                query[DataFlag.FORMAT] = format(req.Format);
                query[DataFlag.NETWORKINTERFACETYPE] = format(req.NetworkInterfaceType);
                query[DataFlag.SCREENPIXELHEIGHT] = format(req.ScreenPixelHeight);
                query[DataFlag.SCREENPIXELWIDTH] = format(req.ScreenPixelWidth);
                query[DataFlag.STATISTICS] = format(req.Statistics);
                query[DataFlag.NOCACHE] = format(req.NoCache);
                query[DataFlag.COMPANIONAPP] = format(req.CompanionApp);
                query[DataFlag.PREVIEWMODE] = format(req.PreviewMode);
                query[DataFlag.DEVICEID] = format(req.DeviceId);
                query[DataFlag.REGION] = format(req.Region);
                query[DataFlag.DEVICETYPE] = format(req.DeviceType);
                query[DataFlag.PLATFORMFILTER] = format(req.PlatformFilter);
                query[DataFlag.CLINETPLATFORM] = format(req.ClientPlatform);
                query[DataFlag.CLIENTAPPID] = format(req.ClientAppId);
            }
            Model.REST.DataFormat dataFormat = Model.REST.DataFormat.Plain;
            bool compressed = false;
            Dictionary<string, string> headers = api.AppendDefaultParameters(query);
            string rawDataFormat = null;
            // DataFlag.FORMAT and DataFlag.COMPRESSED are the keys looked up in the dictionary
            // returned by AppendDefaultParameters.
            if (headers.TryGetValue(DataFlag.FORMAT, out rawDataFormat))
            {
                try
                {
                    dataFormat = (Model.REST.DataFormat)Enum.Parse(typeof(Model.REST.DataFormat), rawDataFormat, true);
                }
                catch (ArgumentException)
                {
                    // parse fail when rawDataFormat illegal.
                }
            }
            bool result = false;
            if (headers.TryGetValue(DataFlag.COMPRESSED, out rawDataFormat))
            {
                if (bool.TryParse(rawDataFormat, out result))
                {
                    compressed = result;
                }
            }
            Dictionary<string, string> chunkedHeaders = new Dictionary<string, string>();
            chunkedHeaders.Add("Content-Type", Model.REST.DataFormatHelper.ConvertToContentType(dataFormat));
            chunkedHeaders.Add("Content-Encoding", compressed ? "gzip" : (dataFormat == Model.REST.DataFormat.Binary ? "binary" : "UTF-8"));
            // The same rule as in RegisterWithTwitter applies: Binary or compressed replies skip
            // this block and use GetDataAsync.
            if (dataFormat != Model.REST.DataFormat.Binary && !compressed)
            {
                string rawResult = string.Empty;
                try
                {
                    rawResult = await api.GetAsync("User/SetInstalledAppsCount", query);

                    BaseResultV3 ret = Model.REST.SerializationHelper.Deserialize<BaseResultV3>(rawResult, dataFormat);
                    // A non-Success reply throws here. The general catch below then parses it a
                    // second time and throws a new APIException with status 0.
                    if (ret.ResultCode != Model.Models.EnumResultCode.Success)
                    {
                        BaseResultV3 err = Model.REST.SerializationHelper.Deserialize<BaseResultV3>(rawResult, dataFormat);
                        throw new APIException<BaseResultV3>(err, 0);
                    }
                    return ret;
                }
                catch (WebException exception)
                {
                    string responseString = null;
                    try
                    {
                        BaseResultV3 err = null;
                        if (exception.Response != null)
                        {
                            bool usingGZip = false;
                            // The decompression choice depends only on an exact "gzip" header on
                            // the error response, not on the compressed flag.
                            if (exception.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                                usingGZip = true;

                            using (var responseStream = exception.Response.GetResponseStream())
                            using (var dspStream = usingGZip ? new GZipStream(
                                responseStream,
                                Raldavan.Common.Serialization.CompressionMode.Decompress) :
                                responseStream)
                            using (var sr = new System.IO.StreamReader(dspStream, System.Text.Encoding.UTF8))
                            {
                                responseString = sr.ReadToEnd();
                            }
                            err = Model.REST.SerializationHelper.Deserialize<BaseResultV3>(responseString, dataFormat);

                            // No result from the body means NotFound for an HTTP 404 and
                            // DeserializationError, with the body in DebugInfo, for anything else.
                            if (err == null)
                            {
                                HttpWebResponse webResponse = exception.Response as System.Net.HttpWebResponse;
                                if (webResponse != null &&
                                    webResponse.StatusCode == System.Net.HttpStatusCode.NotFound)
                                {
                                    err = new BaseResultV3()
                                    {
                                        ResultCode = Model.Models.EnumResultCode.NotFound
                                    };
                                }
                                else
                                {
                                    err = new BaseResultV3()
                                    {
                                        ResultCode = EnumResultCode.DeserializationError,
                                        DebugInfo = responseString
                                    };
                                }
                            }
                        }
                        else
                        {
                            err = new BaseResultV3()
                            {
                                ResultCode = Model.Models.EnumResultCode.NotFound
                            };
                        }
                        // The WebException's Status goes into the APIException, unlike the status
                        // 0 used on the other failure paths.
                        throw new APIException<BaseResultV3>(err, exception.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // Reading or decoding the body failed, so DebugInfo holds whatever text
                        // was read, possibly null.
                        throw new APIException<BaseResultV3>(new BaseResultV3()
                        {
                            ResultCode = EnumResultCode.DeserializationError,
                            DebugInfo = responseString
                        }, exception.Status);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // rawResult is still the empty string when GetAsync threw before
                        // returning.
                        BaseResultV3 err = Model.REST.SerializationHelper.Deserialize<BaseResultV3>(rawResult, dataFormat);
                        throw new APIException<BaseResultV3>(err, 0);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // As in RegisterWithTwitter, this last fallback carries an ErrorResultV3,
                        // not a BaseResultV3.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3
                        {
                            ResultCode = EnumResultCode.DeserializationError,
                            DebugInfo = rawResult
                        }, 0);
                    }
                }
            }
            // A non-web failure in GetDataAsync leaves this null, and the catch-all then ends in
            // DeserializationError because MemoryStream rejects a null buffer.
            byte[] rawBinaryData = null;
            try
            {
                rawBinaryData = await api.GetDataAsync("User/SetInstalledAppsCount", query);

                return Model.REST.SerializationHelper.DeserializeStream<BaseResultV3>(new System.IO.MemoryStream(rawBinaryData), dataFormat, compressed);
            }
            catch (WebException exception)
            {
                try
                {
                    BaseResultV3 err = null;
                    if (exception.Response != null)
                    {
                        // When a response exists, its body is decoded like a successful reply.
                        // This method has no else branch, so with no response err stays null and
                        // the APIException carries a null result.
                        rawBinaryData = StreamHelper.ReadToEnd(exception.Response.GetResponseStream(), false);

                        err = Model.REST.SerializationHelper.DeserializeStream<BaseResultV3>(new System.IO.MemoryStream(rawBinaryData), dataFormat, compressed);
                    }
                    throw new APIException<BaseResultV3>(err, exception.Status);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (Exception)
                {
                    throw new APIException<BaseResultV3>(new BaseResultV3
                    {
                        ResultCode = EnumResultCode.DeserializationError
                    }, 0);
                }
            }
            catch (Exception)
            {
                try
                {
                    // Retries DeserializeStream once on the same bytes when the try failed for a
                    // reason other than a WebException.
                    BaseResultV3 err = Model.REST.SerializationHelper.DeserializeStream<BaseResultV3>(new System.IO.MemoryStream(rawBinaryData), dataFormat, compressed);
                    throw new APIException<BaseResultV3>(err, 0);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (Exception)
                {
                    // If the retry fails as well, DeserializationError is reported with status 0.
                    throw new APIException<BaseResultV3>(new BaseResultV3
                    {
                        ResultCode = EnumResultCode.DeserializationError
                    }, 0);
                }
            }
        }
    }
}
