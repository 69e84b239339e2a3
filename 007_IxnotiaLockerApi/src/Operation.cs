using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.Serialization;
using Ixnotia.Locker.Api.Caching;
using Ixnotia.Locker.Interfaces;
using Ixnotia.Locker.InvalidatableItems;
using Ixnotia.Locker.Models;
using Ixnotia.Locker.Models.Security;

namespace Ixnotia.Locker.Api
{
    /// <summary>
    /// One request to a locker service. Execute builds the request from the endpoint's base address,
    /// OperationPath and GetUriQuery, sends GetDataStreamToSend when there is one, and hands the reply
    /// to ParseResult (XML or text) or, for an error status, to ProcessErrorResponse. An operation
    /// that needs the user's session is retried once on 401 with a session signed in again from the
    /// stored token; when that fails too, the session raises AtsTokenRequest.
    /// </summary>
    public abstract class Operation : IOperation, IDisposable
    {
        protected Operation(Endpoints endpoint, ISession session)
        {
            Endpoint = endpoint;
            Session = session ?? DefaultSession;
            RequiresAuthorization = true;
        }

        /// <summary>
        /// The session of operations that are given none; set by ApiSession.InitDefault.
        /// </summary>
        public static ISession DefaultSession { get; set; }

        public Endpoints Endpoint { get; private set; }

        public ISession Session { get; protected set; }

        protected bool RequiresAuthorization { get; set; }

        public bool? Succeeded { get; protected set; }

        public Error Error { get; protected set; }

        public HttpStatusCode? StatusCode { get; private set; }

        /// <summary>
        /// The reply's headers, names in lower case.
        /// </summary>
        public Dictionary<string, string> ResponseHeaders { get; protected set; }

        public Stream ResponseStream { get; protected set; }

        public Exception ExecuteRequestException { get; protected set; }

        protected HttpWebRequest Request { get; private set; }

        protected bool DisableWriteStreamBuffering { get; set; }

        protected CancellationToken ExecutionCancellationToken { get; private set; }

        protected abstract string OperationPath { get; }

        protected virtual string GetUriQuery()
        {
            return null;
        }

        protected virtual bool GetIsCacheable()
        {
            return false;
        }

        protected virtual ReauthorizationCredentials ReauthorizationCredentials
        {
            get { return null; }
        }

        protected abstract ItemType GetOnSuccessInvalidatableLibraryItemTypes();

        protected virtual Stream GetDataStreamToSend()
        {
            return null;
        }

        protected virtual Task PostProcessResponseSuccess()
        {
            return Task.FromResult(0);
        }

        public virtual Uri GetRequestUri()
        {
            var baseUri = Session.ApiConfiguration.GetUriBase(Endpoint);
            var builder = new UriBuilder(new Uri(baseUri, OperationPath));
            var query = GetUriQuery();
            if (!string.IsNullOrEmpty(query))
            {
                query = query.TrimStart('?', '&');
                var current = builder.Query.TrimStart('?');
                builder.Query = string.IsNullOrEmpty(current) ? query : current + "&" + query;
            }
            return builder.Uri;
        }

        public Task Execute(bool retainStreams = false)
        {
            return Execute(CancellationToken.None, retainStreams);
        }

        public async Task Execute(CancellationToken token, bool retainStreams = false)
        {
            if (Session == null) throw new ArgumentNullException("session", "No session given and no default session");
            ExecutionCancellationToken = token;

            if (ReauthorizationCredentials != null)
                await Session.AuthenticateToken(ReauthorizationCredentials);
            if (RequiresAuthorization && Session.MustReAuthenticate && Session.CanReAuthenticate())
                Session = await ReAuthenticate();

            await ExecuteInternal(retainStreams);

            if (RequiresAuthorization && StatusCode == HttpStatusCode.Unauthorized)
            {
                if (Session.CanReAuthenticate())
                {
                    Session = await ReAuthenticate();
                    Succeeded = null;
                    Error = null;
                    await ExecuteInternal(retainStreams);
                }
                if (StatusCode == HttpStatusCode.Unauthorized)
                    Session.FireAtsTokenRequest();
            }

            if (Succeeded == true)
            {
                var types = GetOnSuccessInvalidatableLibraryItemTypes();
                foreach (ItemType type in Enum.GetValues(typeof(ItemType)))
                {
                    if (type != ItemType.None && types.HasFlag(type))
                        await CacheManager.ClearList(Session.StorageProviders, type);
                }
                await PostProcessResponseSuccess();
            }
            else if (Succeeded == null && Error == null)
            {
                throw new ApiSession.OperationUnknownSuccessOrFailureException(GetType().Name + ": the reply told neither success nor failure");
            }

            if (!retainStreams && ResponseStream != null)
            {
                ResponseStream.Dispose();
                ResponseStream = null;
            }
        }

