/*
 * Fetches details for one or more app lists from the "AppLists/Details" endpoint and hands them
 * back only when the server reports Success. Details copies the request's fields into a Query. It
 * reads the effective format and compression from api.AppendDefaultParameters and then takes one
 * of two paths: text through api.GetAsync or bytes through api.GetDataAsync. Both paths parse the
 * reply into ListResultV3<AppListV3>. Failures inside the request and parse steps leave as an
 * APIException, so callers read the outcome from the exception's result rather than from a return
 * value.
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
using System.Text;
using System.Threading.Tasks;
using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
using DataFormatHelper = DraneNo.WindowsPhone8.Model.REST.DataFormatHelper;

namespace DraneNo.ApiV3
{
    public partial class AppListsAPI : DraneNoAPIV3Base
    { 
        /// <summary>
        /// A null req skips every request field but still sends the call, with whatever parameters
        /// the Query and its defaults hold.
        /// </summary>
        public async Task<ListResultV3<AppListV3>> Details(AppListDetailsRequest req)
        {
            Query param = new Query();

            // Each id gets its own indexed key, so two ids produce "applistids[0]" and
            // "applistids[1]"; an empty list adds none.
            if (req != null && req.AppListIds != null)
            {
                for (int i = 0; i < req.AppListIds.Count; i++)
                {
                    param[$"applistids[{i}]"] = format(req.AppListIds[i]);
                }
            }

            if (req != null)
            {
                param["thankspagesize"] = format(req.ThanksPageSize);
                param["thankspageindex"] = format(req.ThanksPageIndex);
                param["token"] = format(req.Token);
                param["uniqueid"] = format(req.UniqueId);
                param["countrycode"] = format(req.CountryCode);
                param["osversion"] = format(req.OsVersion);
                param["clientversion"] = format(req.ClientVersion);
                param["currentuiculture"] = format(req.CurrentUICulture);
                param["currentculture"] = format(req.CurrentCulture);
                param["schemaversion"] = format(req.SchemaVersion);
                param["format"] = format(req.Format);
                param["networkinterfacetype"] = format(req.NetworkInterfaceType);
                param["screenpixelheight"] = format(req.ScreenPixelHeight);
                param["screenpixelwidth"] = format(req.ScreenPixelWidth);
                param["statistics"] = format(req.Statistics);
                param["nocache"] = format(req.NoCache);
                param["companionapp"] = format(req.CompanionApp);
                param["previewmode"] = format(req.PreviewMode);
                param["deviceid"] = format(req.DeviceId);
                param["region"] = format(req.Region);
                param["devicetype"] = format(req.DeviceType);
                param["platformfilter"] = format(req.PlatformFilter);
                param["clientplatform"] = format(req.ClientPlatform);
                param["clientappid"] = format(req.ClientAppId);
            }

            // The response format and compression flag are taken from the parameters after
            // defaults are appended, not from req directly, so a default can decide how the reply
            // is parsed.
            var dataFormat = DataFormat.Xml;
            bool compressed = false;
            var defaultParameters = api.AppendDefaultParameters(param);
            string strVal;
            if (defaultParameters.TryGetValue("format", out strVal))
            {
                // An unknown format name keeps DataFormat.Xml instead of failing the call.
                try
                {
                    dataFormat = (DataFormat) Enum.Parse(typeof (DataFormat), strVal, true);
                }
                catch (ArgumentException)
                {
                }
            }
            // bool.TryParse ignores case, so "True" or "true" turns compression on; any unparsable
            // text leaves it false.
            if (defaultParameters.TryGetValue("compressed", out strVal))
            {
                bool tmp;
                if (bool.TryParse(strVal, out tmp))
                {
                    compressed = tmp;
                }
            }

            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Content-Type", dataFormat.ConvertToContentType());
            // Compressed wins over format: Xml with compressed true gives "gzip", Binary
            // uncompressed gives "binary", and any other format uncompressed gives "UTF-8".
            headers.Add("Content-Encoding", compressed ? "gzip" : dataFormat == DataFormat.Binary ? "binary" : "UTF-8");

            // Plain-text replies take the string path. Binary or compressed replies are fetched as
            // bytes and parsed from a stream.
            if (dataFormat != DataFormat.Binary && !compressed)
            {
                // Starting from an empty string lets the general handler below parse something
                // even when GetAsync failed before assigning the reply.
                var result = string.Empty;
                try
                {
                    result = await api.GetAsync("AppLists/Details", param);
                    var moviesResult = result.Deserialize<ListResultV3<AppListV3>>(dataFormat);

                    // Only a Success code is returned to the caller; any other code is raised as
                    // an APIException carrying the parsed result. That throw is caught by the
                    // general handler below, which parses the same text again and throws it once
                    // more.
                    if (moviesResult.ResultCode != EnumResultCode.Success)
                    {
                        var r = result.Deserialize<ListResultV3<AppListV3>>(dataFormat);
                        throw new APIException<ListResultV3<AppListV3>>(r);
                    }
                    return moviesResult;
                }
                catch (WebException wex)
                {
                    // Kept outside the inner try so the UnknownError fallback can attach whatever
                    // text was read before a later step threw.
                    string responseString = null;
                    ListResultV3<AppListV3> rr = null;
                    try
                    {
                        if (wex.Response != null)
                        {
                            // The cast yields null for a response that is not HTTP, which is why
                            // the 404 check below tests for null first.
                            HttpWebResponse response = wex.Response as HttpWebResponse;
                            bool isCompressed = false;
                            // Decompression follows the error response's own Content-Encoding
                            // header, since on this path the request's compressed flag is always
                            // false.
                            if (wex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                isCompressed = true;
                            }

                            // The nested usings dispose the reader, the optional GZipStream and
                            // the response stream together once the body is read.
                            using (Stream responseStream = wex.Response.GetResponseStream())
                            using
                                (Stream str = isCompressed ? new GZipStream(responseStream, CompressionMode.Decompress) : responseStream)
                            using (var reader = new StreamReader(str, Encoding.UTF8))
                            {
                                responseString = reader.ReadToEnd();
                            }
                            rr = responseString.Deserialize<ListResultV3<AppListV3>>(dataFormat);
                            // When the error body does not parse into a result, a 404 becomes
                            // NetworkError, and any other status becomes UnknownError with the raw
                            // body kept as DebugInfo.
                            if (rr == null)
                            {
                                if (response != null && response.StatusCode == HttpStatusCode.NotFound)
                                {
                                    rr = new ListResultV3<AppListV3>
                                    {
                                        ResultCode = EnumResultCode.NetworkError
                                    };
                                }
                                else
                                {
                                    rr = new ListResultV3<AppListV3>
                                    {
                                        ResultCode = EnumResultCode.UnknownError,
                                        DebugInfo = responseString
                                    };
                                }
                            }
                        }
                        else
                        {
                            // A WebException with no response, such as a failed connection, is
                            // reported as NetworkError.
                            rr = new ListResultV3<AppListV3>
                            {
                                ResultCode = EnumResultCode.NetworkError
                            };
                        }

                        throw new APIException<ListResultV3<AppListV3>>(rr, wex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // Reached when reading or parsing the error body throws; DebugInfo holds
                        // the text read so far, or null if reading never finished.
                        throw new APIException<ListResultV3<AppListV3>>(new ListResultV3<AppListV3>
                        {
                            ResultCode = EnumResultCode.UnknownError,
                            DebugInfo = responseString
                        }, wex.Status);
                    }
                }
                catch (Exception)
                {
                    // The parse is retried on the stored reply text, so a reply that parses is
                    // rethrown with its own result code.
                    try
                    {
                        ListResultV3<AppListV3> tmpResult = result.Deserialize<ListResultV3<AppListV3>>(dataFormat);
                        throw new APIException<ListResultV3<AppListV3>>(tmpResult);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // This fallback wraps an ErrorResultV3 rather than a list result, so a
                        // caller catching only the list-typed exception will not see it; the raw
                        // reply text goes into DebugInfo.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3
                        {
                            ResultCode = EnumResultCode.UnknownError,
                            DebugInfo = result
                        });
                    }
                }
            }
            else
            {
                // Left null until GetDataAsync succeeds; if that call throws, the general
                // handler's new MemoryStream(null) throws as well and ends in the UnknownError
                // fallback.
                byte[] rawdata = null;
                try
                {
                    rawdata = await api.GetDataAsync("AppLists/Details", param);

                    // The compressed flag is passed along with the format, so decompression is
                    // left to the helper rather than done here.
                    var moviesResult = SerializationHelper.DeserializeStream<ListResultV3<AppListV3>>(new MemoryStream(rawdata),
                        dataFormat,
                        compressed);

                    // As on the text path, a code other than Success is thrown, not returned.
                    if (moviesResult.ResultCode != EnumResultCode.Success)
                        throw new APIException<ListResultV3<AppListV3>>(moviesResult, WebExceptionStatus.Success);
                    return moviesResult;
                }
                catch (WebException wex)
                {
                    // The error body is read as bytes and parsed with the same format and
                    // compression settings as a normal reply.
                    byte[] debuginfo = null;
                    try
                    {
                        ListResultV3<AppListV3> r = null;
                        if (wex.Response != null)
                        {
                            debuginfo = StreamHelper.ReadToEnd(wex.Response.GetResponseStream());
                            r =
                                SerializationHelper.DeserializeStream<ListResultV3<AppListV3>>(
                                    new MemoryStream(debuginfo), dataFormat,
                                    compressed);
                        }

                        // When there was no response, r stays null and the exception carries a
                        // null result with the WebException's status, unlike the text path, which
                        // builds a NetworkError result here.
                        throw new APIException<ListResultV3<AppListV3>>(r, wex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // Any failure while reading or parsing the error body gives a bare
                        // UnknownError with no debug text.
                        throw new APIException<ListResultV3<AppListV3>>(new ListResultV3<AppListV3>
                        {
                            ResultCode = EnumResultCode.UnknownError
                        }, WebExceptionStatus.Success);
                    }
                }
                catch (Exception)
                {
                    // Also reached by the non-Success throw above; the same bytes are parsed again
                    // and thrown with the same result.
                    try
                    {
                        var s = SerializationHelper.DeserializeStream<ListResultV3<AppListV3>>(new MemoryStream(rawdata),
                            dataFormat,
                            compressed);
                        throw new APIException<ListResultV3<AppListV3>>(s, WebExceptionStatus.Success);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // If the bytes cannot be parsed, or rawdata is still null, the caller gets
                        // a bare UnknownError.
                        throw new APIException<ListResultV3<AppListV3>>(new ListResultV3<AppListV3>
                        {
                            ResultCode = EnumResultCode.UnknownError
                        }, WebExceptionStatus.Success);
                    }
                }
            }
        }
    }
}
