/*
 * Sends one HTTP request through HttpWebRequest's asynchronous Begin/End calls and hands the
 * outcome to a callback as an HttpResponse. Execute starts a timeout timer, then either asks for
 * the response directly or, when a Payload exists, first writes the UTF-8 JSON body in
 * RequestStreamCallback and then chains into ResponseCallback. The HttpWebRequest is built lazily
 * from the inherited Uri, Method and header values and cached in _webRequest, which the callbacks
 * reset to null before invoking the callback. Response handling reads the body (plain or gzip),
 * maps the status code to a MelsanorResponseStatus and, on failure, tries to pull a server error
 * structure out of the JSON body.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Ionic.Zlib;
using EvvoLor.JsonConverter;

namespace EvvoLor.Backends
{
    internal class WebRequestWP8 : WebRequest
    {
        /// <summary>
        /// Cached request, created on first read of the HttpWebRequest property and set back to
        /// null by the callbacks, so the next access builds a new request.
        /// </summary>
        HttpWebRequest _webRequest;

        public WebRequestWP8(Method httpMethod, string url) : base(httpMethod, url)
        {
        }

        public WebRequestWP8(Method httpMethod, Uri uri)
            : base(httpMethod, uri)
        {
        }

        /// <summary>
        /// Every use in this class goes through this getter, so any access, including the one in
        /// Abort, creates and caches a request if none exists yet.
        /// </summary>
        public HttpWebRequest HttpWebRequest
        {
            get
            {
                if (_webRequest == null)
                {
                    _webRequest = CreateWebRequest();
                }
                return _webRequest;
            }
        }

        /// <summary>
        /// Optional headers are added only when their value is non-empty. Accept-Encoding is always
        /// gzip, which is the only encoding ProcessResponseStream can decode.
        /// </summary>
        HttpWebRequest CreateWebRequest() {
            HttpWebRequest httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(Uri); 

            if(!string.IsNullOrEmpty(AuthenticationHeader))
                httpWebRequest.Headers["Authorization"] = AuthenticationHeader;

            if(!string.IsNullOrEmpty(UserId))
                httpWebRequest.Headers["X-MELSANOR-User-ID"] = UserId;

            if(!string.IsNullOrEmpty(UserCountry))
                httpWebRequest.Headers["X-User-Country-Code"] = UserCountry;

            httpWebRequest.Headers["Accept-Encoding"] = "gzip";

            switch (Method) {
                case Method.GET:
                    httpWebRequest.Method = "GET";
                    break;
                case Method.POST:
                    httpWebRequest.Method = "POST";
                    break;
                case Method.PUT:
                    httpWebRequest.Method = "PUT";
                    break;
                case Method.DELETE:
                    httpWebRequest.Method = "DELETE";
                    break;
                case Method.HEAD:
                // HEAD, OPTIONS and PATCH fail here while the request is still being built, before
                // any network call or timer.
                case Method.OPTIONS:
                case Method.PATCH:
                    throw new NotSupportedException("Only GET, POST, PUT and DELETE are supported for now");
            }
            return httpWebRequest;
        }

        /// <summary>
        /// Content-Length comes from the encoded byte count, not the string length: a payload of
        /// one accented character such as é is 1 char but 2 UTF-8 bytes, so the header reads 2.
        /// </summary>
        void PreparePostBody () {
			HttpWebRequest.ContentType = "application/json;charset=UTF-8";
            // write POST data
            if(Payload != null)
				JsonToPost = Encoding.UTF8.GetBytes(Payload);
            else
                throw new ArgumentNullException("Post Data Payload can not be null");
			HttpWebRequest.Headers ["Content-Length"] = string.Format ("{0}", JsonToPost.Length);
        }

        public override void Execute(Action<HttpResponse> callback)
        {
            // The timeout state is created and started before any Begin call so that both
            // callbacks can check TimedOut when they run.
            TimeoutState = new TimeOutState {
                Request = HttpWebRequest,
                Timeout = Timeout
            };
            TimeoutState.StartTimer();
            // Only a null Payload skips the body; an empty string still goes through the
            // request-stream path and posts zero bytes with Content-Length 0.
            if (Payload == null)
            {
                // The instance itself is passed as the async state, and each callback casts
                // AsyncState back to WebRequestWP8 to reach its request and timer.
                HttpWebRequest.BeginGetResponse(result => ResponseCallback(result, callback), this);
            }
            else
            {
                PreparePostBody ();
                HttpWebRequest.BeginGetRequestStream(result => RequestStreamCallback(result, callback),this);
            }
        }

        public override void Abort () {
            if (HttpWebRequest != null) {
                HttpWebRequest.Abort ();
            }
        }

        void ResponseCallback (IAsyncResult result, Action<HttpResponse> callback) {
            WebRequestWP8 state = (WebRequestWP8)result.AsyncState;
            HttpResponse response = null;
            try {
                // A timeout is checked before EndGetResponse so a late reply is reported as
                // TimedOut rather than parsed. This early return also stops the timer and clears
                // _webRequest.
                if (state.TimeoutState.TimedOut) {
                      response = new HttpResponse ();
                      response.Status = MelsanorResponseStatus.TimedOut;
                      state.TimeoutState.StopTimer ();
                      state._webRequest = null;
                      callback (response);
                      return;
                }
                // The response is read and mapped into an HttpResponse before it is closed,
                // because the body stream is no longer usable afterwards.
                HttpWebRequest httpRequest = state.HttpWebRequest;
                HttpWebResponse httpResponse = (HttpWebResponse)httpRequest.EndGetResponse (result);
                response = HttpWebResponseToHttpResponse (httpResponse, null);
                httpResponse.Close ();
                httpResponse = null;
            }
            catch (WebException ex) {
                // HttpWebRequest also reports HTTP error statuses as WebException, so the error
                // body and status code are still read from ex.Response here. A TimedOut flag from
                // the timer takes precedence over RequestCanceled, so an abort caused by the timer
                // is reported as TimedOut, not Aborted.
                response = HttpWebResponseToHttpResponse (null, ex);
                if (state.TimeoutState.TimedOut || ex.Status == WebExceptionStatus.Timeout) {
                    response.Status = MelsanorResponseStatus.TimedOut;
                }
                else if (ex.Status == WebExceptionStatus.RequestCanceled) {
                    response.Status = MelsanorResponseStatus.Aborted;
                }
            }
            catch (Exception ex) {
                // Any other failure, for example the NotSupportedException raised while reading a
                // body with an unsupported Content-Encoding, becomes a plain Error with the
                // exception attached.
                response = new HttpResponse ();
                response.ErrorMessage = ex.Message;
                response.ErrorException = ex;
                response.Status = MelsanorResponseStatus.Error;
            }
            // Cleanup happens before the callback, so a callback that calls Execute again gets a
            // fresh request instead of the finished one.
            state.TimeoutState.StopTimer ();
            state._webRequest = null;
            state = null;
            callback (response);
        }

        /// <summary>
        /// Runs only for requests with a body; it writes the already encoded JsonToPost bytes and
        /// then hands off to ResponseCallback, which does the final cleanup on success.
        /// </summary>
        void RequestStreamCallback (IAsyncResult result, Action<HttpResponse> callback) {
            WebRequestWP8 state = (WebRequestWP8)result.AsyncState;

            if (state.TimeoutState.TimedOut) {
                HttpResponse response = new HttpResponse ();
                response.Status = MelsanorResponseStatus.TimedOut;
                state._webRequest = null;
                callback (response);
                return;
            }

            try
            {
                // Disposing the stream at the end of the using block completes the body before
                // BeginGetResponse is called.
                using (Stream stream = state.HttpWebRequest.EndGetRequestStream(result))
                {
                    stream.Write(state.JsonToPost, 0, state.JsonToPost.Length);
                }

                state.HttpWebRequest.BeginGetResponse(r => ResponseCallback(r, callback),state);
            }
            catch(WebException ex) {
                // Failures while getting or writing the request stream default to Error and are
                // refined to TimedOut or Aborted by the same rules as in ResponseCallback.
                HttpResponse response = new HttpResponse();
                response.ErrorMessage = ex.Message;
                response.ErrorException = ex;
                response.Status = MelsanorResponseStatus.Error;
                if (state.TimeoutState.TimedOut || ex.Status == WebExceptionStatus.Timeout) {
                    response.Status = MelsanorResponseStatus.TimedOut;
                }
                else if (ex.Status == WebExceptionStatus.RequestCanceled) {
                    response.Status = MelsanorResponseStatus.Aborted;
                }
                state.TimeoutState.StopTimer ();
                state._webRequest = null;
                callback(response);
            }
            catch(Exception ex) {
                HttpResponse response = new HttpResponse();
                response.ErrorMessage = ex.Message;
                response.ErrorException = ex;
                response.Status = MelsanorResponseStatus.Error;
                state.TimeoutState.StopTimer ();
                state._webRequest = null;
                callback(response);
            }
        }

        /// <summary>
        /// Expects ResponseData to be filled already by ProcessResponseStream, since the error
        /// decoding below works on that text. The status is set only while it is still None, so a
        /// status already chosen earlier is kept.
        /// </summary>
        internal static MelsanorResponse HttpWebResponseStatusToHttpResponse (HttpWebResponse httpWebResponse, HttpResponse httpResponse) {
				httpResponse.HttpStatusCode = httpWebResponse.StatusCode;
				httpResponse.HttpStatusDescription = httpWebResponse.StatusDescription;

				if (httpWebResponse.Headers != null) { 
					if (httpWebResponse.Headers["Date"] != null) {
						httpResponse.DateHeader = httpWebResponse.Headers["Date"];
					}
				}
				if (httpResponse.Status == MelsanorResponseStatus.None) {
						// Codes below 300 count as Completed and everything else as Error: 204
						// gives Completed, while 302 gives Error but gets no ErrorException,
						// because only 400 and above add one below.
						if (httpResponse.HttpStatusCode < HttpStatusCode.MultipleChoices) {
							httpResponse.Status = MelsanorResponseStatus.Completed;
						}
						else if (httpResponse.HttpStatusCode >= HttpStatusCode.MultipleChoices) {
							httpResponse.Status = MelsanorResponseStatus.Error;
						}
				}

                // don't try to decode if status is in OK range
                if (httpResponse.Status != MelsanorResponseStatus.Completed) {
                    if (!string.IsNullOrEmpty (httpResponse.ResponseData)) {  // make sure the input string is legal before decoding
                        try {
                            // On a successful parse the raw body moves into ServerErrorMessage
                            // when errorMessage is empty, and ResponseData is cleared. If parsing
                            // throws, the exception is ignored and ResponseData keeps the raw
                            // body.
                            MelsanorErrorStructure errorStructure = MelsanorJsonConverter.Deserialize<MelsanorErrorStructure> (httpResponse.ResponseData);
                            if(string.IsNullOrEmpty(errorStructure.errorMessage))
                                httpResponse.ServerErrorMessage = httpResponse.ResponseData;
                            else
                                httpResponse.ServerErrorMessage = errorStructure.errorMessage;
                            httpResponse.ServerErrorCode = errorStructure.errorCode;
                            httpResponse.ResponseData = null;
                            errorStructure = null;
                        }catch (Exception) {
                        }

                    }
                }
				// 404 gets MelsanorResultNotFoundException; any other code of 400 or above, such
				// as 500, gets MelsanorResultServiceException carrying the status description.
				if (httpResponse.HttpStatusCode == HttpStatusCode.NotFound) {
					httpResponse.ErrorException = new MelsanorResultNotFoundException ("Remote Object not found");
				} else if (httpResponse.HttpStatusCode >= HttpStatusCode.BadRequest ) {
					httpResponse.ErrorException = new MelsanorResultServiceException (httpResponse.HttpStatusDescription);
				}

                return httpResponse;
		}

        /// <summary>
        /// Takes either a live response or a WebException. The body is always read before the
        /// status is mapped, so the error parsing sees the text. Only the response taken from the
        /// exception is closed here; in the success path the caller closes its own response.
        /// </summary>
        static HttpResponse HttpWebResponseToHttpResponse (HttpWebResponse httpWebResponse, WebException webException) 
		{
			HttpResponse httpResponse = new HttpResponse ();

			if (httpWebResponse != null) {

				ProcessResponseStream (httpWebResponse, httpResponse);
				HttpWebResponseStatusToHttpResponse (httpWebResponse, httpResponse);

			} else if (webException != null) {

				httpResponse.ErrorMessage = webException.Message;
				httpResponse.ErrorException = webException;

				// WebException.Result always (99.9% sure) boxes HttpWebResponse
				httpWebResponse = (HttpWebResponse)webException.Response;
				if (httpWebResponse != null) {

					ProcessResponseStream (httpWebResponse, httpResponse);
					HttpWebResponseStatusToHttpResponse (httpWebResponse, httpResponse);

					httpWebResponse.Close ();
					httpWebResponse = null;
				}
			}

			return httpResponse;
		}
   
        /// <summary>
        /// Only the exact, case-sensitive value gzip is decoded; a missing or empty
        /// Content-Encoding is read as plain text, and any other value throws NotSupportedException
        /// to the caller.
        /// </summary>
        static void ProcessResponseStream(HttpWebResponse httpWebResponse, HttpResponse httpResponse) {
            // Get the response stream  
            using (Stream stream = httpWebResponse.GetResponseStream()) {
                // read the content encoding to check if the stream is compressed
                string contentEncoding = null;
                if (httpWebResponse.Headers != null) {
                    if (httpWebResponse.Headers ["Content-Encoding"] != null) {
                        contentEncoding = httpWebResponse.Headers ["Content-Encoding"];
                    }
                }
                if (string.IsNullOrEmpty (contentEncoding)) {
                    using (StreamReader reader = new StreamReader(stream))                  
                    {
                        httpResponse.ResponseData = reader.ReadToEnd();
                    }
                } else {
                    if (contentEncoding.Equals ("gzip")) { // only supporting gzip for now
                        using (Stream zstream = new GZipStream (stream, CompressionMode.Decompress)) {
                            using (Stream ms = new MemoryStream ()) {
                                zstream.CopyTo (ms); // create a memory stream before we can decode
                                // CopyTo leaves the memory stream positioned at its end; without
                                // rewinding to 0, ReadToEnd would return an empty string.
                                ms.Seek (0, SeekOrigin.Begin);

                                using (StreamReader reader = new StreamReader(ms))                  
                                {
                                    httpResponse.ResponseData = reader.ReadToEnd();
                                }
                            }
                        }
                    } else {
                        throw new NotSupportedException ("Server Content is encoded with unsupported compression. Only gzip is supported.");
                    }
                }
            }
        }
    }
}