        /// <summary>
        /// One session signs in again at a time; operations that meet a 401 meanwhile share its task.
        /// </summary>
        private Task<ISession> ReAuthenticate()
        {
            lock (Session.ReauthorizationLock)
            {
                return Session.ReauthorizationTask ?? Session.ReAuthenticate();
            }
        }

        protected virtual async Task ExecuteInternal(bool retainStreams = false)
        {
            var uri = GetRequestUri();
            var cacheMinutes = GetIsCacheable() ? Session.NetworkCacheTimeToLive : null;
            if (cacheMinutes.HasValue)
            {
                var cached = await StorageHelper.GetCachedStreamFromUri(uri, Session.StorageProviders, cacheMinutes.Value);
                if (cached != null)
                {
                    StatusCode = HttpStatusCode.OK;
                    ResponseHeaders = cached.CachedHeaders;
                    ResponseStream = cached.Stream;
                    string contentType;
                    ResponseHeaders.TryGetValue("content-type", out contentType);
                    await ParseResponseStream(HttpStatusCode.OK, contentType);
                    return;
                }
            }

            Request = CreateRequest();
            DecorateRequest();

            HttpWebResponse response = null;
            try
            {
                await SendData();
                ExecutionCancellationToken.ThrowIfCancellationRequested();
                response = (HttpWebResponse)await Request.GetResponseAsync();
            }
            catch (WebException x)
            {
                ExecuteRequestException = x;
                response = x.Response as HttpWebResponse;
            }

            if (response == null)
            {
                StatusCode = null;
                await ProcessErrorResponse(null);
                return;
            }

            using (response)
            {
                StatusCode = response.StatusCode;
                ResponseHeaders = response.Headers.AllKeys.ToDictionary(k => k.ToLowerInvariant(), k => response.Headers[k]);
                KeepCookies(uri);
                if ((int)response.StatusCode >= 400)
                {
                    await ProcessErrorResponse(response);
                }
                else
                {
                    await ProcessResponse(response);
                    if (cacheMinutes.HasValue && Succeeded == true && ResponseStream != null)
                        await StorageHelper.SaveStreamToCache(response, ResponseStream, Session.StorageProviders, cacheMinutes.Value);
                }
            }
            if (ResponseStream != null && ResponseStream.CanSeek) ResponseStream.Position = 0;
        }

        protected virtual HttpWebRequest CreateRequest()
        {
            var request = WebRequest.CreateHttp(GetRequestUri());
            request.CookieContainer = Session.Cookies;
            Session.HttpRequestDecorator.DisableAutoRedirect(request);
            Session.HttpRequestDecorator.SetUserAgent(request);
            if (DisableWriteStreamBuffering)
                Session.HttpRequestDecorator.DisableWriteBuffering(request);
            return request;
        }

        protected virtual void DecorateRequest()
        {
            Request.Method = "GET";
        }

        protected virtual async Task SendData()
        {
            using (var data = GetDataStreamToSend())
            {
                if (data == null) return;
                if (data.CanSeek) Session.HttpRequestDecorator.SetContentLength(Request, data.Length - data.Position);
                using (var requestStream = await Request.GetRequestStreamAsync())
                    await SendRequestWithTimeout(async () => { await data.CopyToAsync(requestStream, 81920, ExecutionCancellationToken); return 0u; });
            }
        }

        /// <summary>
        /// Runs the write of a request body, giving up after the request's timeout.
        /// </summary>
        protected async Task<T> SendRequestWithTimeout<T>(Func<Task<T>> send)
        {
            var sending = send();
            if (await Task.WhenAny(sending, Task.Delay(Request.Timeout, ExecutionCancellationToken)) != sending)
            {
                Request.Abort();
                throw new WebException("Sending the request timed out", WebExceptionStatus.Timeout);
            }
            return await sending;
        }

