/*
 * Client calls for a home endpoint group: Empty fires a bare GET, and FeaturedMetadata builds a
 * query from an optional request, settles the response format and compression from the merged
 * default parameters, then fetches either text or raw bytes. Both FeaturedMetadata paths either
 * return a result whose ResultCode is Success or throw an APIException carrying a result object.
 * Server error bodies, missing responses and deserialization failures are all mapped into such a
 * result object.
 */
namespace DraneNo.ApiV3
{
    using Raldavan.Common.Serialization;
    using Raldavan.Common.REST;
    using Raldavan.Common.RPAL;
    using DraneNo.WindowsPhone8.Model.Models;
    using DraneNo.WindowsPhone8.Model.Models.Requests;
    using DraneNo.WindowsPhone8.Model.Models.Results;
    using DraneNo.WindowsPhone8.Model.Models.Schema;
    using DraneNo.WindowsPhone8.Model.Models.Vocabulary;
    using DraneNo.WindowsPhone8.Model.REST;

    public partial class HomeAPI : DraneNoAPIV3Base
    {
        /// <summary>
        /// Sends a GET to Home/Empty using only the default parameters, and never inspects the
        /// response text.
        /// </summary>
        public async System.Threading.Tasks.Task Empty()
        {
            var query = new Query();
            var allParameters = this.api.AppendDefaultParameters(query);

			string param;
            if (allParameters.TryGetValue("format", out param))
            {
                // Enum.Parse matches case-insensitively, and a name it cannot match raises
                // ArgumentException, which is ignored here.
                try     { var val_format = (DataFormat)System.Enum.Parse(typeof(DataFormat), param, true); }
                catch (System.ArgumentException) { }
            }

            if (allParameters.TryGetValue("compressed", out param))
            {
                bool val_compressed;
                if (bool.TryParse(param, out val_compressed)) { }
            }

            var response = await api.GetAsync("Home/Empty", query);
        }

