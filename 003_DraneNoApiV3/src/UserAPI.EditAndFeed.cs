/*
 * Two async methods on the partial UserAPI class call the "User/Edit" and "User/GetFeed" endpoints
 * with GET requests and turn the replies into result objects. Each method first copies the
 * request's fields into a Query. It then passes that Query to api.AppendDefaultParameters and
 * reads "format" and "compressed" from the returned collection. Those two values choose one of two
 * paths: a text path using GetAsync and Deserialize, or a byte path using GetDataAsync and
 * DeserializeStream. Every failure on either path leaves the method as an APIException that
 * carries a result object, and the WebException status is attached when there was one.
 */
using Raldavan.Common;
using Raldavan.Common.Serialization;
using Raldavan.Common.REST;
using DraneNo.WindowsPhone8.Model.REST;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.IO;
using System.Net;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;

namespace DraneNo.ApiV3
{
    public partial class UserAPI : DraneNoAPIV3Base
    {
        /// <summary>
        /// Returns the edited user wrapped in EntityResultV3 when the reply's ResultCode is S_OK. A
        /// non-OK code, a transport error or an unreadable body surfaces as an APIException instead
        /// of a return value.
        /// </summary>
        public async System.Threading.Tasks.Task<EntityResultV3<UserV3>> Edit(EditUserRequest req)
        {
            var query = new Query();
            // With a null request the query stays empty, so only whatever AppendDefaultParameters
            // contributes reaches the endpoint.
            if (req != null)
            {
                // Each key is the name the endpoint is called with, and each value passes through
                // format before being stored.
                query["displayname"] = format(req.DisplayName);
                query["birthdate"] = format(req.BirthDate);
                query["gender"] = format(req.Gender);
                query["description"] = format(req.Description);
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
            // The enum's zero value is kept whenever "format" is absent or fails to parse, so the
            // reply is then read with that default format.
            DraneNo.WindowsPhone8.Model.REST.DataFormat dataFormat = default(DraneNo.WindowsPhone8.Model.REST.DataFormat);
            bool compressed = false;
            // Format and compression are decided from the returned collection rather than from
            // query itself, so a value supplied there can decide the path taken below.
            var defaultParameters = api.AppendDefaultParameters(query);
            string sz;
            if (defaultParameters.TryGetValue("format", out sz))
            {
                // Parsing ignores case, so "binary" or "BINARY" both give DataFormat.Binary and
                // send control to the byte path. An unknown name throws ArgumentException, which
                // is swallowed so that the default stays in place.
                try { dataFormat = (DraneNo.WindowsPhone8.Model.REST.DataFormat)System.Enum.Parse(typeof(DraneNo.WindowsPhone8.Model.REST.DataFormat), sz, true); }
                catch (System.ArgumentException) { }
            }
            bool bz;
            // Only text that bool.TryParse accepts, such as "true" or "False", changes the flag. A
            // value like "1" leaves compressed false.
            if (defaultParameters.TryGetValue("compressed", out sz) && bool.TryParse(sz, out bz))
                compressed = bz;
            var headers = new Dictionary<string, string>();
            // Content-Encoding is picked in order: with compressed true it is "gzip" whatever the
            // format. Otherwise Binary gives "binary", and every other format gives "UTF-8".
            headers.Add("Content-Type", dataFormat.ConvertToContentType());
            headers.Add("Content-Encoding",
                    compressed ? "gzip" :
                    dataFormat == DraneNo.WindowsPhone8.Model.REST.DataFormat.Binary ? "binary" :
                    "UTF-8");
            // The text path is taken only when the format is not Binary and compression is off.
            // For example, format "json" with compressed "true" still goes to the byte path.
            if (dataFormat != DraneNo.WindowsPhone8.Model.REST.DataFormat.Binary && !compressed)
            {
                // Starts as an empty string, so the error handlers below can deserialize or report
                // it even when GetAsync never returned.
                string rr = string.Empty;
                {
                    try
                    {
                        rr = await api.GetAsync(
                                            "User/Edit",
                                            query);
                        // If deserialization yields null, reading ResultCode throws, and the
                        // general catch further down handles that exception.
                        EntityResultV3<UserV3> qQK = SerializationHelper.Deserialize<EntityResultV3<UserV3>>(rr, dataFormat);
                        // A reply the server delivered successfully but marked with a non-OK code
                        // is still turned into an exception. That APIException is then caught by
                        // the general catch below, which deserializes rr again and throws a fresh
                        // APIException with the same result.
                        if (qQK.ResultCode != EnumResultCode.S_OK)
                        {
                            var result = SerializationHelper.Deserialize<EntityResultV3<UserV3>>(rr, dataFormat);
                            throw new APIException<EntityResultV3<UserV3>>(result);
                        }
                    }
                    catch (WebException wex)
                    {
                        string responseText = null;
                        try
                        {
                            EntityResultV3<UserV3> failresult = null;
                            if (wex.Response != null)
                            {
                                bool gzipped = false;
                                // The error body is decompressed only when the response's
                                // Content-Encoding header is exactly "gzip". Any other value is
                                // read as plain UTF-8 text.
                                if (wex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip") gzipped = true;
                                using (var rs = wex.Response.GetResponseStream())
                                {
                                    using (var s = gzipped ? new GZipStream(rs, CompressionMode.Decompress) : rs)
                                        using (var sr = new StreamReader(s, Encoding.UTF8))
                                            responseText = sr.ReadToEnd();
                                }
                                // Callers see the server's own error result whenever the error
                                // body parses as one.
                                failresult = SerializationHelper.Deserialize<EntityResultV3<UserV3>>(responseText, dataFormat);
                                if (failresult == null)
                                {
                                    // When the body cannot be parsed, an HTTP 404 maps to
                                    // NotFound. Every other status becomes S_INVALIDPARAMETER,
                                    // with the raw body kept in DebugInfo.
                                    if (wex.Response is System.Net.HttpWebResponse && ((System.Net.HttpWebResponse)wex.Response).StatusCode == HttpStatusCode.NotFound)
                                        failresult = new EntityResultV3<UserV3> { ResultCode = EnumResultCode.NotFound };
                                    else
                                        failresult = new EntityResultV3<UserV3> { ResultCode = EnumResultCode.S_INVALIDPARAMETER, DebugInfo = responseText };
                                }
                            }
                            else
                            {
                                // A WebException with no response at all is reported as NotFound.
                                failresult = new EntityResultV3<UserV3> { ResultCode = EnumResultCode.NotFound };
                            }
                            // This throw happens inside a catch clause, so the sibling catch
                            // (System.Exception ex) below does not see it and it propagates to the
                            // caller carrying wex.Status.
                            throw new APIException<EntityResultV3<UserV3>>(failresult, wex.Status);
                        }
                        catch (APIException)
                        {
                            // Lets the APIException built just above pass through unchanged
                            // instead of being rewrapped by the next catch.
                            throw;
                        }
                        catch (System.Exception)
                        {
                            // Reached when reading or parsing the error body throws. responseText
                            // is still null if the failure happened before the body was read.
                            throw new APIException<EntityResultV3<UserV3>>(new EntityResultV3<UserV3>() { ResultCode = EnumResultCode.S_INVALIDPARAMETER, DebugInfo = responseText }, wex.Status);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // This catch also receives the APIException thrown above for a non-OK
                        // ResultCode, along with any non-web failure such as a parse error. The
                        // stored text is parsed once more so the server's result can travel with
                        // the exception.
                        try
                        {
                            var result = SerializationHelper.Deserialize<EntityResultV3<UserV3>>(rr, dataFormat);
                            throw new APIException<EntityResultV3<UserV3>>(result);
                        }
                        catch (APIException)
                        {
                            throw;
                        }
                        catch (System.Exception parseException)
                        {
                            // Thrown when rr cannot be parsed at all, for example the empty string
                            // left when GetAsync failed without a WebException. Its payload type
                            // is ErrorResultV3 rather than the method's result type, with the raw
                            // text in DebugInfo.
                            throw new APIException<ErrorResultV3>(new ErrorResultV3() { ResultCode = EnumResultCode.S_INVALIDPARAMETER, DebugInfo = rr });
                        }
                    }
                    // Reached only when the try block finished without throwing, so rr holds a
                    // reply whose ResultCode is S_OK, and it is deserialized again for the return
                    // value.
                    return SerializationHelper.Deserialize<EntityResultV3<UserV3>>(rr, dataFormat);
                }
            }
            else
            {
                // Stays null if GetDataAsync throws, which the general catch below depends on.
                byte[] rr = null;
                {
                    try
                    {
                        rr = await api.GetDataAsync(
                                            "User/Edit",
                                            query);
                        // The compressed flag tells DeserializeStream how to read the bytes. On
                        // this path the result code is not checked; any successfully deserialized
                        // result is returned.
                        return SerializationHelper.DeserializeStream<EntityResultV3<UserV3>>(new MemoryStream(rr), dataFormat, compressed);
                    }
                    catch (WebException wex)
                    {
                        byte[] body = null;
                        try
                        {
                            EntityResultV3<UserV3> failresult = null;
                            if (wex.Response != null)
                            {
                                // On this path the error body is read as raw bytes, with no check
                                // of the Content-Encoding header.
                                body = wex.Response.GetResponseStream().ReadToEnd();
                                // The error body is decoded with the same format and compressed
                                // flag used for the request, not with what the error response
                                // declares.
                                failresult = SerializationHelper.DeserializeStream<EntityResultV3<UserV3>>(new MemoryStream(body), dataFormat, compressed);
                            }
                            // When there is no response, failresult stays null and is passed to
                            // the exception as it is.
                            throw new APIException<EntityResultV3<UserV3>>(failresult, wex.Status);
                        }
                        catch (APIException)
                        {
                            throw;
                        }
                        catch (System.Exception)
                        {
                            // Any failure while reading or decoding the error body ends here.
                            // Unlike the text path, this exception has no DebugInfo and no
                            // WebException status.
                            throw new APIException<EntityResultV3<UserV3>>(new EntityResultV3<UserV3>() { ResultCode = EnumResultCode.S_INVALIDPARAMETER });
                        }
                    }
                    catch (System.Exception ex)
                    {
                        try
                        {
                            // When GetDataAsync itself threw something other than a WebException,
                            // rr is still null. Constructing the MemoryStream then throws
                            // ArgumentNullException, and control lands in the catch that produces
                            // S_INVALIDPARAMETER.
                            var result = SerializationHelper.DeserializeStream<EntityResultV3<UserV3>>(new MemoryStream(rr), dataFormat, compressed);
                            throw new APIException<EntityResultV3<UserV3>>(result);
                        }
                        catch (APIException)
                        {
                            throw;
                        }
                        catch (System.Exception parseException)
                        {
                            // Here the payload keeps the method's own result type, unlike the
                            // ErrorResultV3 thrown on the text path.
                            throw new APIException<EntityResultV3<UserV3>>(new EntityResultV3<UserV3>() { ResultCode = EnumResultCode.S_INVALIDPARAMETER });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fetches the user's feed through the same two-path flow as Edit. The differences are the
        /// three feed keys added to the query and the use of HasFailed instead of a ResultCode
        /// comparison on the text path.
        /// </summary>
        public async System.Threading.Tasks.Task<MyFeedResult> GetFeed(UserFeedRequestV3 req)
        {
            var query = new Query();
            if (req != null)
            {
                // The primary and secondary source filters are sent under capitalized keys, while
                // the preferred item ids use the key "preffered_itemids" spelled as shown.
                query["PrimaryFeed"] = format(req.PrimaryFeedSourceFilter);
                query["SecondaryFeed"] = format(req.SecondaryFeedSourceFilter);
                query["preffered_itemids"] = format(req.PreferContentItemIds);
                // From here on the keys and values match Edit's common request fields one for one.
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
            DraneNo.WindowsPhone8.Model.REST.DataFormat dataFormat = default(DraneNo.WindowsPhone8.Model.REST.DataFormat);
            bool compressed = false;
            // As in Edit, format and compression come from the collection returned here, not from
            // the request object.
            var defaultParameters = api.AppendDefaultParameters(query);
            string sz;
            if (defaultParameters.TryGetValue("format", out sz))
            {
                try { dataFormat = (DraneNo.WindowsPhone8.Model.REST.DataFormat)System.Enum.Parse(typeof(DraneNo.WindowsPhone8.Model.REST.DataFormat), sz, true); }
                catch (System.ArgumentException) { }
            }
            bool bz;
            if (defaultParameters.TryGetValue("compressed", out sz) && bool.TryParse(sz, out bz))
                compressed = bz;
            var headers = new Dictionary<string, string>();
            headers.Add("Content-Type", dataFormat.ConvertToContentType());
            headers.Add("Content-Encoding",
                    compressed ? "gzip" :
                    dataFormat == DraneNo.WindowsPhone8.Model.REST.DataFormat.Binary ? "binary" :
                    "UTF-8");
            // A Binary format or compression turned on sends the call to GetDataAsync instead of
            // GetAsync.
            if (dataFormat != DraneNo.WindowsPhone8.Model.REST.DataFormat.Binary && !compressed)
            {
                string rr = string.Empty;
                {
                    try
                    {
                        rr = await api.GetAsync(
                                            "User/GetFeed",
                                            query);
                        MyFeedResult qQK = SerializationHelper.Deserialize<MyFeedResult>(rr, dataFormat);
                        // Failure is judged by HasFailed, computed by MyFeedResult itself, rather
                        // than by comparing ResultCode here. A null result makes this line throw,
                        // which the general catch handles.
                        if (qQK.HasFailed)
                        {
                            var result = SerializationHelper.Deserialize<MyFeedResult>(rr, dataFormat);
                            throw new APIException<MyFeedResult>(result);
                        }
                    }
                    catch (WebException wex)
                    {
                        string responseText = null;
                        try
                        {
                            MyFeedResult failresult = null;
                            if (wex.Response != null)
                            {
                                bool gzipped = false;
                                // As in Edit, decompression depends only on an exact "gzip" value
                                // in the error response's header.
                                if (wex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip") gzipped = true;
                                using (var rs = wex.Response.GetResponseStream())
                                {
                                    using (var s = gzipped ? new GZipStream(rs, CompressionMode.Decompress) : rs)
                                        using (var sr = new StreamReader(s, Encoding.UTF8))
                                            responseText = sr.ReadToEnd();
                                }
                                failresult = SerializationHelper.Deserialize<MyFeedResult>(responseText, dataFormat);
                                if (failresult == null)
                                {
                                    // Without a parseable body, a 404 becomes NotFound and
                                    // anything else becomes S_INVALIDPARAMETER carrying the raw
                                    // text.
                                    if (wex.Response is System.Net.HttpWebResponse && ((System.Net.HttpWebResponse)wex.Response).StatusCode == HttpStatusCode.NotFound)
                                        failresult = new MyFeedResult { ResultCode = EnumResultCode.NotFound };
                                    else
                                        failresult = new MyFeedResult { ResultCode = EnumResultCode.S_INVALIDPARAMETER, DebugInfo = responseText };
                                }
                            }
                            else
                            {
                                // The same NotFound mapping as Edit is used when the WebException
                                // carries no response.
                                failresult = new MyFeedResult { ResultCode = EnumResultCode.NotFound };
                            }
                            throw new APIException<MyFeedResult>(failresult, wex.Status);
                        }
                        catch (APIException)
                        {
                            throw;
                        }
                        catch (System.Exception)
                        {
                            throw new APIException<MyFeedResult>(new MyFeedResult() { ResultCode = EnumResultCode.S_INVALIDPARAMETER, DebugInfo = responseText }, wex.Status);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // The HasFailed exception thrown above and other non-web failures both
                        // arrive here, and the stored text is parsed again so the exception
                        // carries the server's result.
                        try
                        {
                            var result = SerializationHelper.Deserialize<MyFeedResult>(rr, dataFormat);
                            throw new APIException<MyFeedResult>(result);
                        }
                        catch (APIException)
                        {
                            throw;
                        }
                        catch (System.Exception parseException)
                        {
                            // The payload is ErrorResultV3 again, so a caller catching only
                            // APIException<MyFeedResult> will not catch this case.
                            throw new APIException<ErrorResultV3>(new ErrorResultV3() { ResultCode = EnumResultCode.S_INVALIDPARAMETER, DebugInfo = rr });
                        }
                    }
                    return SerializationHelper.Deserialize<MyFeedResult>(rr, dataFormat);
                }
            }
            else
            {
                byte[] rr = null;
                {
                    try
                    {
                        rr = await api.GetDataAsync(
                                            "User/GetFeed",
                                            query);
                        // As with Edit's byte path, the decoded result is returned without
                        // checking HasFailed.
                        return SerializationHelper.DeserializeStream<MyFeedResult>(new MemoryStream(rr), dataFormat, compressed);
                    }
                    catch (WebException wex)
                    {
                        byte[] body = null;
                        try
                        {
                            MyFeedResult failresult = null;
                            if (wex.Response != null)
                            {
                                body = wex.Response.GetResponseStream().ReadToEnd();
                                // The error body is decoded using the request's compressed flag,
                                // just as on the success path.
                                failresult = SerializationHelper.DeserializeStream<MyFeedResult>(new MemoryStream(body), dataFormat, compressed);
                            }
                            throw new APIException<MyFeedResult>(failresult, wex.Status);
                        }
                        catch (APIException)
                        {
                            throw;
                        }
                        catch (System.Exception)
                        {
                            throw new APIException<MyFeedResult>(new MyFeedResult() { ResultCode = EnumResultCode.S_INVALIDPARAMETER });
                        }
                    }
                    catch (System.Exception ex)
                    {
                        try
                        {
                            // A null rr, left when GetDataAsync threw first, makes the
                            // MemoryStream constructor throw and ends in the S_INVALIDPARAMETER
                            // fallback below.
                            var result = SerializationHelper.DeserializeStream<MyFeedResult>(new MemoryStream(rr), dataFormat, compressed);
                            throw new APIException<MyFeedResult>(result);
                        }
                        catch (APIException)
                        {
                            throw;
                        }
                        catch (System.Exception parseException)
                        {
                            throw new APIException<MyFeedResult>(new MyFeedResult() { ResultCode = EnumResultCode.S_INVALIDPARAMETER });
                        }
                    }
                }
            }
        }
    }
}
