/*
 * Sends a Twitter login to the User/LoginWithTwitter endpoint and returns the parsed
 * RegisterResultV3, throwing an APIException for every failure. The request fields become query
 * parameters, and the API's default parameters decide the data format and compression. Those two
 * settings choose one of two paths: a text path for uncompressed non-binary data and a byte path
 * for everything else. Both paths turn a non-success result code, a WebException or a parse
 * failure into an APIException that carries a result object, so callers only ever receive
 * successful results.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

using Raldavan.Common;
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;

using DraneNo.WindowsPhone8.Model.REST;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
using DataFormatHelper = DraneNo.WindowsPhone8.Model.REST.DataFormatHelper;

namespace DraneNo.ApiV3
{
    public partial class UserAPI : DraneNoAPIV3Base
    {
        #region User/LoginWithTwitter

        /// <exception cref="Raldavan.Common.REST.APIException"></exception>
        public async Task<RegisterResultV3> LoginWithTwitter(LoginWithTwitterRequest req)
        {
            Query query = new Query();

            // A null request sends no request-specific parameters, leaving only whatever
            // AppendDefaultParameters contributes.
            if (req != null)
            {
                query["twitteraccesstoken"] = format(req.TwitterAccessToken);
                query["twitteraccesstokensecret"] = format(req.TwitterAccessTokenSecret);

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

            // Xml and uncompressed are the defaults when the default parameters are missing or
            // cannot be parsed.
            DataFormat dataFormat = DataFormat.Xml;
            bool compress = false;

            // Only the returned default parameters are checked for "format" and "compressed", not
            // the request's own Format field.
            var defParam = this.api.AppendDefaultParameters(query);
            string strVal;
            if (defParam.TryGetValue("format", out strVal))
            {
                try
                {
                    // Parsing ignores case, so "binary" gives DataFormat.Binary; an unknown name
                    // throws ArgumentException, which is swallowed so Xml stays in effect.
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), strVal, true);
                }
                catch (ArgumentException) { }
            }

            if (defParam.TryGetValue("compressed", out strVal))
            {
                bool blnVal;
                // bool.TryParse accepts only true or false in any case; any other text leaves
                // compress false.
                if (bool.TryParse(strVal, out blnVal))
                {
                    compress = blnVal;
                }
            }

            Dictionary<string, string> contentHead = new Dictionary<string, string>();
            contentHead.Add("Content-Type", DataFormatHelper.ConvertToContentType(dataFormat));
            // Content-Encoding is "gzip" when compressed, otherwise "binary" for Binary data and
            // "UTF-8" for the rest; for example, format=binary with no compressed flag gives
            // "binary".
            contentHead.Add("Content-Encoding", (compress ? "gzip" : (dataFormat == DataFormat.Binary ? "binary" : "UTF-8")));


            // The text path is taken only when the data is neither binary nor compressed;
            // format=xml with compressed=true goes to the byte path.
            if (dataFormat != DataFormat.Binary && !compress)
            {
                // Declared outside the try so the general catch below can still try to parse
                // whatever text was received.
                string data = string.Empty;
                try
                {
                    data = await this.api.GetAsync("User/LoginWithTwitter", query, null);
                    var result = SerializationHelper.Deserialize<RegisterResultV3>(data, dataFormat);
                    // A parsed but non-success result is thrown here; the general catch below then
                    // catches it, parses data again and throws a new APIException with that
                    // result.
                    if (result.ResultCode != EnumResultCode.Success)
                    {
                        var err = SerializationHelper.Deserialize<RegisterResultV3>(data, dataFormat);
                        throw new APIException<RegisterResultV3>(err);
                    }
                    return result;
                }
                catch (System.Net.WebException webEx)
                {
                    string content = null;

                    try
                    {
                        RegisterResultV3 errDesc = null;

                        if (webEx.Response != null)
                        {
                            bool gzip = false;

                            // Only an exact "gzip" Content-Encoding header makes the error body go
                            // through decompression; any other encoding is read as plain UTF-8.
                            if (webEx.Response.Headers[System.Net.HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                gzip = true;
                            }

                            using (Stream stream = webEx.Response.GetResponseStream())
                            using (Stream s = gzip ? new GZipStream(stream, CompressionMode.Decompress) : stream)
                            using (StreamReader sr = new StreamReader(s, Encoding.UTF8))
                            {
                                content = sr.ReadToEnd();
                            }


                            // The error body is parsed with the same format as a normal reply, so
                            // a server error payload becomes a typed result.
                            errDesc = SerializationHelper.Deserialize<RegisterResultV3>(content, dataFormat);

                            // A body that does not deserialize into a result is classed by status:
                            // 404 becomes NetworkError, anything else UnknownError with the raw
                            // body kept as DebugInfo.
                            if (errDesc == null)
                            {
                                System.Net.HttpWebResponse msg = webEx.Response as System.Net.HttpWebResponse;
                                if (msg != null && msg.StatusCode == System.Net.HttpStatusCode.NotFound)
                                {
                                    errDesc = new RegisterResultV3()
                                    {
                                        ResultCode = EnumResultCode.NetworkError
                                    };
                                }
                                else
                                {
                                    errDesc = new RegisterResultV3()
                                    {
                                        ResultCode = EnumResultCode.UnknownError,
                                        DebugInfo = content
                                    };
                                }
                            }
                        }
                        else
                        {
                            // No response at all, as with a connection failure, is also reported
                            // as NetworkError, with the web status kept on the exception.
                            errDesc = new RegisterResultV3()
                            {
                                ResultCode = EnumResultCode.NetworkError
                            };
                        }


                        // The WebException status travels with the result so callers can tell
                        // connection failures apart from server replies.
                        throw new APIException<RegisterResultV3>(errDesc, webEx.Status);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        throw new APIException<RegisterResultV3>(
                            new RegisterResultV3()
                            {
                                ResultCode = EnumResultCode.UnknownError,
                                DebugInfo = content
                            },
                            webEx.Status);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        var err = SerializationHelper.Deserialize<RegisterResultV3>(data, dataFormat);
                        throw new APIException<RegisterResultV3>(err);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        // The fallback on this path is an ErrorResultV3, not a RegisterResultV3,
                        // so callers catching only APIException<RegisterResultV3> will miss it.
                        throw new APIException<ErrorResultV3>(
                        new ErrorResultV3()
                        {
                            ResultCode = EnumResultCode.UnknownError,
                            DebugInfo = data
                        });
                    }
                }
            }
            else
            {
                // Declared outside the try so the general catch can still parse the bytes if they
                // arrived.
                byte[] data = null;
                try
                {
                    data = await this.api.GetDataAsync("User/LoginWithTwitter", query);
                    // As on the text path, a non-success result is thrown, not returned.
                    var result = SerializationHelper.DeserializeStream<RegisterResultV3>(new MemoryStream(data), dataFormat, compress);
                    if (result.ResultCode != EnumResultCode.Success)
                    {
                        throw new APIException<RegisterResultV3>(result);
                    }
                    return result;
                }
                catch (System.Net.WebException webEx)
                {
                    byte[] content = null;

                    try
                    {
                        RegisterResultV3 errDesc = null;

                        if (webEx.Response != null)
                        {
                            // Unlike the text path, the error body is not checked for a gzip
                            // header; the compress flag from the defaults is passed to the
                            // serializer instead.
                            content = webEx.Response.GetResponseStream().ReadToEnd(false);
                            errDesc = SerializationHelper.DeserializeStream<RegisterResultV3>(new MemoryStream(content), dataFormat, compress);
                        }
                        else
                        {
                            // No response object, as with a connection failure, is reported as
                            // NetworkError.
                            errDesc = new RegisterResultV3()
                            {
                                ResultCode = EnumResultCode.NetworkError
                            };
                        }

                        throw new APIException<RegisterResultV3>(errDesc, webEx.Status);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        // No raw content is kept on this path because the body is binary, so the
                        // fallback carries only UnknownError.
                        throw new APIException<RegisterResultV3>(new RegisterResultV3()
                        {
                            ResultCode = EnumResultCode.UnknownError
                        });
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        // This also runs when a non-success result was thrown above, parsing the
                        // same bytes again; if data is still null the MemoryStream constructor
                        // throws and the fallback below applies.
                        var err = SerializationHelper.DeserializeStream<RegisterResultV3>(new MemoryStream(data), dataFormat, compress);

                        throw new APIException<RegisterResultV3>(err);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        // Unlike the text path, the final fallback here stays a RegisterResultV3.
                        throw new APIException<RegisterResultV3>(new RegisterResultV3()
                        {
                            ResultCode = EnumResultCode.UnknownError
                        });
                    }
                }
            }
        }

        #endregion
    }
}