        /// <summary>
        /// Returns the deserialized metadata only when its ResultCode is Success. Every other
        /// outcome leaves as an APIException, so callers must catch it to see failure codes.
        /// </summary>
        public async System.Threading.Tasks.Task<FeaturedMetadata> FeaturedMetadata(RequestBaseV3 req = null)
        {
            var query = new Query();
            if (req != null)
            {
                // Each request property becomes one query key, converted by the format helper.
                // With a null request, only the default parameters reach the server.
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

            // The default format is JSON
            var responseFormat = DataFormat.Json;
            var responseCompressed = false;

            // The returned parameter set, not the request object, decides the response format and
            // compression, so a default "format" value overrides the Json fallback.
            var allParameters = this.api.AppendDefaultParameters(query);

			string param;
            if (allParameters.TryGetValue("format", out param))
            {
                // For example, "binary" or "Binary" both yield DataFormat.Binary. An unknown name
                // keeps the earlier value, Json.
                try     { responseFormat = (DataFormat)System.Enum.Parse(typeof(DataFormat), param, true); }
                catch (System.ArgumentException) { }
            }

            if (allParameters.TryGetValue("compressed", out param))
            {
                bool val_compressed;
                // "true" or "True" sets compression. Anything bool.TryParse rejects, such as "1",
                // leaves it false.
                if (bool.TryParse(param, out val_compressed)) { responseCompressed = val_compressed; }
            }

            var headers = new System.Collections.Generic.Dictionary<string, string>();

            headers.Add("Content-Type", DataFormatHelper.ConvertToContentType(responseFormat));
            // For example, uncompressed Json gives "UTF-8", Binary gives "binary", and any
            // compressed format gives "gzip".
            headers.Add("Content-Encoding", responseCompressed ? "gzip" : ((responseFormat == DataFormat.Binary) ? "binary" : "UTF-8"));

            // Non-binary, uncompressed response
            if (responseFormat != DataFormat.Binary && !responseCompressed)
            {
                // Declared outside the try so the general catch below can reuse whatever text was
                // received. It stays empty if the GET itself failed.
                string responseText = string.Empty;

                try
                {
                    // Retrieve the response text from the API
                    responseText = await api.GetAsync("Home/FeaturedMetadata", query);

                    // Deserialize the response text
                    var _result = SerializationHelper.Deserialize<FeaturedMetadata>(responseText, responseFormat);

                    // A body that parses but reports a non-success code is thrown with status
                    // Success. That exception is not a WebException, so it falls into the general
                    // catch further down, which deserializes the same text again and throws a
                    // fresh APIException.
                    if (_result.ResultCode != EnumResultCode.Success)
                    {
                        // Attempt to deserialize into the valid response object
                        var _response = SerializationHelper.Deserialize<FeaturedMetadata>(responseText, responseFormat);

                        // Error, throw the APIException with the custom response object
                        throw new APIException<FeaturedMetadata>(_response, System.Net.WebExceptionStatus.Success);
                    }
                    else return _result;
                }
                catch (System.Net.WebException wex)
                {
                    // Held outside the inner try so the fallback exception can still carry the raw
                    // error body as DebugInfo.
                    string content = null;
                    try
                    {
                        FeaturedMetadata _errresponse = null;

                        if (wex.Response != null)
                        {
                            bool isGZipCompressed = false;
                            // Only an exact "gzip" Content-Encoding triggers decompression. Any
                            // other value is read as plain UTF-8.
                            if (wex.Response.Headers[System.Net.HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                isGZipCompressed = true;
                            }

                            // The nested usings dispose the reader, the optional GZipStream and
                            // the response stream in reverse order once the body is read.
                            using (var stream = wex.Response.GetResponseStream())
                            using (var deflate = (isGZipCompressed) ? new GZipStream(stream, CompressionMode.Decompress) : stream)
                            using (var reader = new System.IO.StreamReader(deflate, System.Text.Encoding.UTF8))
                            {
                                content = reader.ReadToEnd();
                            }

                            _errresponse = SerializationHelper.Deserialize<FeaturedMetadata>(content, responseFormat);

                            // If deserialization failed then the content and format are wrong
                            if (_errresponse == null)
                            {
                                // Deserialization gave nothing usable. An HTTP 404 is reported as
                                // NotFound_404, and any other status becomes Failure with the raw
                                // body attached.
                                var errLayer = wex.Response as System.Net.HttpWebResponse;
                                if (errLayer != null && errLayer.StatusCode == System.Net.HttpStatusCode.NotFound)
                                {
                                    _errresponse = new FeaturedMetadata() { ResultCode = EnumResultCode.NotFound_404 };
                                }
                                else
                                {
                                    _errresponse = new FeaturedMetadata() { ResultCode = EnumResultCode.Failure, DebugInfo = content };
                                }
                            }
                        }
                        else
                        {
                            // A WebException without a response, for example a failed connection,
                            // is also reported as NotFound_404.
                            _errresponse = new FeaturedMetadata() { ResultCode = EnumResultCode.NotFound_404 };
                        }

                        // Error, throw the APIException with the custom response object
                        throw new APIException<FeaturedMetadata>(_errresponse, wex.Status);
                    }
                    // Check for an APIException that may have been thrown above
                    catch (APIException) { throw; }
                    // If deserialization of the custom response object threw an exception
                    catch (System.Exception)
                    {
                        // Reached when reading or deserializing the error body throws. The raw
                        // text read so far, possibly null, is kept for diagnosis.
                        throw new APIException<FeaturedMetadata>(new FeaturedMetadata() { ResultCode = EnumResultCode.Failure, DebugInfo = content }, wex.Status);
                    }
                }
                catch (System.Exception)
                {
                    // Catches everything else from the text path, including the non-success
                    // APIException thrown above. In every case it re-deserializes responseText
                    // with status Success.
                    try
                    {
                        // Attempt to deserialize into the valid response object
                        var _errresponse = SerializationHelper.Deserialize<FeaturedMetadata>(responseText, responseFormat);

                        // Error, throw the APIException with the custom response object
                        throw new APIException<FeaturedMetadata>(_errresponse, System.Net.WebExceptionStatus.Success);
                    }
                    // Check for an APIException that may have been thrown above
                    catch (APIException) { throw; }
                    // If deserialization of the custom response object threw an exception
                    catch (System.Exception)
                    {
                        // This fallback carries an ErrorResultV3 rather than a FeaturedMetadata,
                        // so callers matching only APIException<FeaturedMetadata> will miss it.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3() { ResultCode = EnumResultCode.Failure, DebugInfo = responseText }, System.Net.WebExceptionStatus.Success);
                    }
                }
            }
            else // Binary format
            {
                // Kept outside the try so the general catch can retry deserialization on the same
                // bytes.
                byte[] responseData = null;

                try
                {
                    // Retrieve the response stream data from the API
                    responseData = await api.GetDataAsync("Home/FeaturedMetadata", query);
                    // The compression flag is passed to the stream deserializer, so gzip bodies
                    // are unpacked there rather than by a wrapping stream as in the text path.
                    var _result = SerializationHelper.DeserializeStream<FeaturedMetadata>(new System.IO.MemoryStream(responseData), responseFormat, responseCompressed);

                    if (_result.ResultCode != EnumResultCode.Success)
                    {
                        // Error, throw the APIException with the custom response object
                        throw new APIException<FeaturedMetadata>(_result, System.Net.WebExceptionStatus.Success);
                    }
                    else return _result;
                }
                catch (System.Net.WebException wex)
                {
                    try
                    {
                        FeaturedMetadata _errresponse = null;
                        if (wex.Response != null)
                        {
                            // Read the response contents
                            responseData = Raldavan.Common.StreamHelper.ReadToEnd(wex.Response.GetResponseStream(), false);
                            _errresponse = SerializationHelper.DeserializeStream<FeaturedMetadata>(new System.IO.MemoryStream(responseData), responseFormat, responseCompressed);
                        }
                        else
                        {
                            // As in the text path, a missing response becomes NotFound_404.
                            _errresponse = new FeaturedMetadata() { ResultCode = EnumResultCode.NotFound_404 };
                        }

                        // Error, throw the APIException with the custom response object
                        throw new APIException<FeaturedMetadata>(_errresponse, wex.Status);
                    }
                    // Check for an APIException that may have been thrown above
                    catch (APIException) { throw; }
                    // If deserialization of the custom response object threw an exception
                    catch (System.Exception)
                    {
                        // Raw bytes cannot be attached as DebugInfo, so this fallback carries only
                        // the Failure code.
                        throw new APIException<FeaturedMetadata>(new FeaturedMetadata() { ResultCode = EnumResultCode.Failure }, System.Net.WebExceptionStatus.Success);
                    }
                }
                catch (System.Exception)
                {
                    try
                    {
                        // If GetDataAsync threw, responseData is still null, so the MemoryStream
                        // constructor throws ArgumentNullException. That exception is caught below
                        // and produces the bare Failure result.
                        var _errresponse = SerializationHelper.DeserializeStream<FeaturedMetadata>(new System.IO.MemoryStream(responseData), responseFormat, responseCompressed);

                        // Error, throw the APIException with the custom response object
                        throw new APIException<FeaturedMetadata>(_errresponse, System.Net.WebExceptionStatus.Success);
                    }
                    // Check for an APIException that may have been thrown above
                    catch (APIException) { throw; }
                    // If deserialization of the custom response object threw an exception
                    catch (System.Exception)
                    {
                        // Last resort for the binary path, always with status Success and no body
                        // details.
                        throw new APIException<FeaturedMetadata>(new FeaturedMetadata() { ResultCode = EnumResultCode.Failure }, System.Net.WebExceptionStatus.Success);
                    }
                }
            }
        }
    }
}
