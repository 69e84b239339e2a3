/*
 * Fetches the list of users worth following from the "Home/UsersWorthFollowing" endpoint, and
 * sends a bare "Home/Version" request. The users call turns the request object into query
 * parameters and merges in the API's default parameters. It reads the format and the compression
 * flag back from those defaults. Those two values decide whether the answer is read as text or as
 * bytes, and how it is deserialized. Every non-success outcome ends as an APIException that
 * carries a result object with a result code.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Raldavan.Common;
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;

using DraneNo.WindowsPhone8.Model;
using DraneNo.WindowsPhone8.Model.REST;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
using DataFormatHelper = DraneNo.WindowsPhone8.Model.REST.DataFormatHelper;

namespace DraneNo.ApiV3
{
    public partial class HomeAPI : DraneNoAPIV3Base
    {
        /// <summary>
        /// Resolves to the deserialized list only when its ResultCode is Success. Network errors,
        /// error results and unreadable payloads all surface as APIException instead.
        /// </summary>
        public async Task<ListResultV3<UserV3>> GetUsersWorthFollowingAsync(RequestBaseV3 req)
        {
            // The query is built even when req is null, so a null request still sends the API's
            // default parameters.
            Query q = new Query();
            // With a null request no per-request fields are added. Each property of req is passed
            // through format before it becomes a query value.
            if (req != null)
            {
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

            // The transfer mode comes from the merged defaults, not from req. It starts as Xml and
            // uncompressed and changes only if parseable values are present.
            DataFormat f = DataFormat.Xml;
            bool compressed = false;
            var d = api.AppendDefaultParameters(q);
            string fs;
            // Parsing is case-insensitive. A value of "binary" selects DataFormat.Binary, while a
            // name the enum doesn't define leaves Xml in place.
            if (d.TryGetValue("format", out fs))
                try { f = (DataFormat)Enum.Parse(typeof(DataFormat), fs, true); } catch (ArgumentException) { }
            // bool.TryParse sets compressed to false on failure. So a missing or malformed
            // "compressed" value means uncompressed, and "True" or "true" means compressed.
            if (d.TryGetValue("compressed", out fs) && bool.TryParse(fs, out compressed)) { }
            // These headers describe the chosen format, for example Xml with compressed false
            // gives the Xml content type and UTF-8.
            Dictionary<string, string> reqHeaders = new Dictionary<string, string>();
            reqHeaders.Add("Content-Type", DataFormatHelper.ConvertToContentType(f));
            // The encoding header follows the transfer mode. Compressed transfer sends gzip, Binary
            // without compression sends binary, and every other case sends UTF-8.
            reqHeaders.Add("Content-Encoding", compressed ? "gzip" : f == DataFormat.Binary ? "binary" : "UTF-8");
            // The text path is taken only for uncompressed non-Binary answers. Every other case is
            // read as bytes.
            if (f != DataFormat.Binary && !compressed)
            {
                // resp is declared outside the try so that the general catch below can still
                // deserialize or report whatever text arrived before the failure.
                string resp = string.Empty;
                try
                {
                    resp = await api.GetAsync("Home/UsersWorthFollowing", q);
                    ListResultV3<UserV3> res = SerializationHelper.Deserialize<ListResultV3<UserV3>>(resp, f);
                    // A non-success result is thrown from inside the try. The general catch below
                    // then handles it, deserializes resp again and throws an equivalent
                    // APIException.
                    if (res.ResultCode != EnumResultCode.Success)
                    {
                        var errRes = SerializationHelper.Deserialize<ListResultV3<UserV3>>(resp, f);
                        throw new APIException<ListResultV3<UserV3>>(errRes, System.Net.WebExceptionStatus.Success);
                    }
                    else
                        return res;
                }
                catch (System.Net.WebException wex)
                {
                    // sRes holds the error body so the fallback below can report it in DebugInfo
                    // even if deserialization throws.
                    string sRes = null;
                    try
                    {
                        ListResultV3<UserV3> r = null;
                        if (wex.Response != null)
                        {
                            bool gzipCompress = false;
                            // The comparison is exact, so the error stream is only unzipped when
                            // the server labels it with the lowercase value "gzip".
                            if (wex.Response.Headers[System.Net.HttpRequestHeader.ContentEncoding] == "gzip")
                                gzipCompress = true;
                            using (System.IO.Stream responseStream = wex.Response.GetResponseStream())
                            using (System.IO.Stream s = gzipCompress ? new GZipStream(responseStream, CompressionMode.Decompress) : responseStream)
                            using (System.IO.StreamReader sr = new System.IO.StreamReader(s, System.Text.Encoding.UTF8))
                                sRes = sr.ReadToEnd();
                            // A body that deserializes to null is classified by status. A 404
                            // becomes NetworkError, and anything else becomes UnknownError with
                            // the raw body kept for debugging.
                            r = SerializationHelper.Deserialize<ListResultV3<UserV3>>(sRes, f);
                            if (r == null)
                            {
                                var webResp = wex.Response as System.Net.HttpWebResponse;
                                if (webResp != null && webResp.StatusCode == System.Net.HttpStatusCode.NotFound)
                                    r = new ListResultV3<UserV3>() { ResultCode = EnumResultCode.NetworkError };
                                else
                                    r = new ListResultV3<UserV3>() { ResultCode = EnumResultCode.UnknownError, DebugInfo = sRes };
                            }
                        }
                        else
                            r = new ListResultV3<UserV3>() { ResultCode = EnumResultCode.NetworkError };

                        // The thrown exception carries the WebException's status, so callers can
                        // tell transport failures apart from server-side result codes.
                        throw new APIException<ListResultV3<UserV3>>(r, wex.Status);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        throw new APIException<ListResultV3<UserV3>>(new ListResultV3<UserV3>() { ResultCode = EnumResultCode.UnknownError, DebugInfo = sRes }, wex.Status);
                    }
                }
                catch (Exception)
                {
                    // This path covers deserialization failures and the APIException thrown above
                    // for a non-success result. It tries once more to recover a typed result from
                    // the received text.
                    try
                    {
                        var errRes = SerializationHelper.Deserialize<ListResultV3<UserV3>>(resp, f);
                        throw new APIException<ListResultV3<UserV3>>(errRes, System.Net.WebExceptionStatus.Success);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        // When the text can't be read as a list result at all, the raw text is
                        // wrapped in an ErrorResultV3 instead.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3()
                        {
                            ResultCode = EnumResultCode.UnknownError,
                            DebugInfo = resp,
                        }, System.Net.WebExceptionStatus.Success);
                    }
                }
            }
            else
            {
                // The byte path serves Binary format and any compressed transfer. It mirrors the
                // text path but hands raw bytes and the compressed flag to the stream
                // deserializer.
                byte[] resp = null;
                try
                {
                    resp = await api.GetDataAsync("Home/UsersWorthFollowing", q);
                    // A null byte array from GetDataAsync would make the MemoryStream constructor
                    // throw, which lands in the general catch below.
                    ListResultV3<UserV3> res = SerializationHelper.DeserializeStream<ListResultV3<UserV3>>(new System.IO.MemoryStream(resp), f, compressed);
                    if (res.ResultCode != EnumResultCode.Success)
                        throw new APIException<ListResultV3<UserV3>>(res, System.Net.WebExceptionStatus.Success);
                    else
                        return res;
                }
                catch (System.Net.WebException wex)
                {
                    byte[] bResp = null;
                    try
                    {
                        ListResultV3<UserV3> r = null;
                        if (wex.Response != null)
                        {
                            // The error body is read as raw bytes. Any unzipping is left to
                            // DeserializeStream through the compressed flag, not done here.
                            bResp = StreamHelper.ReadToEnd(wex.Response.GetResponseStream(), false);
                            r = SerializationHelper.DeserializeStream<ListResultV3<UserV3>>(new System.IO.MemoryStream(bResp), f, compressed);
                        }
                        else
                            r = new ListResultV3<UserV3>() { ResultCode = EnumResultCode.NetworkError };

                        throw new APIException<ListResultV3<UserV3>>(r, wex.Status);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        throw new APIException<ListResultV3<UserV3>>(new ListResultV3<UserV3>() { ResultCode = EnumResultCode.UnknownError }, System.Net.WebExceptionStatus.Success);
                    }
                }
                catch (Exception)
                {
                    // The received bytes are deserialized again to report the server's own result
                    // code. If that fails, a bare UnknownError result is thrown.
                    try
                    {
                        ListResultV3<UserV3> r = SerializationHelper.DeserializeStream<ListResultV3<UserV3>>(new System.IO.MemoryStream(resp), f, compressed);
                        throw new APIException<ListResultV3<UserV3>>(r, System.Net.WebExceptionStatus.Success);
                    }
                    catch (APIException) { throw; }
                    catch (Exception)
                    {
                        throw new APIException<ListResultV3<UserV3>>(new ListResultV3<UserV3>() { ResultCode = EnumResultCode.UnknownError }, System.Net.WebExceptionStatus.Success);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same format and compression parsing as the users call, then performs a
        /// request whose result it doesn't return.
        /// </summary>
        public async Task GetVersionAsync()
        {
            Query q = new Query();
            var d = api.AppendDefaultParameters(q);
            string s;

            DataFormat f = DataFormat.Xml;
            bool compressed = false;
            if (d.TryGetValue("format", out s))
                try { f = (DataFormat)Enum.Parse(typeof(DataFormat), s, true); } catch (ArgumentException) { }
            if (d.TryGetValue("compressed", out s) && bool.TryParse(s, out compressed)) { }

            // Only the default parameters are sent. The response is awaited and discarded, so the
            // task completes when the request does and fails if GetAsync throws.
            await api.GetAsync("Home/Version", q);
        }
    }
}
