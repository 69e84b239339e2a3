/*
 * Sends HTTP GET and POST requests to a fixed base address and returns the response as raw bytes
 * or decoded text. Each request URL is built from the base address, a relative path and query
 * parameters merged with a default set. The three request methods then log the URL, apply
 * SetHeaders and issue the request through HttpWebRequest. GetAsync and PostAsync each start a
 * background delay that aborts the request if no response has arrived within the configured
 * timeout, and cancel it once the response comes. PostAsync can also write its body in fixed-size
 * chunks, reporting progress after each chunk. GetUrl builds the same kind of URL without sending
 * anything.
 */
using DraneNo.WindowsPhone8.Model.REST;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Raldavan.Common;

namespace DraneNo.WindowsPhone8.BackgroundTask.MinimalApi
{
    /// <summary>
    /// Derives from ApiBase, which supplies DefaultQuery and getShortParameters, since neither is
    /// declared in this class.
    /// </summary>
    public class WebAPI : ApiBase
    {
        #region Fields
        /// <summary>
        /// Base url.
        /// </summary>
        private readonly string baseUri;
        /// <summary>
        /// Request timeout.
        /// </summary>
        private readonly int timoutInMilliseconds;
        #endregion

        #region Properties
        /// <summary>
        /// Default encoding.
        /// </summary>
        public Encoding Encoding { get; set; }
        /// <summary>
        /// ignored flag.
        /// </summary>
        public bool AllowCaching { get; set; }
        /// <summary>
        /// Request gzip-compressed responses.
        /// </summary>
        public override bool EnableCompression { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Create an instance of WebAPI.
        /// </summary>
        /// <param name="baseUrl">Top level domain.</param>
        /// <param name="defaultQuery">Parameters will be set for each requests.</param>
        /// <param name="timeoutInSeconds">second.</param>
        public WebAPI(
            string baseUrl, 
            Dictionary<string, string> defaultQuery = null, int timeoutInSeconds = 30)
        {
            // The timeout is stored in milliseconds for Task.Delay, so the default of 30 becomes
            // 30000.
            this.timoutInMilliseconds = timeoutInSeconds * 1000;
            this.AllowCaching = false;
            this.baseUri = baseUrl;
            // A null defaultQuery becomes an empty dictionary, so DefaultQuery is never left null
            // by this constructor.
            if (defaultQuery != null) DefaultQuery = defaultQuery;
            else DefaultQuery = new Dictionary<string, string>();
            // UTF8 is the fallback that GetAsync and PostAsync use when the caller passes no
            // encoding.
            this.Encoding = System.Text.Encoding.UTF8;
        }
        #endregion
        #region Utils
        /// <summary>
        /// Set buffering and compression behavior.
        /// </summary>
        /// <param name="req">WebRequest instance.</param>
        private void SetHeaders(HttpWebRequest req)
        {
            req.AllowReadStreamBuffering = true;
            // Only gzip is requested here. GetDataAsync returns the bytes as received, so with
            // EnableCompression set they may still be compressed.
            if (this.EnableCompression) req.Headers[HttpRequestHeader.AcceptEncoding] = "gzip";
        }
        #endregion
        #region MinimalApiBase impl.
        /// <summary>
        /// Issue async GET command and return encoded data.
        /// </summary>
        /// <param name="relativePath">Relative path from baseUrl.</param>
        /// <param name="parameters">URL parameters.</param>
        /// <returns>Raw byte[].</returns>
        public async override Task<byte[]> GetDataAsync(
            string relativePath, Dictionary<string, string> parameters = null)
        {
            parameters = this.AppendDefaultParameters(parameters);
            // The query string is appended to the relative path before it is combined with the
            // base address.
            var url = APIHelper.CombineUrl(this.baseUri, relativePath + 
                APIHelper.CreateQueryString(parameters));
            LogCommand(url);
            var req = WebRequest.CreateHttp(url);
            req.AllowReadStreamBuffering = true;
            this.SetHeaders(req);

            byte[] data = null;
            // Unlike GetAsync, no abort timer is started here, so timoutInMilliseconds does not
            // limit this request.
            using (WebResponse resp = await req.GetResponseAsync())
            using (Stream strm = resp.GetResponseStream())
                data = strm.ReadToEnd(false);
            
            return data;
        }
        /// <summary>
        /// Issue async GET command.
        /// </summary>
        /// <param name="relativePath">Relative path from baseUrl.</param>
        /// <param name="parameters">URL parameters.</param>
        /// <returns>JsonString.</returns>
        public async override Task<string> GetAsync(
            string relativePath, 
            Dictionary<string, string> parameters, 
            Encoding encoding = null, IDictionary<string, string> httpHeaders = null)
        {
            parameters = this.AppendDefaultParameters(parameters);
            var url = APIHelper.CombineUrl(this.baseUri, relativePath + APIHelper.CreateQueryString(parameters));
            // A second, shortened form of the parameters is logged after the full URL.
            var shortparams = ApiBase.getShortParameters(parameters);
            this.LogCommand(url);
            this.LogCommand(APIHelper.CreateQueryString(shortparams, true));
            var req = WebRequest.CreateHttp(url);
            this.SetHeaders(req);
            req.AllowReadStreamBuffering = true;

            // Content-Type must go through the ContentType property, because HttpWebRequest
            // rejects that header in its Headers collection. The key match is exact and
            // case-sensitive, so "content-type" falls through to Headers.
            if (httpHeaders != null) httpHeaders.ForEach(h =>
                {
                    if (h.Key == "Content-Type") req.ContentType = h.Value;
                    else req.Headers[h.Key] = h.Value;
                });

            string data = null;
            // The token only stops the watchdog from starting. The delay itself ignores it, so the
            // watchdog always waits the full timeout and then checks the flag before calling
            // Abort. An abort makes GetResponseAsync fail with a WebException.
            var cts = new CancellationTokenSource();
            Task.Run(async () =>
            {
                await Task.Delay(this.timoutInMilliseconds);
                if (!cts.IsCancellationRequested) req.Abort();
            }, cts.Token);
            using (WebResponse resp = await req.GetResponseAsync())
            {
                // The timer is cancelled once the response has arrived, so reading the body is not
                // limited by the timeout.
                cts.Cancel();
                using (Stream instream = resp.GetResponseStream())
                using (StreamReader sr = new StreamReader(instream, encoding ?? this.Encoding ?? Encoding.UTF8))
                    data = await sr.ReadToEndAsync();
           }
            return data;
        }

        public async override Task<string> PostAsync(
            string relativePath,
            Dictionary<string, string> parameters = null,
            Encoding encoding = null,
            IEnumerable<FileParameter> files = null, IDictionary<string, string> httpHeaders = null,
            Stream postBody = null, int notifyAfterBytes = 0, Action<long, long> notification = null,
            int chunkTimeout = 1500)
        {
            parameters = this.AppendDefaultParameters(parameters);
            var url = APIHelper.CombineUrl(this.baseUri, relativePath);
            // Here the query string is appended after combining, and only when parameters is
            // non-null.
            if (parameters != null) url += APIHelper.CreateQueryString(parameters);

            var shortparams = ApiBase.getShortParameters(parameters);
            this.LogCommand(url);
            this.LogCommand(APIHelper.CreateQueryString(shortparams, true));
            var req = (HttpWebRequest)WebRequest.Create(url);
            this.SetHeaders(req);
            // Responses to posts are read as plain text, so an uncompressed body is asked for.
            if (this.EnableCompression) req.Headers[HttpRequestHeader.AcceptEncoding] = "identity";
            req.Method = "POST";

            if (httpHeaders != null) httpHeaders.ForEach(h =>
                {
                    if (h.Key == "Content-Type") req.ContentType = h.Value;
                    else req.Headers[h.Key] = h.Value;
                });

            // The body is fully written, and the request stream closed, before the response is
            // awaited. With no postBody, the POST is sent with an empty body.
            using (Stream strm = await req.GetRequestStreamAsync())
            {
                if (postBody != null)
                {
                    // Chunked sending is used only when a callback is given and notifyAfterBytes
                    // is positive. Otherwise the body is copied in one call.
                    if (notification != null && notifyAfterBytes > 0)
                    {
                        long bytesSent = 0;
                        // The buffer is one chunk long. For example, with notifyAfterBytes 4096
                        // and a 10000-byte body whose reads fill the buffer, the callback receives
                        // (4096, 10000), (8192, 10000) and (10000, 10000). Passing postBody.Length
                        // requires a stream that supports Length.
                        byte[] buf = new byte[notifyAfterBytes];
                        int length;
                        bool canceled = false;
                        while (!canceled && ((length = postBody.Read(buf, 0, buf.Length)) > 0))
                        {
                            // notifyAfterBytes で 指定したバイト数のパケットを送信したら一時停止し、
                            // 呼び出し元の Action を実行して再開する。
                            // ( postBody.CopyToAsync を使うとキャンセルができないので…）
                            var src = new CancellationTokenSource();
                            // This is a per-chunk watchdog. If a write plus its callback takes
                            // longer than chunkTimeout, which defaults to 1500 ms, it sets
                            // canceled so the loop stops and aborts the request.
                            Task.Run(async () =>
                            {
                                await Task.Delay(chunkTimeout);
                                if (!src.IsCancellationRequested)
                                {
                                    canceled = true;
                                    req.Abort();
                                    src.Cancel();
                                }
                            }, src.Token);
                            // パケットの送信
                            bytesSent += length;
                            await strm.WriteAsync(buf, 0, length);
                            // コールバックメソッド呼び出し
                            notification(bytesSent, postBody.Length);
                            // タイムアウトタスクキャンセル
                            src.Cancel();
                        }
                    }
                    else await postBody.CopyToAsync(strm);
                }
            }

            // Any non-null files argument throws, even an empty one, and only after the body has
            // already been written.
            if (files != null) throw new NotSupportedException();
            // This uses the same watchdog pattern as GetAsync, limiting only the wait for the
            // response.
            var responseCts = new CancellationTokenSource();
            Task.Run(async delegate
            {
                await Task.Delay(this.timoutInMilliseconds);
                if (!responseCts.IsCancellationRequested) req.Abort();
            }, responseCts.Token);
            string data = null;
            using (WebResponse resp = await req.GetResponseAsync())
            {
                responseCts.Cancel();
                // A gzip response is rejected; posts ask for an uncompressed body even when
                // EnableCompression is set.
                if (resp.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                    throw new NotSupportedException("Gzip is not supported in minimal api");
                // The body is read synchronously here, unlike the ReadToEndAsync call in GetAsync.
                using (Stream instream = resp.GetResponseStream())
                using (var sr = new StreamReader(instream, encoding ?? this.Encoding ?? Encoding.UTF8))
                    data = sr.ReadToEnd();
            }
            return data;
        }

        /// <summary>
        /// I admit this implementation is not good looking.
        /// </summary>
        public override string GetUrl(string relativePath, Dictionary<string, string> parameters)
        {
            // Builds the URL the same way as the GET methods, but passes false to
            // CreateQueryString and neither logs nor sends a request.
            parameters = this.AppendDefaultParameters(parameters);
            var url = APIHelper.CombineUrl(
                this.baseUri, relativePath + APIHelper.CreateQueryString(parameters, false));
            return url;
        }
        #endregion
    }
}
