/*
 * Uploads an avatar image to the User/UploadAvatar endpoint and returns the parsed
 * EntityChangedResultV3<UserV3>, or throws an APIException that carries a result object describing
 * the failure. UploadImageAsync builds a query from the request and reads the effective format and
 * compression flags from the parameters after defaults are appended. Those flags pick one of two
 * branches: a text branch that posts and reads the answer as a string, or a byte branch that reads
 * it as raw bytes. UploadImage blocks on the async method and converts the result to
 * EntityChanged<User>, and UploadImageSync calls UploadImage and routes the outcome to the
 * caller's delegates.
 */
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.REST;
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;
using Raldavan.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace DraneNo.ApiV3
{
    public partial class UserAPI : DraneNoAPIV3Base
    {

        /// <summary>
        /// Upload avatar image.
        /// </summary>
        /// <param name="req">The avatar image request object.</param>
        /// <returns></returns> 
        public async Task<EntityChangedResultV3<UserV3>> UploadImageAsync(UploadImageRequest req, int notifyAfterBytes = 0, Action<Int64, Int64> notification = null, int chunkTimeout = 5000)
        {
            // Every request field goes through format into the query; when req is null, q stays
            // empty and only the values added by AppendDefaultParameters are seen below.
            Query q = new Query();
            if (req != null)
            {
                q["image"] = format(req.Image);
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

            // Parse the data format from the request.
            DataFormat dataFormat = 0;
            bool compressed = false;

            // Format and compression are read from this merged dictionary rather than from q, so a
            // default supplied by api decides the branch even when the request leaves the field
            // unset.
            Dictionary<string, string> parameters = api.AppendDefaultParameters(q);
            string formatString;
            if (parameters.TryGetValue("format", out formatString))
            {
                try
                {
                    // Parsing ignores case, so "binary" and "Binary" both match; an unknown name
                    // throws ArgumentException, which is swallowed and leaves dataFormat at 0.
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), formatString, true);
                }
                catch (ArgumentException)
                {
                    // Ignored.
                }
            }

            // formatString is reused as the out variable here; any value that Boolean.TryParse
            // rejects leaves compressed false.
            if (parameters.TryGetValue("compressed", out formatString))
            {
                bool compressedBoolean;
                if (Boolean.TryParse(formatString, out compressedBoolean))
                {
                    compressed = compressedBoolean;
                }
            }

            // Content-Encoding is "gzip" when compressed, otherwise "binary" for the Binary
            // format, otherwise "UTF-8"; for example, Binary with compressed false gives "binary".
            // Both branches later replace Content-Type with the image's own type.
            Dictionary<string, string> headers = new Dictionary<string, string> 
                { { "Content-Type", DataFormatHelper.ConvertToContentType(dataFormat) }, 
                { "Content-Encoding", compressed ? "gzip" : dataFormat == DataFormat.Binary ? "binary" : "UTF-8" } };

            // Retrieve the object.
            if (dataFormat != DataFormat.Binary && !compressed)
            {
                // This branch runs only when the format is not Binary and compressed is false.
                // responseData starts empty so the outer catch always has a string to retry or to
                // report.
                string responseData = String.Empty;
                try
                {
                    // To emulate the current null response bahavior, return null for default object.
                    EntityChangedResultV3<UserV3> responseObject = null;

                    using (var stream = new MemoryStream())
                    {
                        // The image is written into a buffer first; copying it with ToArray gives
                        // a new stream positioned at 0, so the upload reads from the start without
                        // rewinding the first stream.
                        req.Image.WriteToStream(stream);
                        headers["Content-Type"] = req.Image.ContentType;
                        var newStream = new MemoryStream(stream.ToArray());
                        // The response text is stored before deserializing, so that if parsing
                        // throws, the generic catch below can retry with it or put it in
                        // DebugInfo.
                        responseData = await api.PostAsync("User/UploadAvatar", q, null, null, headers, newStream, notifyAfterBytes, notification, chunkTimeout);
                        responseObject = SerializationHelper.Deserialize<EntityChangedResultV3<UserV3>>(responseData, dataFormat);
                        newStream.Dispose();
                    }

                    return responseObject;
                }
                catch (WebException ex)
                {
                    // This stays null if reading the error body fails, so a PARSE_ERROR raised
                    // from that point has a null DebugInfo.
                    string errorResponseData = null;
                    try
                    {
                        // To emulate the current null response bahavior, return null for default object.
                        EntityChangedResultV3<UserV3> responseObject = null;

                        if (ex.Response != null)
                        {
                            bool decompress = false;
                            // The error body is decompressed only when the server's
                            // Content-Encoding is exactly "gzip"; either way it is read as UTF-8
                            // text.
                            if (ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                            {
                                decompress = true;
                            }
                            using (Stream errorStream = ex.Response.GetResponseStream())
                            using (Stream readStream = decompress ? new GZipStream(errorStream, CompressionMode.Decompress) : errorStream)
                            using (StreamReader reader = new StreamReader(readStream, Encoding.UTF8))
                            {
                                errorResponseData = reader.ReadToEnd();
                            }

                            responseObject = SerializationHelper.Deserialize<EntityChangedResultV3<UserV3>>(errorResponseData, dataFormat);
                            // A null result means the body was not a recognizable result object: a
                            // 404 becomes API_NOT_FOUND, and anything else becomes PARSE_ERROR
                            // carrying the raw body.
                            if (responseObject == null)
                            {
                                HttpWebResponse response = ex.Response as HttpWebResponse;
                                if (response != null && response.StatusCode == HttpStatusCode.NotFound)
                                {
                                    responseObject = new EntityChangedResultV3<UserV3>() { ResultCode = EnumResultCode.API_NOT_FOUND };
                                }
                                else
                                {
                                    responseObject = new EntityChangedResultV3<UserV3>() { ResultCode = EnumResultCode.PARSE_ERROR, DebugInfo = errorResponseData };
                                }
                            }
                        }
                        else
                        {
                            // A WebException with no response at all is reported as API_NOT_FOUND.
                            responseObject = new EntityChangedResultV3<UserV3>() { ResultCode = EnumResultCode.API_NOT_FOUND };
                        }

                        // The thrown result keeps the transport status from the WebException
                        // rather than Success.
                        throw new APIException<EntityChangedResultV3<UserV3>>(responseObject, ex.Status);
                    }
                    catch (APIException)
                    {
                        // Rethrowing here keeps the exception built above from being replaced by
                        // the generic handler that follows.
                        throw;
                    }
                    catch (Exception)
                    {
                        // Any other failure while reading or parsing the error body ends as
                        // PARSE_ERROR with whatever text had been read.
                        throw new APIException<EntityChangedResultV3<UserV3>>(new EntityChangedResultV3<UserV3>() { ResultCode = EnumResultCode.PARSE_ERROR, DebugInfo = errorResponseData }, ex.Status);
                    }
                }
                catch (Exception)
                {
                    // Serialization should never fail, but try anyway.
                    try
                    {
                        // For non-web failures, the text already received is parsed again; if that
                        // succeeds, the object is thrown with status Success.
                        EntityChangedResultV3<UserV3> responseObject = SerializationHelper.Deserialize<EntityChangedResultV3<UserV3>>(responseData, dataFormat);
                        throw new APIException<EntityChangedResultV3<UserV3>>(responseObject, WebExceptionStatus.Success);
                    }
                    catch (APIException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // This branch throws APIException<ErrorResultV3>, not the
                        // EntityChangedResultV3<UserV3> type used elsewhere, so a handler catching
                        // only that generic type will not receive it.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3() { ResultCode = EnumResultCode.PARSE_ERROR, DebugInfo = responseData }, WebExceptionStatus.Success);

                    }
                }
            }

            byte[] responseBytesNoCompression = null;

            try
            {
                // The image is posted as on the text path; only the answer is read as bytes.
                using (var stream = new MemoryStream())
                {
                    req.Image.WriteToStream(stream);
                    headers["Content-Type"] = req.Image.ContentType;
                    // PostDataAsync returns the response body as raw bytes, so nothing is decoded
                    // as text on this branch.
                    responseBytesNoCompression = await api.PostDataAsync("User/UploadAvatar", q, headers, new MemoryStream(stream.ToArray()), notifyAfterBytes, notification, chunkTimeout);
                }
                // The compressed flag is passed on so DeserializeStream can handle a gzip body as
                // well as a Binary one.
                EntityChangedResultV3<UserV3> raw = SerializationHelper.DeserializeStream<EntityChangedResultV3<UserV3>>(new MemoryStream(responseBytesNoCompression), dataFormat, compressed);
                return raw;
            }
            catch (WebException exception)
            {
                try
                {
                    EntityChangedResultV3<UserV3> responseObject = null;
                    if (exception.Response != null)
                    {
                        // The whole error body is read as bytes and parsed the same way as a
                        // successful answer; with no response, responseObject stays null and the
                        // exception carries null.
                        responseBytesNoCompression = exception.Response.GetResponseStream().ReadToEnd();
                        responseObject = SerializationHelper.DeserializeStream<EntityChangedResultV3<UserV3>>(new MemoryStream(responseBytesNoCompression), dataFormat, compressed);
                    }
                    throw new APIException<EntityChangedResultV3<UserV3>>(responseObject, exception.Status);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (Exception)
                {
                    // Because the body here is bytes, the PARSE_ERROR has no DebugInfo, and its
                    // status is Success rather than the WebException's status.
                    throw new APIException<EntityChangedResultV3<UserV3>>(new EntityChangedResultV3<UserV3>() { ResultCode = EnumResultCode.PARSE_ERROR }, WebExceptionStatus.Success);
                }
            }
            catch (Exception )
            {
                // Serialization should never fail, but try anyway.
                try
                {
                    // If PostDataAsync threw before returning, responseBytesNoCompression is null
                    // and new MemoryStream(null) throws, which lands in the PARSE_ERROR branch
                    // below.
                    EntityChangedResultV3<UserV3> responseObject = SerializationHelper.DeserializeStream<EntityChangedResultV3<UserV3>>(new MemoryStream(responseBytesNoCompression), dataFormat, compressed);
                    // A parsed result is rethrown as an APIException, so this branch never returns
                    // normally once an exception has occurred.
                    throw new APIException<EntityChangedResultV3<UserV3>>(responseObject, WebExceptionStatus.Success);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (Exception)
                {
                    throw new APIException<EntityChangedResultV3<UserV3>>(new EntityChangedResultV3<UserV3>() { ResultCode = EnumResultCode.PARSE_ERROR }, WebExceptionStatus.Success);
                }
            }
        }

        /// <summary>
        /// Upload avatar image.
        /// </summary>
        /// <param name="req">The avatar image request object.</param> 
        /// <returns></returns>
        public EntityChanged<User> UploadImage(UploadImageRequest req, int notifyAfterBytes = 0, Action<Int64, Int64> notification = null, int chunkTimeout = 5000)
        {
            // Blocking on Result makes this call synchronous; a failure from the async method
            // arrives wrapped in an AggregateException rather than as the bare APIException.
            EntityChangedResultV3<UserV3> apiResult = UploadImageAsync(req, notifyAfterBytes, notification, chunkTimeout).Result;
            // The conversion from the V3 result to EntityChanged<User> happens entirely in this
            // constructor.
            EntityChanged<User> result = new EntityChanged<User>(apiResult);
            return result;
        }

        /// <summary>
        /// Upload avatar image.
        /// </summary>
        /// <param name="req">The avatar image request object.</param>
        /// <param name="successDelegate">Success delegate.</param>
        /// <returns></returns> 
        public void UploadImageSync(UploadImageRequest req, ExceptionDelegate exceptionDelegate, SuccessDelegate<EntityChanged<User>> successDelegate, int notifyAfterBytes = 0, Action<Int64, Int64> notification = null, int chunkTimeout = 5000)
        {
            // The delegate is checked before any upload starts, so a missing success delegate
            // never causes a network call.
            if (successDelegate == null)
            {
                throw new ArgumentNullException("successDelegate", "You must provide a success delegate to make a call synchronously.");
            }

            try
            {
                EntityChanged<User> result = UploadImage(req, notifyAfterBytes, notification, chunkTimeout);
                // The success delegate runs inside the try block, so an exception it throws is
                // also handed to exceptionDelegate.
                successDelegate(result);
            }
            catch (Exception e)
            {
                if (exceptionDelegate != null)
                {
                    // Tracing happens only when an exception delegate is present; otherwise the
                    // bare throw below rethrows the original exception with its stack trace
                    // intact.
                    Raldavan.Common.Tracing.RaiseException(this, e, System.Diagnostics.TraceLevel.Error, true);
                    exceptionDelegate(e);
                }
                else
                {
                    throw;
                }
            }
        }
    }
}
