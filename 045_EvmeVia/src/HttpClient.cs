/*
 * Sends one request to a URL asynchronously and reports the outcome through three event
 * properties. HttpRequestSuccess is raised for a 200 status. HttpRequestFailed is raised for any
 * other status, a response error or a 30-second timeout. AbortHttpRequest is raised when the
 * request cannot even be started. A one-shot Timer is armed before BeginGetResponse and stopped in
 * the response callback; if it fires first, it aborts whatever request _httpRequest holds at that
 * moment.
 */
using System;

using System.Net;

using System.Threading;

namespace EvmeVia
{
    class HttpClient : IDisposable
    {
        Timer _timeoutTimer;
        /// <summary>
        /// Holds the most recent request only. Each SendHttpRequest replaces it, and AbortRequest
        /// and the timeout act on that latest one.
        /// </summary>
        HttpWebRequest _httpRequest;
        public EventHandler HttpRequestSuccess { get; set; }
        public EventHandler HttpRequestFailed { get; set; }
        /// <summary>
        /// Raised only when creating or starting the request throws, so no response callback
        /// follows it.
        /// </summary>
        public EventHandler AbortHttpRequest { get; set; }

        public HttpClient()
        {
            // The timer is created disarmed and is only armed as each request is sent.
            _timeoutTimer = new Timer(TimeoutCallback);
        }

        public void SendHttpRequest(string message)
        {
            try
            {
                _httpRequest = (HttpWebRequest)WebRequest.Create(message);
                // The 30000 ms timeout is armed before BeginGetResponse, so a response arriving
                // very quickly always finds the timer set and can stop it.
                SetupTimer(30000);
                _httpRequest.BeginGetResponse(new AsyncCallback(HttpResponseCallBack), _httpRequest);
            }
            catch (Exception e)
            {
                // If BeginGetResponse threw, the timeout is already armed; disarming it keeps a
                // request that never started from being aborted and reported as failed 30 seconds
                // later.
                StopTimer();
                RenvarioLog.Console("Exception thrown in Sending Http Request:" + e.Message);
                if (AbortHttpRequest != null)
                {
                    AbortHttpRequest(this, null);
                }
            }
        }

        public void AbortRequest()
        {
            if (_httpRequest != null)
            {
                _httpRequest.Abort();
            }
        }

        /// <summary>
        /// Runs when the response completes or the request is aborted. The timer is stopped first
        /// so the timeout does not fire for a request that has already answered.
        /// </summary>
        void HttpResponseCallBack(IAsyncResult result)
        {
            StopTimer();

            try
            {
                HttpWebRequest httpRequest = (HttpWebRequest)result.AsyncState;

                // EndGetResponse throws WebException for error statuses such as 404 as well as for
                // network errors and aborts. Most failures therefore reach the catch blocks, and a
                // non-200 success status such as 204 takes the else branch.
                HttpWebResponse response = (HttpWebResponse)httpRequest.EndGetResponse(result);
                HttpStatusCode statusCode = response.StatusCode;
                // The status is read before Close, and the body is never read. Closing frees the
                // connection for the next request.
                response.Close();

                if (statusCode == HttpStatusCode.OK)
                {
                    if (HttpRequestSuccess != null)
                    {
                        HttpRequestSuccess(this, null);
                    }
                }
                else
                {
                    if (HttpRequestFailed != null)
                    {
                        HttpRequestFailed(this, null);
                    }
                }
            }
            catch (WebException e)
            {
                RenvarioLog.Console("WebException thrown in Getting Http Response:" + e.Message);

                // A protocol error carries the server's response, which must be closed here to
                // release its connection.
                if (e.Response != null)
                {
                    e.Response.Close();
                }

                if (HttpRequestFailed != null)
                {
                    HttpRequestFailed(this, null);
                }
            }
            catch (Exception e)
            {
                RenvarioLog.Console("Exception thrown in Getting Http Response:" + e.Message);

                if (HttpRequestFailed != null)
                {
                    HttpRequestFailed(this, null);
                }
            }
        }

        void SetupTimer(int time)
        {
            // The due time is in milliseconds and the period is -1, so the timer fires once, e.g.
            // once after 30000 ms.
            _timeoutTimer.Change(time, -1);
        }

        void StopTimer()
        {
            // A due time of -1 disarms the timer without disposing it, so the same timer can be
            // re-armed for the next request.
            _timeoutTimer.Change(-1, -1);
        }

        void TimeoutCallback(object state)
        {
            RenvarioLog.Console("Http request timeout");

            // Abort completes the pending BeginGetResponse, so HttpResponseCallBack also runs,
            // with a WebException.
            _httpRequest.Abort();

            if (HttpRequestFailed != null)
            {
                HttpRequestFailed(this, null);
            }

        }

        /// <summary>
        /// Only the timer is disposed; an outstanding request is left as it is.
        /// </summary>
        public void Dispose()
        {
            if (_timeoutTimer != null)
            {
                _timeoutTimer.Dispose();
            }
        }
    }
}
