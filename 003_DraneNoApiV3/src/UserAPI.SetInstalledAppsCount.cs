/*
 * Sends one set-installed-apps-count call to the User/SetInstalledAppsCount endpoint and returns
 * the parsed BaseResultV3, or throws an APIException carrying a result object for each failure.
 * The request's fields become a query, and the query plus default parameters decide the wire
 * format and whether the response is compressed. Plain text formats go through GetAsync and string
 * deserialization, while Binary or compressed responses go through GetDataAsync and stream
 * deserialization. In both paths a non-success ResultCode, a WebException or any other failure is
 * turned into an APIException, with network-level status taken from the WebException when there is
 * one.
 */
namespace DraneNo.ApiV3
{
    using global::DraneNo.WindowsPhone8.Model.Models;
    using global::DraneNo.WindowsPhone8.Model.Models.Requests;
    using global::DraneNo.WindowsPhone8.Model.REST;
    using Raldavan.Common;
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

    public partial class UserAPI : DraneNoAPIV3Base
    {
        /// <summary>
        /// Returns only a result whose ResultCode is Success; every other outcome leaves as an
        /// exception, so callers read failure details from the APIException's result.
        /// </summary>
        public async Task<BaseResultV3> SetInstalledAppsCount(SetInstalledAppsCountRequest req)
        {
            Query values = new Query();
            // With a null request the query stays empty, and format and compression can only come
            // from the defaults that AppendDefaultParameters adds.
            if (req != null)
            {
                // Each field passes through format, so the query holds strings keyed by the
                // lower-case names the server reads.
                values["installedappscount"] = format(req.InstalledAppsCount);
                values["token"] = format(req.Token);
                values["uniqueid"] = format(req.UniqueId);
                values["countrycode"] = format(req.CountryCode);
                values["osversion"] = format(req.OsVersion);
                values["clientversion"] = format(req.ClientVersion);
                values["currentuiculture"] = format(req.CurrentUICulture);
                values["currentculture"] = format(req.CurrentCulture);
                values["schemaversion"] = format(req.SchemaVersion);
                values["format"] = format(req.Format);
                values["networkinterfacetype"] = format(req.NetworkInterfaceType);
                values["screenpixelheight"] = format(req.ScreenPixelHeight);
                values["screenpixelwidth"] = format(req.ScreenPixelWidth);
                values["statistics"] = format(req.Statistics);
                values["nocache"] = format(req.NoCache);
                values["companionapp"] = format(req.CompanionApp);
                values["previewmode"] = format(req.PreviewMode);
                values["deviceid"] = format(req.DeviceId);
                values["region"] = format(req.Region);
                values["devicetype"] = format(req.DeviceType);
                values["platformfilter"] = format(req.PlatformFilter);
                values["clientplatform"] = format(req.ClientPlatform);
                values["clientappid"] = format(req.ClientAppId);
            }
            // Xml is the fallback when no format key exists or its value names no DataFormat
            // member.
            DataFormat dataFormat = DataFormat.Xml;
            bool flag = false;
            // The merged dictionary is read here only for format and compressed; the request
            // itself is sent with values.
            Dictionary<string, string> dictionary = api.AppendDefaultParameters(values);
            string @string;
            if (dictionary.TryGetValue("format", out @string))
            {
                try
                {
                    // Parsing ignores case, so "binary" or "BINARY" both select DataFormat.Binary;
                    // an unknown name throws ArgumentException, which is swallowed to keep Xml.
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), @string, true);
                }
                catch (ArgumentException)
                {
                }
            }
            bool e;
            // bool.TryParse accepts only "true" or "false" in any case, so a value like "1" leaves
            // flag false.
            if (dictionary.TryGetValue("compressed", out @string) && bool.TryParse(@string, out e))
            {
                flag = e;
            }
            // Content-Encoding is gzip when compressed, otherwise binary for the Binary format and
            // UTF-8 for the rest.
            Dictionary<string, string> headers = new Dictionary<string, string>
            {
                { "Content-Type", DataFormatHelper.ConvertToContentType(dataFormat) },
                {
                    "Content-Encoding",
                    flag ? "gzip" : ((dataFormat == DataFormat.Binary) ? "binary" : "UTF-8")
                }
            };