        /// <summary>
        /// The cookies the reply set go back into the session, so later requests carry them.
        /// </summary>
        private void KeepCookies(Uri uri)
        {
            if (Request.CookieContainer == null) return;
            var site = new Uri(uri.GetLeftPart(UriPartial.Authority));
            lock (Session.CookieCollections)
                Session.CookieCollections[site] = Request.CookieContainer.GetCookies(site);
        }

        protected virtual async Task ProcessResponse(HttpWebResponse response)
        {
            await GetResponseStream(response);
            await ParseResponseStream(response.StatusCode, response.ContentType);
        }

        protected virtual async Task GetResponseStream(HttpWebResponse response)
        {
            var stream = new MemoryStream();
            using (var responseStream = response.GetResponseStream())
                await responseStream.CopyToAsync(stream);
            stream.Position = 0;
            ResponseStream = stream;
        }

        private string ReadResponseText()
        {
            if (ResponseStream == null) return string.Empty;
            ResponseStream.Position = 0;
            var text = new StreamReader(ResponseStream, Encoding.UTF8, true, 1024, true).ReadToEnd();
            ResponseStream.Position = 0;
            return text;
        }

        /// <summary>
        /// An XML reply goes to ParseResult(XDocument), empty as null; any other to ParseResult(string).
        /// </summary>
        private async Task ParseResponseStream(HttpStatusCode statusCode, string contentType)
        {
            var text = ReadResponseText();
            if (contentType != null && contentType.Contains("xml"))
            {
                var document = string.IsNullOrWhiteSpace(text) ? null : XDocument.Parse(text);
                if (document != null && IsErrorDocument(document))
                {
                    ParseError(text);
                    Succeeded = false;
                    return;
                }
                await ParseResult(document, statusCode);
            }
            else
            {
                await ParseResult(text, statusCode);
            }
        }

        protected virtual Task ParseResult(XDocument xDocument, HttpStatusCode statusCode)
        {
            return ParseResult(xDocument == null ? string.Empty : xDocument.ToString(), statusCode);
        }

        protected virtual Task ParseResult(string text, HttpStatusCode statusCode)
        {
            Succeeded = (int)statusCode >= 200 && (int)statusCode < 300;
            return Task.FromResult(0);
        }

        protected virtual async Task ProcessErrorResponse(HttpWebResponse response)
        {
            Succeeded = false;
            if (response == null)
            {
                Error = new Error { Message = ExecuteRequestException != null ? ExecuteRequestException.Message : "No response" };
                return;
            }
            await GetResponseStream(response);
            ParseError(ReadResponseText());
            if (Error == null)
                Error = new Error { Code = ((int)response.StatusCode).ToString(), Message = response.StatusDescription };
        }

        private static bool IsErrorDocument(XDocument document)
        {
            var name = document.Root.Name.LocalName;
            return name == "error" || name == "systemError";
        }

        /// <summary>
        /// Reads an error or systemError document into Error; other text leaves Error as it is.
        /// </summary>
        protected void ParseError(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return;
            try
            {
                var document = XDocument.Parse(text);
                if (!IsErrorDocument(document)) return;
                var type = document.Root.Name.LocalName == "error" ? typeof(Error) : typeof(SystemError);
                using (var reader = document.CreateReader())
                    Error = (Error)CustomXmlSerializable.GetXmlSerializer(type).Deserialize(reader);
            }
            catch (System.Xml.XmlException)
            {
            }
        }

        /// <summary>
        /// A reply with nothing in it, as when the connection dropped before the body came.
        /// </summary>
        protected static bool IsDeadResponse(HttpWebResponse response)
        {
            return response == null || response.ContentLength == 0;
        }

        protected static Task<T> Parse<T>(XDocument xDocument)
        {
            using (var reader = xDocument.CreateReader())
                return Task.FromResult((T)CustomXmlSerializable.GetXmlSerializer(typeof(T)).Deserialize(reader));
        }

        protected static Stream SerializeToStream<T>(T model)
        {
            var stream = new MemoryStream();
            new XmlSerializer(typeof(T)).Serialize(stream, model);
            stream.Position = 0;
            return stream;
        }

        protected void Log(string message)
        {
            System.Diagnostics.Debug.WriteLine(message);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && ResponseStream != null)
            {
                ResponseStream.Dispose();
                ResponseStream = null;
            }
        }
    }
}
