/*
 * Sends an unfollow request for one or more app lists and returns the server's ActivityResultV3,
 * throwing APIException when the result is not a success or the call fails. The request fields are
 * flattened into a Query, which AppendDefaultParameters extends; the extended set decides the wire
 * format and compression. Binary or compressed replies are fetched as bytes through GetDataAsync,
 * while all other replies are fetched as text through GetAsync. Both paths turn web errors,
 * unreadable bodies and non-success codes into APIException carrying a result object, falling back
 * to UnknownError when nothing can be deserialized.
 */
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.REST;
using Raldavan.Common.REST;
using StreamHelper = Raldavan.Common.StreamHelper;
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
    public partial class AppListsAPI : DraneNoAPIV3Base
    {
        /// <summary>
        /// A null request is allowed and sends only the parameters that AppendDefaultParameters
        /// supplies.
        /// </summary>
        public async Task<ActivityResultV3> Unfollow(MultiListRequest req)
        {
            Query q = new Query();

            if (req != null && req.AppListIds != null)
            {
                // Each id gets an indexed key, so ids [7, 9] become applistids[0] and
                // applistids[1], in list order.
                for (int i = 0; i < req.AppListIds.Count; i++)
                {
                    q[string.Format("applistids[{0}]", i)] = format(req.AppListIds[i]);
                }
            }
            if (req != null)
            {
                q["debug"] = format(req.Debug);
                q["token"] = format(req.Token);
                q["uniqueid"] = format(req.UniqueId);
                q["countrycode"] = format(req.CountryCode);
                q["osversion"] = format(req.OsVersion);
                q["clientversion"] = format(req.ClientVersion);
                
                q["currentuiculture"] = format(req.CurrentUICulture);
                q["currentculture"] = format(req.CurrentCulture);
                
                q["schemaversion"] = format(req.SchemaVersion);
                q["format"] = format(req.Format);
                q["networkinterfacetype"] = format(req.NetworkInterfaceType);
                q["screenpixelheight"] = format(req.ScreenPixelHeight);
                q["screenpixelwidth"] = format(req.ScreenPixelWidth);
                q["statistics"] = format(req.Statistics);
                q["nocache"] = format(req.NoCache);
                q["companionapp"] = format(req.CompanionApp);
                q["previewmode"] = format(req.PreviewMode);
                q["deviceid"] = format(req.DeviceId);
                q["region"] = format(req.Region);
                q["devicetype"] = format(req.DeviceType);
                q["platformfilter"] = format(req.PlatformFilter);
                q["clientplatform"] = format(req.ClientPlatform);
                q["clientappid"] = format(req.ClientAppId);
            }

            DataFormat dataFormat = DataFormat.Xml;
            bool compressed = false;

            // Format and compression are read from the parameter set after defaults are added, so
            // a default can choose them when the request did not.
            var qparam = this.api.AppendDefaultParameters(q);
            string rf;
            if (qparam.TryGetValue("format", out rf))
            {
                try
                {
                    // Parsing ignores case; an unknown name throws ArgumentException, and so does
                    // a null one, so dataFormat stays Xml in both cases.
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), rf, true);
                }
                catch (ArgumentException)
                {
                }
            }

            bool b;

            if (qparam.TryGetValue("compressed", out rf))
            {
                // Only a value that bool.TryParse accepts, such as "true" or "False", changes
                // compressed; anything else leaves it false.
                if (bool.TryParse(rf, out b))
                {
                    compressed = b;
                }
            }

            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Content-Type", DataFormatHelper.ConvertToContentType(dataFormat));
            headers.Add("Content-Encoding", compressed ? "gzip" : (dataFormat == DataFormat.Binary ? "binary" : "UTF-8"));

            // Binary or compressed bodies cannot be read as plain text, so they take the byte
            // path; every other format takes the string path below.
            if (dataFormat == DataFormat.Binary || compressed)
            {
                byte[] data = null;

                try
                {
                    data = await this.api.GetDataAsync("AppLists/Unfollow", q);

                    // The stream is decoded with the same format and compression flag that chose
                    // this branch.
                    var binaryResult = SerializationHelper.DeserializeStream<ActivityResultV3>(new MemoryStream(data), dataFormat, compressed);
                    if (binaryResult.ResultCode != EnumResultCode.Success)
                        throw new APIException<ActivityResultV3>(binaryResult, WebExceptionStatus.Success);
                    return binaryResult;
                }
                catch (WebException wex)
                {
                    byte[] debugData = null;

                    try
                    {
                        ActivityResultV3 er = null;

                        if (wex.Response != null)
                        {
                            // The error body is read as bytes and decoded like a normal reply,
                            // since the server may send a result object with the failure status.
                            debugData = StreamHelper.ReadToEnd(wex.Response.GetResponseStream(), false);

                            er = SerializationHelper.DeserializeStream<ActivityResultV3>(new MemoryStream(debugData), dataFormat, compressed);
                        }

                        // With no response available, er stays null and the exception carries only
                        // the web status.
                        throw new APIException<ActivityResultV3>(er, wex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // Any failure while reading or decoding the error body is reported as
                        // UnknownError.
                        throw new APIException<ActivityResultV3>(new ActivityResultV3 { ResultCode = EnumResultCode.UnknownError });
                    }
                }
                catch (Exception)
                {
                    // This handler also receives the APIException thrown for a non-success code,
                    // and that result is decoded again from the same bytes. If GetDataAsync
                    // failed, data is still null, so the MemoryStream constructor throws and the
                    // inner handler reports UnknownError.
                    try
                    {
                        var error = SerializationHelper.DeserializeStream<ActivityResultV3>(new MemoryStream(data), dataFormat, compressed);

                        throw new APIException<ActivityResultV3>(error);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<ActivityResultV3>(new ActivityResultV3 { ResultCode = EnumResultCode.UnknownError });
                    }
                }
            }
            else
            {
                string json = string.Empty;

                try
                {
                    // Both header arguments are passed as null here.
                    var result = await this.api.GetAsync("AppLists/Unfollow", q, null, null);

                    json = result;

                    var x = SerializationHelper.Deserialize<ActivityResultV3>(json, dataFormat);

                    // Only a Success code returns normally; any other code falls through and the
                    // same text is decoded again into the thrown result.
                    if (x.ResultCode == EnumResultCode.Success)
                    {
                        return x;
                    }

                    var error = SerializationHelper.Deserialize<ActivityResultV3>(json, dataFormat);

                    throw new APIException<ActivityResultV3>(error);
                }
                catch (WebException wex)
                {
                    string content = null;

                    try
                    {
                        ActivityResultV3 er = null;

                        if (wex.Response != null)
                        {
                            bool gzip = false;

                            // Decompression is decided by the error response's own
                            // Content-Encoding header, not by the compressed flag, since that flag
                            // is false on this path.
                            if (wex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                gzip = true;
                            }

                            using (var responseStream = wex.Response.GetResponseStream())
                            {
                                using (var s = gzip ? new GZipStream(responseStream, CompressionMode.Decompress) : responseStream)
                                {
                                    using (var tr = new System.IO.StreamReader(s, Encoding.UTF8))
                                    {
                                        content = tr.ReadToEnd();
                                    }
                                }
                            }

                            // If the body does not decode into a result, er is null and the checks
                            // below build one.
                            er = SerializationHelper.Deserialize<ActivityResultV3>(content, dataFormat);

                            if (er == null)
                            {
                                var webExceptionResponse = wex.Response as System.Net.HttpWebResponse;

                                // A 404 with an undecodable body counts as a network error; any
                                // other status keeps the raw body in DebugInfo as UnknownError.
                                if (webExceptionResponse != null && (int)webExceptionResponse.StatusCode == 404)
                                    er = new ActivityResultV3
                                    {
                                        ResultCode = EnumResultCode.NetworkError
                                    };
                                else
                                    er = new ActivityResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = content };
                            }
                        }
                        else
                            er = new ActivityResultV3
                            {
                                ResultCode = EnumResultCode.NetworkError
                            };

                        throw new APIException<ActivityResultV3>(er, wex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // A failure while reading or decoding keeps whatever text was read,
                        // possibly null, as DebugInfo along with the web status.
                        throw new APIException<ActivityResultV3>(new ActivityResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = content }, wex.Status);
                    }
                }
                catch (Exception ex)
                {
                    // This handler also receives the APIException thrown above for a non-success
                    // code, and the same json is decoded again and rethrown. If GetAsync itself
                    // failed, json is still the empty string.
                    try
                    {
                        var error = SerializationHelper.Deserialize<ActivityResultV3>(json, dataFormat);

                        throw new APIException<ActivityResultV3>(error);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // When the text cannot be decoded, the error is wrapped as ErrorResultV3
                        // with the raw text in DebugInfo, not as ActivityResultV3.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = json });
                    }
                }
            }
        }
    }
}