            // Example: format Xml with compressed false takes this string path; format Binary or
            // compressed true falls through to the byte path below.
            if (dataFormat != DataFormat.Binary && !flag)
            {
                // Starting from an empty string lets the catch blocks deserialize text even when
                // GetAsync threw before assigning it.
                string text = string.Empty;
                BaseResultV3 result;
                try
                {
                    text = await api.GetAsync("User/SetInstalledAppsCount", values, null, null);
                    result = SerializationHelper.Deserialize<BaseResultV3>(text, dataFormat);
                    // A response that parses but reports failure is raised as an APIException with
                    // status Success, since the transport itself worked.
                    if (result.ResultCode != EnumResultCode.Success)
                    {
                        BaseResultV3 errorResult = SerializationHelper.Deserialize<BaseResultV3>(text, dataFormat);
                        throw new APIException<BaseResultV3>(errorResult, WebExceptionStatus.Success);
                    }
                }
                catch (WebException ex)
                {
                    // s stays null if reading the error body fails, so the fallback result then
                    // has no DebugInfo.
                    string s = null;
                    try
                    {
                        BaseResultV3 errorResult = null;
                        if (ex.Response != null)
                        {
                            bool gzip = false;
                            // Only an exact "gzip" Content-Encoding on the error response triggers
                            // decompression; the body is then read as UTF-8.
                            if (ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                gzip = true;
                            }
                            using (Stream responseStream = ex.Response.GetResponseStream())
                            using (Stream stream = gzip ? new GZipStream(responseStream, CompressionMode.Decompress) : responseStream)
                            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                            {
                                s = reader.ReadToEnd();
                            }
                            errorResult = SerializationHelper.Deserialize<BaseResultV3>(s, dataFormat);
                            // An error body that does not parse is reported as Unknown for a 404.
                            // Otherwise it is reported as UnknownError with the raw body
                            // kept in DebugInfo.
                            if (errorResult == null)
                            {
                                HttpWebResponse response = ex.Response as HttpWebResponse;
                                if (response != null && response.StatusCode == HttpStatusCode.NotFound)
                                {
                                    errorResult = new BaseResultV3
                                    {
                                        ResultCode = EnumResultCode.NetworkError
                                    };
                                }
                                else
                                {
                                    errorResult = new BaseResultV3
                                    {
                                        ResultCode = EnumResultCode.UnknownError,
                                        DebugInfo = s
                                    };
                                }
                            }
                        }
                        else
                        {
                            // No response at all, as when the connection fails, is reported as
                            // NetworkError with the WebException's status.
                            errorResult = new BaseResultV3
                            {
                                ResultCode = EnumResultCode.NetworkError
                            };
                        }
                        throw new APIException<BaseResultV3>(errorResult, ex.Status);
                    }
                    catch (APIException)
                    {
                        // Keeps the APIException built above from being rewrapped by the general
                        // catch that follows.
                        throw;
                    }
                    catch (Exception)
                    {
                        // Any failure while reading or parsing the error body becomes UnknownError
                        // carrying whatever raw text was read.
                        throw new APIException<BaseResultV3>(new BaseResultV3
                        {
                            ResultCode = EnumResultCode.UnknownError,
                            DebugInfo = s
                        }, ex.Status);
                    }
                }
                catch (Exception)
                {
                    // This catch also receives the APIException thrown for a non-success result,
                    // since it is not a WebException; the text is parsed again and thrown anew.
                    try
                    {
                        BaseResultV3 errorResult = SerializationHelper.Deserialize<BaseResultV3>(text, dataFormat);
                        throw new APIException<BaseResultV3>(errorResult, WebExceptionStatus.Success);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // When the text cannot be parsed at all, the exception carries an
                        // ErrorResultV3 with the raw text rather than a BaseResultV3.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3
                        {
                            ResultCode = EnumResultCode.UnknownError,
                            DebugInfo = text
                        }, WebExceptionStatus.Success);
                    }
                }
                return result;
            }

            byte[] data = null;
            try
            {
                data = await api.GetDataAsync("User/SetInstalledAppsCount", values);
                // The same compressed flag tells the stream deserializer whether to decompress the
                // bytes.
                BaseResultV3 binaryResult = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(data), dataFormat, flag);
                if (binaryResult.ResultCode != EnumResultCode.Success)
                {
                    throw new APIException<BaseResultV3>(binaryResult, WebExceptionStatus.Success);
                }
                return binaryResult;
            }
            catch (WebException ex)
            {
                byte[] errorData = null;
                try
                {
                    BaseResultV3 errorResult = null;
                    if (ex.Response != null)
                    {
                        // The error body is parsed with the same format and compression that a
                        // successful response would use.
                        errorData = StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
                        errorResult = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(errorData), dataFormat, flag);
                    }
                    else
                    {
                        errorResult = new BaseResultV3
                        {
                            ResultCode = EnumResultCode.NetworkError
                        };
                    }
                    throw new APIException<BaseResultV3>(errorResult, ex.Status);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (Exception)
                {
                    // Unlike the text path, an unreadable error body here yields UnknownError with
                    // status Success and no DebugInfo.
                    throw new APIException<BaseResultV3>(new BaseResultV3
                    {
                        ResultCode = EnumResultCode.UnknownError
                    }, WebExceptionStatus.Success);
                }
            }
            catch (Exception)
            {
                // As in the text path, this catch also receives the APIException for a non-success
                // binary result and rebuilds it from data.
                try
                {
                    // If GetDataAsync failed before returning, data is still null, and new
                    // MemoryStream(null) throws. The inner catch then reports
                    // UnknownError.
                    BaseResultV3 errorResult = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(data), dataFormat, flag);
                    throw new APIException<BaseResultV3>(errorResult, WebExceptionStatus.Success);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (Exception)
                {
                    throw new APIException<BaseResultV3>(new BaseResultV3
                    {
                        ResultCode = EnumResultCode.UnknownError
                    }, WebExceptionStatus.Success);
                }
            }
        }
    }
}
