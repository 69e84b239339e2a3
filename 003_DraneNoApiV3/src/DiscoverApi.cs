/*
 * Calls the Discover/Stream endpoint and turns its response into a DiscoverResultV3, or builds the
 * URL for that call. Both public methods turn a DiscoverStreamRequest into the same set of query
 * keys. Stream then reads the format and compressed values from the query after
 * this.api.AppendDefaultParameters has run, and uses them to choose between fetching raw bytes and
 * fetching text. Once the request is under way, a non-success result code, a WebException or an
 * unreadable body all reach the caller as an APIException rather than as a return value.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.REST;
using Raldavan.Common;
using Raldavan.Common.REST;
using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
using DataFormatHelper = DraneNo.WindowsPhone8.Model.REST.DataFormatHelper;

namespace DraneNo.ApiV3
{
    /// <summary>
    /// Wraps the Discover/Stream endpoint. Every call goes through the IApi handed to the base
    /// class.
    /// </summary>
    public class DiscoverAPI : DraneNoAPIV3Base
    {
        public DiscoverAPI(IApi api)
            : base(api)
        {
        }

        /// <summary>
        /// Returns the result only when its ResultCode is Success. Any other result code, and any
        /// failure during the request, comes back as an APIException carrying whatever result could
        /// be built.
        /// </summary>
        public async Task<DiscoverResultV3> Stream(DiscoverStreamRequest req = null)
        {
            var args = new Query();
            if (req != null && req.Skip != null)
            {
                // Each skip entry gets its own indexed key, so a list of two values produces
                // skip[0] and skip[1].
                for (int i = 0; i < req.Skip.Count; i++)
                {
                    args[$"skip[{i}]"] = this.format(req.Skip[i]);
                }
            }
            // With a null request, no request keys are set, and the query holds only what
            // AppendDefaultParameters supplies.
            if (req != null)
            {
                args["pageindex"] = this.format(req.PageIndex);
                args["pagesize"] = this.format(req.PageSize);
                args["order"] = this.format(req.Order);
                args["token"] = this.format(req.Token);
                args["uniqueid"] = this.format(req.UniqueId);
                args["countrycode"] = this.format(req.CountryCode);
                args["osversion"] = this.format(req.OsVersion);
                args["clientversion"] = this.format(req.ClientVersion);
                args["currentuiculture"] = this.format(req.CurrentUICulture);
                args["currentculture"] = this.format(req.CurrentCulture);
                args["schemaversion"] = this.format(req.SchemaVersion);
                args["format"] = this.format(req.Format);
                args["networkinterfacetype"] = this.format(req.NetworkInterfaceType);
                args["screenpixelheight"] = this.format(req.ScreenPixelHeight);
                args["screenpixelwidth"] = this.format(req.ScreenPixelWidth);
                args["statistics"] = this.format(req.Statistics);
                args["nocache"] = this.format(req.NoCache);
                args["companionapp"] = this.format(req.CompanionApp);
                args["previewmode"] = this.format(req.PreviewMode);
                args["deviceid"] = this.format(req.DeviceId);
                args["region"] = this.format(req.Region);
                args["devicetype"] = this.format(req.DeviceType);
                args["platformfilter"] = this.format(req.PlatformFilter);
                args["clientplatform"] = this.format(req.ClientPlatform);
                args["clientappid"] = this.format(req.ClientAppId);
            }

            // Unless a parsable format value is found below, the response is treated as the enum's
            // default member.
            DataFormat responseformat = default(DataFormat);
            var compressedOut = false;
            // Within this method, dynArgs is read only for the format and compressed values. The
            // fetch calls below are given args.
            var dynArgs = this.api.AppendDefaultParameters(args as Dictionary<string, string>);
            // The format value is looked up after defaults are appended, so a default can choose
            // the response format even when req is null. Parsing ignores case, so "binary" matches
            // DataFormat.Binary. A name that matches no member throws ArgumentException, which is
            // swallowed.
            if (dynArgs.TryGetValue("format", out var responseFormatStr))
            {
                try
                {
                    responseformat = (DataFormat)System.Enum.Parse(typeof(DataFormat), responseFormatStr, true);
                }
                catch (System.ArgumentException)
                {
                    // responseformat is already initialized above
                }
            }

            if (dynArgs.TryGetValue("compressed", out var compressed))
            {
                bool compressedResult;
                // TryParse accepts only "true" or "false" in any case. Anything else, such as "1",
                // leaves compressedResult false.
                bool.TryParse(compressed, out compressedResult);
                compressedOut = compressedResult;
            }

            var contentTypeHeaders = new Dictionary<string, string>();
            contentTypeHeaders.Add("Content-Type", DataFormatHelper.ConvertToContentType(responseformat));
            // Content-Encoding is chosen in this order: "gzip" when compressed is true, otherwise
            // "binary" for the Binary format, otherwise "UTF-8". For example, format=binary with
            // no compressed value gives "binary".
            contentTypeHeaders.Add("Content-Encoding", compressedOut ? "gzip" : (responseformat == DataFormat.Binary) ? "binary" : "UTF-8");

            // Binary or compressed responses must be read as raw bytes so the serializer can
            // decode or decompress them. Every other format is fetched as a string.
            if (responseformat == DataFormat.Binary || compressedOut)
            {
                byte[] data = null;
                try
                {
                    data = await this.api.GetDataAsync($"Discover/Stream", args);
                    var binaryResult = SerializationHelper.DeserializeStream<DiscoverResultV3>(new System.IO.MemoryStream(data), responseformat, compressedOut );
                    // A non-success APIException thrown here is caught by the general catch below,
                    // which deserializes data again and throws a new APIException with that
                    // result.
                    if (binaryResult.ResultCode != EnumResultCode.Success)
                        throw new APIException<DiscoverResultV3>(binaryResult, System.Net.WebExceptionStatus.Success);
                    return binaryResult;
                }
                catch (System.Net.WebException wex)
                {
                    byte[] errdata = null;
                    try
                    {
                        DiscoverResultV3 res = null;
                        if (wex.Response != null)
                        {
                            // In this branch the error body is decoded with the same format and
                            // compression settings as the request, not with the response headers.
                            errdata = StreamHelper.ReadToEnd(wex.Response.GetResponseStream(), false);
                            res = SerializationHelper.DeserializeStream<DiscoverResultV3>(new System.IO.MemoryStream(errdata), responseformat, compressedOut);
                        }

                        // When the WebException has no response, res stays null, so the exception
                        // carries no result object.
                        throw new APIException<DiscoverResultV3>(res, wex.Status);
                    }
                    catch (APIException)
                    {
                        // An APIException thrown just above must pass through unchanged; without
                        // this clause the general catch below would replace it with a
                        // UnknownError.
                        throw;
                    }
                    catch (System.Exception)
                    {
                        // Any failure while reading or parsing the error body is reported as
                        // UnknownError rather than as the original WebException.
                        throw new APIException<DiscoverResultV3>(new DiscoverResultV3 { ResultCode = EnumResultCode.UnknownError }, System.Net.WebExceptionStatus.Success);
                    }
                }
                catch (System.Exception)
                {
                    try
                    {
                        // When GetDataAsync itself failed, data is still null, the MemoryStream
                        // constructor throws ArgumentNullException, and the clause below reports
                        // UnknownError.
                        var result = SerializationHelper.DeserializeStream<DiscoverResultV3>(new System.IO.MemoryStream(data), responseformat, compressedOut);
                        throw new APIException<DiscoverResultV3>(result, System.Net.WebExceptionStatus.Success);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (System.Exception)
                    {
                        throw new APIException<DiscoverResultV3>(new DiscoverResultV3 { ResultCode = EnumResultCode.UnknownError }, System.Net.WebExceptionStatus.Success);
                    }
                }
            }
            else
            {
                string data = string.Empty;
                try
                {
                    // If GetAsync throws something other than a WebException, data keeps its empty
                    // starting value for the general catch below.
                    data = await this.api.GetAsync($"Discover/Stream", args);
                    var result = SerializationHelper.Deserialize<DiscoverResultV3>(data, responseformat);
                    if (result.ResultCode != EnumResultCode.Success)
                    {
                        var finalResult = SerializationHelper.Deserialize<DiscoverResultV3>(data, responseformat);
                        throw new APIException<DiscoverResultV3>(finalResult, System.Net.WebExceptionStatus.Success);
                    }

                    return result;
                }
                catch (System.Net.WebException wex)
                {
                    string result_debugInfo = null;

                    try
                    {
                        DiscoverResultV3 result = null;
                        if (wex.Response != null)
                        {
                            var decompress = false;
                            
                            // Whether to decompress the error body depends only on the error
                            // response's own Content-Encoding header, not on the compressed query
                            // value.
                            if (wex.Response.Headers[System.Net.HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                decompress = true;
                            }
                            
                            using (var baseStream = wex.Response.GetResponseStream())
                            {
                                using (var innerStream = decompress ? new Raldavan.Common.Serialization.GZipStream(baseStream, Raldavan.Common.Serialization.CompressionMode.Decompress) : baseStream)
                                {
                                    // The error body is always read as UTF-8 text, and the raw
                                    // text is kept so it can be returned in DebugInfo.
                                    using (var sr = new System.IO.StreamReader(innerStream, System.Text.Encoding.UTF8))
                                    {
                                        result_debugInfo = sr.ReadToEnd();
                                    }
                                }
                            }
                            result = SerializationHelper.Deserialize<DiscoverResultV3>(result_debugInfo, responseformat);
                            // If the error body does not parse, a 404 is reported as
                            // NetworkError. Any other status gives UnknownError,
                            // with the raw body kept in DebugInfo.
                            if (result == null)
                            {
                                // A response that is not an HttpWebResponse makes the cast give
                                // null, so it falls to the UnknownError case.
                                var webResp = wex.Response as System.Net.HttpWebResponse;
                                if (webResp != null && webResp.StatusCode == System.Net.HttpStatusCode.NotFound)
                                {
                                    result = new DiscoverResultV3 { ResultCode = EnumResultCode.NetworkError };
                                }
                                else
                                {
                                    result = new DiscoverResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = result_debugInfo };
                                }
                            }
                        }
                        else
                        {
                            // A WebException with no response at all, such as a failed connection,
                            // is reported as NetworkError.
                            result = new DiscoverResultV3 { ResultCode = EnumResultCode.NetworkError };
                        }
                        // This path keeps the WebException's status, while the other paths pass
                        // WebExceptionStatus.Success.
                        throw new APIException<DiscoverResultV3>(result, wex.Status);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (System.Exception)
                    {
                        // result_debugInfo is still null here if the failure happened before the
                        // body was read.
                        throw new APIException<DiscoverResultV3>(
                            new DiscoverResultV3()
                            {
                                ResultCode = EnumResultCode.UnknownError,
                                DebugInfo = result_debugInfo
                            },
                            wex.Status);
                    }
                }
                catch (System.Exception)
                {
                    try
                    {
                        // The same response text is parsed again, so a non-success result thrown
                        // inside the try block reaches the caller with its own result code.
                        var result = SerializationHelper.Deserialize<DiscoverResultV3>(data, responseformat);
                        throw new APIException<DiscoverResultV3>(result, System.Net.WebExceptionStatus.Success);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (System.Exception)
                    {
                        // This last fallback throws APIException<ErrorResultV3>, not
                        // APIException<DiscoverResultV3>, so a handler that catches only the
                        // DiscoverResultV3 form will not see it. The unparsed response text goes
                        // into DebugInfo.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3
                        {
                            ResultCode = EnumResultCode.UnknownError,
                            DebugInfo = data
                        }, System.Net.WebExceptionStatus.Success);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the same query as Stream and returns the endpoint URL without sending a request.
        /// </summary>
        public string GetUrlForStream(DiscoverStreamRequest req = null)
        {
            var args = new Query();
            if (req != null && req.Skip != null)
            {
                for (int i = 0; i < req.Skip.Count; i++)
                {
                    args[$"skip[{i}]"] = this.format(req.Skip[i]);
                }
            }
            if (req != null)
            {
                args["pageindex"] = this.format(req.PageIndex);
                args["pagesize"] = this.format(req.PageSize);
                args["order"] = this.format(req.Order);
                args["token"] = this.format(req.Token);
                args["uniqueid"] = this.format(req.UniqueId);
                args["countrycode"] = this.format(req.CountryCode);
                args["osversion"] = this.format(req.OsVersion);
                args["clientversion"] = this.format(req.ClientVersion);
                args["currentuiculture"] = this.format(req.CurrentUICulture);
                args["currentculture"] = this.format(req.CurrentCulture);
                args["schemaversion"] = this.format(req.SchemaVersion);
                args["format"] = this.format(req.Format);
                args["networkinterfacetype"] = this.format(req.NetworkInterfaceType);
                args["screenpixelheight"] = this.format(req.ScreenPixelHeight);
                args["screenpixelwidth"] = this.format(req.ScreenPixelWidth);
                args["statistics"] = this.format(req.Statistics);
                args["nocache"] = this.format(req.NoCache);
                args["companionapp"] = this.format(req.CompanionApp);
                args["previewmode"] = this.format(req.PreviewMode);
                args["deviceid"] = this.format(req.DeviceId);
                args["region"] = this.format(req.Region);
                args["devicetype"] = this.format(req.DeviceType);
                args["platformfilter"] = this.format(req.PlatformFilter);
                args["clientplatform"] = this.format(req.ClientPlatform);
                args["clientappid"] = this.format(req.ClientAppId);
            }
            string responseFormatStr;
            var dynArgs = this.api.AppendDefaultParameters(args as Dictionary<string, string>);
            if (dynArgs.TryGetValue("format", out responseFormatStr))
            {
                try
                {
                    var responseFormat = (DataFormat)System.Enum.Parse(typeof(DataFormat), responseFormatStr, true);
                }
                catch (System.ArgumentException)
                {
                }
            }
            if (dynArgs.TryGetValue("compressed", out var compressed))
            {
                bool result;
                bool.TryParse(compressed, out result);
            }

            // The URL is built from args, the same keys Stream sends, under the same
            // Discover/Stream path.
            return this.api.GetUrl($"Discover/Stream", args);
        }
    }
}
