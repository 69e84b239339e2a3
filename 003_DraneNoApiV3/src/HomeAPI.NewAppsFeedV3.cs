/*
 * Fetches the new-apps feed from the Home/NewAppsFeed endpoint and returns the deserialized
 * NewAppsFeedV3 only when its ResultCode is Success. The request properties become a query. The
 * merged default parameters decide the data format and whether the payload is compressed. That
 * choice sends the call down one of two matching paths: text via GetAsync or bytes via
 * GetDataAsync. Each path turns a failed result, a WebException or any other failure into an
 * APIException. Where possible, that exception carries a model decoded from the server's body, and
 * otherwise a synthetic NetworkError or UnknownError.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.REST;
using Raldavan.Common;
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;
using System.Threading.Tasks;
using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
using DataFormatHelper = DraneNo.WindowsPhone8.Model.REST.DataFormatHelper;

namespace DraneNo.ApiV3
{
    public partial class HomeAPI : DraneNoAPIV3Base
    {
        /// <summary>
        /// New Apps Feed v3
        /// </summary>
        public async Task<NewAppsFeedV3> GetNewAppsFeedV3(UserFeedRequestV3 req)
        {
            // When req is null no key is set, so the query sent to the endpoint has no entries of
            // its own.
            var query = new Query();
            if (req != null)
            {
                query["pageindex"] = format(req.PageIndex);
                query["pagesize"] = format(req.PageSize);
                query["userid"] = format(req.UserId);
                query["querytoken"] = format(req.QueryToken);
                query["continuationtoken"] = format(req.ContinuationToken);
                query["pregenerated"] = format(req.Pregenerated);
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

            // These defaults of JSON text and no compression change only if the merged parameters
            // carry a parsable format or compressed value.
            var dataFormat = DataFormat.Json;
            bool isCompressed = false;
            // The merged dictionary is read here only for format and compressed; both calls below
            // still pass query.
            var param = api.AppendDefaultParameters(query);
            string tmp;
            if (param.TryGetValue("format", out tmp))
            {
                // Enum.Parse ignores case here, so "binary" selects DataFormat.Binary. A name
                // matching no member throws ArgumentException, which is swallowed, and JSON stays
                // in effect.
                try
                {
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), tmp, true);
                }
                catch (ArgumentException)
                { }
            }

            if (param.TryGetValue("compressed", out tmp))
            {
                bool result;
                // bool.TryParse accepts "true" or "false" in any case; any other text, such as
                // "1", leaves isCompressed false.
                if (bool.TryParse(tmp, out result))
                {
                    isCompressed = result;
                }
            }

            var headers = new System.Collections.Generic.Dictionary<string, string>();
            headers.Add("Content-Type", dataFormat.ConvertToContentType());
            headers.Add("Content-Encoding", isCompressed ? "gzip" : (dataFormat == DataFormat.Binary ? "binary" : "UTF-8"));

            // Only uncompressed, non-binary responses are read as a string; binary or compressed
            // payloads take the byte-array path below.
            if (dataFormat != DataFormat.Binary && !isCompressed)
            {
                // Starts empty so the outer catch has a value to deserialize even when GetAsync
                // fails before returning.
                string result = string.Empty;
                try
                {
                    result = await api.GetAsync("Home/NewAppsFeed", query);
                    NewAppsFeedV3 resultModel = result.Deserialize<NewAppsFeedV3>(dataFormat);
                    // A result marked as failed is thrown, not returned; the catch (Exception)
                    // below then catches it, deserializes result again and throws an APIException
                    // built the same way.
                    if (resultModel.ResultCode != EnumResultCode.Success)
                    {
                        var obj = result.Deserialize<NewAppsFeedV3>(dataFormat);
                        throw new APIException<NewAppsFeedV3>(obj);
                    }
                    return resultModel;
                }
                catch (WebException ex)
                {
                    // Declared outside the inner try so the last fallback can attach whatever text
                    // was read, or null if reading failed first.
                    string resultReaded = null;
                    try
                    {
                        NewAppsFeedV3 obj = null;
                        // A WebException without a response got no HTTP answer at all, so it is
                        // reported as NetworkError.
                        if (ex.Response != null)
                        {
                            bool isGzip = false;
                            // The error body is unzipped only when the server labels it gzip;
                            // otherwise the raw stream is read as UTF-8.
                            if (ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                isGzip = true;
                            }

                            using (var input = ex.Response.GetResponseStream())
                            using (var comp = isGzip ? new GZipStream(input, CompressionMode.Decompress) : input)
                            using (var reader = new StreamReader(comp, Encoding.UTF8))
                            {
                                resultReaded = reader.ReadToEnd();
                            }
                            obj = resultReaded.Deserialize<NewAppsFeedV3>(dataFormat);
                            // If the body deserializes to null, a 404 status becomes NetworkError
                            // and any other status becomes UnknownError with the raw body in
                            // DebugInfo.
                            if (obj == null)
                            {
                                var rest = ex.Response as HttpWebResponse;
                                if (rest != null && rest.StatusCode == HttpStatusCode.NotFound)
                                {
                                    obj = new NewAppsFeedV3() { ResultCode = EnumResultCode.NetworkError };
                                }
                                else
                                {
                                    obj = new NewAppsFeedV3() { ResultCode = EnumResultCode.UnknownError, DebugInfo = resultReaded };
                                }
                            }
                        }
                        else
                        {
                            obj = new NewAppsFeedV3() { ResultCode = EnumResultCode.NetworkError };
                        }

                        // Carries the WebExceptionStatus of the failure alongside the model.
                        throw new APIException<NewAppsFeedV3>(obj, ex.Status);
                    }
                    catch (APIException)
                    {
                        // Lets the exception just built leave unchanged instead of being rewrapped
                        // by the catch-all below.
                        throw;
                    }
                    catch (Exception)
                    {
                        // Reached when reading or parsing the error body throws.
                        throw new APIException<NewAppsFeedV3>(new NewAppsFeedV3() { ResultCode = EnumResultCode.UnknownError, DebugInfo = resultReaded }, ex.Status);
                    }
                }
                catch (Exception)
                {
                    // Any non-web failure ends here, including the non-success APIException thrown
                    // above; result holds the response text, or the empty string if GetAsync never
                    // returned.
                    try
                    {
                        var obj = result.Deserialize<NewAppsFeedV3>(dataFormat);
                        throw new APIException<NewAppsFeedV3>(obj);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // If the text cannot be deserialized, it goes out as DebugInfo of an
                        // ErrorResultV3, so this path throws a different generic APIException type
                        // than the others.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3() { ResultCode = EnumResultCode.UnknownError, DebugInfo = result });
                    }
                }
            }
            else
            {
                // Stays null if GetDataAsync fails; new MemoryStream(null) in the catch-all then
                // throws ArgumentNullException, which ends in the plain UnknownError below.
                byte[] buffer = null;

                try
                {
                    buffer = await api.GetDataAsync("Home/NewAppsFeed", query);
                    // Decoded with the same format and compression flag that chose this path, for
                    // example format=binary with compressed=false, or format=json with
                    // compressed=true.
                    var resultModel = new MemoryStream(buffer).DeserializeStream<NewAppsFeedV3>(dataFormat, isCompressed);
                    // As on the text path, this throw is caught by the catch-all, which decodes
                    // buffer again and rethrows.
                    if (resultModel.ResultCode != EnumResultCode.Success)
                        throw new APIException<NewAppsFeedV3>(resultModel);
                    return resultModel;
                }
                catch (WebException ex)
                {
                    byte[] errorBuffer = null;
                    try
                    {
                        NewAppsFeedV3 obj = null;
                        if (ex.Response != null)
                        {
                            // The error body is decoded with the same format and compression flag
                            // as a normal response, without looking at its Content-Encoding
                            // header.
                            errorBuffer = ex.Response.GetResponseStream().ReadToEnd(false);
                            obj = new MemoryStream(errorBuffer).DeserializeStream<NewAppsFeedV3>(dataFormat, isCompressed);
                        }
                        else
                        {
                            obj = new NewAppsFeedV3() { ResultCode = EnumResultCode.NetworkError };
                        }

                        throw new APIException<NewAppsFeedV3>(obj, ex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // Failures on this path carry no DebugInfo, since only bytes were read.
                        throw new APIException<NewAppsFeedV3>(new NewAppsFeedV3() { ResultCode = EnumResultCode.UnknownError });
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        var obj = new MemoryStream(buffer).DeserializeStream<NewAppsFeedV3>(dataFormat, isCompressed);
                        throw new APIException<NewAppsFeedV3>(obj);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new APIException<NewAppsFeedV3>(new NewAppsFeedV3() { ResultCode = EnumResultCode.UnknownError });
                    }
                }
            }
        }
    }
}
