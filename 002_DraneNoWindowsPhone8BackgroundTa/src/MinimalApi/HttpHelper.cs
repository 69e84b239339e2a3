/*
 * Async helpers that fetch a URL over HttpWebRequest and return its body as bytes or text.
 * GetResponseAsync builds and sends the request, and the download methods read the response it
 * returns. DownloadStringAsync picks a text encoding in this order: the caller's encoding, then
 * the Content-Type charset, then UTF-8. For bare "text/html" responses with no caller encoding, a
 * meta tag in the page can override that choice.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using Raldavan.Common;

namespace DraneNo.WindowsPhone8.BackgroundTask.MinimalApi
{
    public static class HttpHelper
    {
        public static async Task<byte[]> DownloadDataAsync(string url, Action<HttpWebRequest> setupRequest = null, CookieContainer cookieContainer = null)
        {
            var response = await GetResponseAsync(url, setupRequest, cookieContainer);
            return StreamHelper.ReadToEnd(response.GetResponseStream(), false);
        }

        public static async Task<string> DownloadStringAsync(string url, Action<HttpWebRequest> setupRequest = null, CookieContainer cookieContainer = null, Encoding encoding = null)
        {
            var response = await GetResponseAsync(url, setupRequest, cookieContainer);
            // This is recorded before the default is filled in, so later code can still tell a
            // caller-chosen encoding from a guessed one.
            var hasEncoding = (encoding != null);
            if (encoding == null)
            {
                encoding = Encoding.UTF8;
                // For a header "text/html; charset=\"ISO-8859-1\"", the group captures ISO-8859-1,
                // without the quotes.
                var headerCharset = Regex.Match(response.ContentType ?? "", @"charset=""?(?<charset>[^;""\s]+)", RegexOptions.IgnoreCase);
                if (headerCharset.Success)
                {
                    try
                    {
                        // If the name is unknown, GetEncoding throws ArgumentException, and the
                        // encoding stays UTF-8.
                        encoding = Encoding.GetEncoding(headerCharset.Groups["charset"].Value);
                    }
                    catch (ArgumentException)
                    {
                    }
                }
            }

            // The test is exact equality, so a header such as "text/html; charset=utf-8" skips the
            // meta-tag path.
            if (response.ContentType == "text/html" && !hasEncoding)
            {
                using (var stream = response.GetResponseStream())
                {
                    // The body is buffered into a byte array so that it can be decoded a second
                    // time if the meta tag names another charset.
                    var bytes = StreamHelper.ReadToEnd(stream, false);
                    using (var bufferStream = new MemoryStream(bytes))
                    {
                        string result;
                        // With detectEncodingFromByteOrderMarks set to true, a byte order mark
                        // overrides the chosen encoding.
                        using (var textReader = new StreamReader(bufferStream, encoding, true))
                        {
                            result = textReader.ReadToEnd();
                        }

                        // This only matches the exact attribute order, quoting and spacing shown;
                        // any other meta form leaves the first decoding in place.
                        var regex = new Regex(@"<meta http-equiv=""Content-Type"" content=""text/html; charset=(?<charset>.*?)"">");
                        var match = regex.Match(result);
                        if (match.Success)
                        {
                            try
                            {
                                encoding = Encoding.GetEncoding(match.Groups["charset"].ToString());
                            }
                            catch (ArgumentException)
                            {
                                // If the meta charset is unrecognised, the text already decoded
                                // with the header or default encoding is returned.
                                return result;
                            }
                            using (var textReader = new StreamReader(new MemoryStream(bytes), encoding, true))
                            {
                                return textReader.ReadToEnd();
                            }
                        }

                        return result;
                    }
                }
            }

            using (var textReader = new StreamReader(response.GetResponseStream(), encoding, true))
            {
                return textReader.ReadToEnd();
            }
        }

        public static async Task<HttpWebResponse> GetResponseAsync(string url, Action<HttpWebRequest> setupRequest = null, CookieContainer cookieContainer = null)
        {
            var req = (HttpWebRequest)WebRequest.Create(url);
            if (setupRequest != null)
            {
                // setupRequest runs first, so a non-null cookieContainer replaces any container
                // that setupRequest assigned.
                setupRequest(req);
            }
            if (cookieContainer != null)
            {
                req.CookieContainer = cookieContainer;
            }
            var res = (HttpWebResponse)await req.GetResponseAsync();
            return res;
        }

        public static void SetBasicAuthHeader(this WebRequest req, string userName, string userPassword)
        {
            // For example, user "a" and password "b" give "a:b", which encodes to "YTpi", so the
            // header is "Basic YTpi".
            string authInfo = userName + ":" + userPassword;
            authInfo = Convert.ToBase64String(Encoding.UTF8.GetBytes(authInfo));
            req.Headers["Authorization"] = "Basic " + authInfo;
        }
    }
}
