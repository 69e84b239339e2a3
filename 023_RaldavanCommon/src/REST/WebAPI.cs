/*
 * Sends HTTP requests through HttpWebRequest to one base address and returns the answer as text,
 * raw bytes or a Json.NET object. Each relative-path method first merges DefaultQuery into the
 * caller's parameters, joins base address, path and query string, and logs the url. It then
 * applies SetHeaders before any caller headers. The async GET and POST text and data methods start
 * a background delay that aborts the request if no response has arrived within the constructor's
 * timeout. Receiving the response cancels that delay's token so the abort is skipped. POST bodies
 * can be streamed in chunks with a progress callback and a watchdog for each chunk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Net;
using Raldavan.Common.Web;
using System.Threading.Tasks;
using System.Threading;
using Raldavan.Common.Serialization;
using Raldavan.Common.Service;
using Newtonsoft.Json;

namespace Raldavan.Common.REST
{
    /// <summary>
    /// Adaptation of API using Microsoft's ASP.WEBAPI 2.
    /// </summary>
    public class WebAPI : ApiBase
    {

        /// <summary>
        /// Set once by the constructor; relative paths and GetUrl are combined onto it, while
        /// RequestAsString and Get take full urls and never read it.
        /// </summary>
        private string baseUri;

        /// <summary>
        /// The constructor sets this to UTF-8. It is the fallback for GetAsync when no encoding is
        /// passed, and the encoding RequestAsString and Get read with; a null here falls back to
        /// UTF-8 in those readers.
        /// </summary>
        public Encoding Encoding { get; set; }
        public bool AllowCaching { get; set; }
        /// <summary>
        /// Attempts to get compressed versions of all responses.
        /// </summary>
        public override bool EnableCompression { get; set; }

        /// <summary>
        /// The timeout for the whole response in GetAsync, PostAsync and PostDataAsync, converted
        /// from seconds: the default 30 gives 30000. The int product overflows above 2147483
        /// seconds.
        /// </summary>
        int timoutInMilliseconds;
        /// <summary>
        /// A null defaultQuery is replaced by an empty dictionary, so DefaultQuery starts out
        /// non-null.
        /// </summary>
        public WebAPI(string baseUrl, Dictionary<string, string> defaultQuery = null, int timeoutInSeconds=30)
        {
            timoutInMilliseconds = timeoutInSeconds * 1000;
            AllowCaching = false;
            baseUri = baseUrl;
            if (defaultQuery != null)
                DefaultQuery = defaultQuery;
            else
                DefaultQuery = new Dictionary<string, string>();
            Encoding = Encoding.UTF8;
        }

        /// <summary>
        /// Every request method calls this before applying caller headers, so a caller's
        /// Accept-Encoding value replaces the gzip request. GetAsync, PostAsync and ReadText unpack
        /// gzip answers; GetDataAsync and PostDataAsync return them packed.
        /// </summary>
        void SetHeaders(HttpWebRequest req)
        {
            req.AllowReadStreamBuffering = true;
            if (EnableCompression)
                req.Headers[HttpRequestHeader.AcceptEncoding] = "gzip"; 
        }

        /// <summary>
        /// Asynchronously get an API result.
        /// </summary>
        /// <param name="relativePath"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public override async Task<byte[]> GetDataAsync(string relativePath, Dictionary<string, string> parameters = null)
        {
            // The query string is appended to relativePath before CombineUrl runs, so path and
            // query are joined onto the base address together.
            parameters = AppendDefaultParameters(parameters);
            string url = APIHelper.CombineUrl(baseUri, relativePath + APIHelper.CreateQueryString(parameters, false));
            LogCommand(url);
            HttpWebRequest req = (HttpWebRequest)HttpWebRequest.CreateHttp(url);
            req.AllowReadStreamBuffering = true;
            SetHeaders(req);
            byte[] result = null;
            
            // Unlike GetAsync, no delay task aborts this request. The bytes are returned as
            // received, even when SetHeaders asked for gzip.
            using (WebResponse resp = await req.GetResponseAsync())
            {
                using (Stream s = resp.GetResponseStream())
                {
                    result = s.ReadToEnd(false);
                }
            }
            return result;
        }
        /// <summary>
        /// Builds the url as GetDataAsync does, applies caller headers, and decodes the answer with
        /// the first non-null of encoding, the Encoding property and UTF-8.
        /// </summary>
        public override async Task<string> GetAsync(string relativePath, Dictionary<string, string> parameters, Encoding encoding = null,IDictionary<string,string> httpHeaders=null)
        {
            Action<KeyValuePair<string, string>> applyheader = null;
            parameters = AppendDefaultParameters(parameters);
            string url = APIHelper.CombineUrl(baseUri, relativePath + APIHelper.CreateQueryString(parameters, false));
            // The full url is logged first, then the getShortParameters result is logged as a
            // second query string built with the other CreateQueryString flag.
            var shortparameters = getShortParameters(parameters);
            
            LogCommand(url);
            LogCommand(APIHelper.CreateQueryString(shortparameters, true));
            HttpWebRequest req= (HttpWebRequest)HttpWebRequest.CreateHttp(url);
            SetHeaders(req);
            
            req.AllowReadStreamBuffering = true;
            if (httpHeaders != null)
                httpHeaders.ForEach(applyheader= (h) =>
                        {
                            // Content-Type goes through the ContentType property because
                            // HttpWebRequest throws when that restricted header is set through
                            // Headers. Any other key overwrites a header already set.
                            if (h.Key == "Content-Type")
                                req.ContentType = h.Value;
                            else
                                req.Headers[h.Key] = h.Value;
                        });
            string result = null;
            var cts = new System.Threading.CancellationTokenSource();
            // Watchdog: waits timoutInMilliseconds and then aborts the request unless the token
            // has been cancelled, which makes the pending GetResponseAsync fail. The token given
            // to Task.Run only prevents a task that has not yet started, so the
            // IsCancellationRequested check is what skips the abort.
            var timedOut = System.Threading.Tasks.Task.Run(async () =>
                    {
                        await Task.Delay(timoutInMilliseconds);
                        if (!cts.IsCancellationRequested)
                        {
                            req.Abort();
                        }
                    },cts.Token );
                    
                    
                
            using (WebResponse resp = await req.GetResponseAsync())
            {
                // Cancelled as soon as the response arrives, so the timeout covers waiting for the
                // response but not reading its body.
                cts.Cancel();
                
                bool gzip = false;
                // Only the exact value gzip triggers unpacking; any other Content-Encoding is read
                // as it is.
                if (resp.Headers[HttpRequestHeader.ContentEncoding] == "gzip") gzip= true;
                using (Stream rs = resp.GetResponseStream())
                using (Stream s = gzip ? new GZipStream(rs, CompressionMode.Decompress ) : rs)
                using (StreamReader sr = new StreamReader(s, encoding ?? this.Encoding ?? Encoding.UTF8 ))
                {
                    result = await sr.ReadToEndAsync();
                }
            }
            return result;
        }

        /// <summary>
        /// Sends postBody as the body with the query string in the url, then reads the answer as
        /// text. A null postBody gives an empty POST with Content-Length 0.
        /// </summary>
        public override async Task<string> PostAsync(string relativePath, Dictionary<string, string> parameters = null, Encoding encoding = null, IEnumerable<FileParameter> files = null, IDictionary<string, string> httpHeaders = null, Stream postBody=null, int notifyAfterBytes=0, Action<long,long> notification=null, int chunkTimeout=1500)
        {
            HttpWebRequest req;

            parameters = AppendDefaultParameters(parameters);
            string url = APIHelper.CombineUrl(baseUri, relativePath);
            if (parameters != null)
            {
                string query = APIHelper.CreateQueryString(parameters, false);
               url += query;
            }

            var shortparameters = getShortParameters(parameters);
            LogCommand(url);
            LogCommand(APIHelper.CreateQueryString(shortparameters, true));

            req = (HttpWebRequest)HttpWebRequest.Create(url);
            SetHeaders(req);
            // Write buffering is off, so ContentLength must be set before the request stream is
            // opened, and it is the stream's full Length; postBody must support Length.
            req.AllowWriteStreamBuffering = false;
            req.ContentLength = postBody != null ? postBody.Length : 0;
            req.Method = "POST";
            
            if(httpHeaders!=null)
                httpHeaders.ForEach(h => 
                    {
                        if (h.Key == "Content-Type")
                            req.ContentType = h.Value;
                        else
                            req.Headers[h.Key] = h.Value;
                    });

            using (Stream s = await req.GetRequestStreamAsync())
            {
                if (postBody !=null)
                {
                    // Chunked path: each pass reads at most notifyAfterBytes, writes them and
                    // reports the bytes sent so far and the total. For example, a 2500-byte body
                    // with notifyAfterBytes 1000 reports 1000, 2000 and 2500 of 2500.
                    if (notification != null && notifyAfterBytes> 0)
                    {
                        bool canceled = false;
                        long sofar = 0;
                        byte[] buffer = new byte[notifyAfterBytes];
                        int red;

                        while (!canceled)
                        {
                            red = postBody.Read(buffer,0,buffer.Length);
                            if(red <=0 )break;

                            var internalTimedOut = new System.Threading.CancellationTokenSource();

                            // If one chunk's write and notification together take longer than
                            // chunkTimeout milliseconds (1500 by default), this sets canceled and
                            // aborts the request. canceled also ends the loop before the next
                            // read.
                            var task = System.Threading.Tasks.Task.Run(async () =>
                            {
                                await Task.Delay(chunkTimeout);
                                if (!internalTimedOut.IsCancellationRequested)
                                {
                                    canceled = true;
                                    req.Abort();
                                    internalTimedOut.Cancel();
                                }
                            }, internalTimedOut.Token);

                            sofar += red;
                            await s.WriteAsync(buffer, 0, red);
                            notification.Invoke(sofar, postBody.Length);
                            // Cancelling after the notification keeps the watchdog's window open
                            // across both the write and the callback.
                            internalTimedOut.Cancel();
                        }
                    }
                    else
                        await postBody.CopyToAsync(s);
                }
                if (files != null)
                {
                    throw new NotSupportedException();
                }
            }
            string result = null;
            // The same response watchdog as in GetAsync. It starts only after the body is fully
            // written, so upload time does not count toward the timeout.
            var responsects = new System.Threading.CancellationTokenSource();
            var responseTimedOut = System.Threading.Tasks.Task.Run(async () =>
            {
                await Task.Delay(timoutInMilliseconds);
                if (!responsects.IsCancellationRequested)
                {
                    req.Abort();
                }
            }, responsects.Token);



                using (WebResponse resp = await req.GetResponseAsync())
                {
                    responsects.Cancel();
                    
                    bool gzip = false;
                    if (resp.Headers[HttpRequestHeader.ContentEncoding] == "gzip") gzip = true;
                    using (Stream rs = resp.GetResponseStream())
                    using (Stream s = gzip ? new GZipStream(rs, CompressionMode.Decompress) : rs)
                    using (StreamReader sr = new StreamReader(s))
                    {
                        // Decoded with StreamReader's default of UTF-8 with byte-order-mark
                        // detection and read synchronously; the Encoding property is not consulted
                        // here.
                        result = sr.ReadToEnd();
                    }
                }
                return result;
            }

        /// <summary>
        /// Posts the body as PostAsync does and returns the answer's bytes as they came, as
        /// GetDataAsync does; a gzip answer is left for the caller to unpack.
        /// </summary>
        public override async Task<byte[]> PostDataAsync(string relativePath, Dictionary<string, string> parameters = null, IDictionary<string, string> httpHeaders = null, Stream postBody = null, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 1500)
        {
            parameters = AppendDefaultParameters(parameters);
            string url = APIHelper.CombineUrl(baseUri, relativePath + APIHelper.CreateQueryString(parameters, false));
            LogCommand(url);
            HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(url);
            SetHeaders(req);
            req.AllowWriteStreamBuffering = false;
            req.ContentLength = postBody != null ? postBody.Length : 0;
            req.Method = "POST";
            if (httpHeaders != null)
                httpHeaders.ForEach(h =>
                    {
                        if (h.Key == "Content-Type")
                            req.ContentType = h.Value;
                        else
                            req.Headers[h.Key] = h.Value;
                    });

            using (Stream s = await req.GetRequestStreamAsync())
            {
                if (postBody != null)
                {
                    if (notification != null && notifyAfterBytes > 0)
                    {
                        bool canceled = false;
                        long sofar = 0;
                        byte[] buffer = new byte[notifyAfterBytes];
                        int red;
                        while (!canceled)
                        {
                            red = postBody.Read(buffer, 0, buffer.Length);
                            if (red <= 0) break;
                            var internalTimedOut = new System.Threading.CancellationTokenSource();
                            // The same watchdog per chunk as in PostAsync.
                            var task = System.Threading.Tasks.Task.Run(async () =>
                            {
                                await Task.Delay(chunkTimeout);
                                if (!internalTimedOut.IsCancellationRequested)
                                {
                                    canceled = true;
                                    req.Abort();
                                    internalTimedOut.Cancel();
                                }
                            }, internalTimedOut.Token);
                            sofar += red;
                            await s.WriteAsync(buffer, 0, red);
                            notification.Invoke(sofar, postBody.Length);
                            internalTimedOut.Cancel();
                        }
                    }
                    else
                        await postBody.CopyToAsync(s);
                }
            }
            // As in PostAsync, the response timeout starts only once the whole body has been
            // written.
            var responsects = new System.Threading.CancellationTokenSource();
            var responseTimedOut = System.Threading.Tasks.Task.Run(async () =>
            {
                await Task.Delay(timoutInMilliseconds);
                if (!responsects.IsCancellationRequested)
                {
                    req.Abort();
                }
            }, responsects.Token);
            byte[] result = null;
            using (WebResponse resp = await req.GetResponseAsync())
            {
                responsects.Cancel();
                using (Stream rs = resp.GetResponseStream())
                {
                    result = rs.ReadToEnd(false);
                }
            }
            return result;
        }

           
        /// <summary>
        /// Takes a full url, so neither baseUri nor DefaultQuery is applied and no timeout watchdog
        /// runs. The HTTP method is the enum member's name, and a POST gets Content-Length 0
        /// because no body is written.
        /// </summary>
        public override async Task<string> RequestAsString(string url, ServiceRequestMethod method)
        {
            LogCommand(url);
            HttpWebRequest req = (HttpWebRequest)HttpWebRequest.CreateHttp(url);
            SetHeaders(req);
            req.Method = method.ToString();
            if (method == ServiceRequestMethod.POST)
                req.ContentLength = 0;
            using (WebResponse resp = await req.GetResponseAsync())
                return LogResult(ReadText(resp, Encoding));
        }

        /// <summary>
        /// Synchronous GET that blocks on GetResponse. HttpWebRequest's own Timeout property
        /// governs this call instead of timoutInMilliseconds.
        /// </summary>
        public override string Get(string url)
        {
            LogCommand(url);
            HttpWebRequest req = (HttpWebRequest)HttpWebRequest.CreateHttp(url);
            SetHeaders(req);
            using (WebResponse resp = req.GetResponse())
                return LogResult(ReadText(resp, Encoding));
        }

        /// <summary>
        /// Shares Get's logging and gzip handling, then deserializes the text with Json.NET; a body
        /// that does not fit T throws from JsonConvert.
        /// </summary>
        public override T Get<T>(string url)
        {
            return JsonConvert.DeserializeObject<T>(Get(url));
        }

        /// <summary>
        /// The answer's text, unpacked first when the answer says it is gzip.
        /// </summary>
        private static string ReadText(WebResponse resp, Encoding encoding)
        {
            // An exact string comparison, so a value with different case or with several codings
            // is read without unpacking.
            bool gzip = resp.Headers[HttpRequestHeader.ContentEncoding] == "gzip";
            using (Stream rs = resp.GetResponseStream())
            using (Stream s = gzip ? new GZipStream(rs, CompressionMode.Decompress) : rs)
            using (StreamReader sr = new StreamReader(s, encoding ?? Encoding.UTF8))
                return sr.ReadToEnd();
        }

        /// <summary>
        /// Api.GetUrl will generate the exact url, including protocol, used by requests.
        /// </summary>
        /// <param name="relativePath"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public override string GetUrl(string relativePath, Dictionary<string, string> parameters)
        {
            // Produces the same url that GetDataAsync, GetAsync and PostDataAsync request, without
            // sending anything. PostAsync differs: it combines the path first and appends the
            // query afterwards.
            parameters = AppendDefaultParameters(parameters);
            string url = APIHelper.CombineUrl(baseUri, relativePath + APIHelper.CreateQueryString(parameters,false));
            return url;
        }
    }
}
