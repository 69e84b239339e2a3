/*
 * Sends HTTP requests asynchronously, tags each with a caller-chosen integer id, and hands the
 * response body or an error message back on the UI dispatcher through the ResponseReceived and
 * ErrorOccured events. Callers subscribe first, then call either InitiateHttpWebRequest overload.
 * The request is stored in requestList under its lock. When the response arrives, the callback
 * takes the id back out, reads the whole body, checks that it is non-empty and has an application/
 * content type, and raises at most one event. A body reporting a passed oauth timestamp also shows
 * a date/time warning, throttled by a static deadline shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Threading;

namespace Valraria.InfraStructure.Utilities
{
    public class ValrariaServiceRequestResponse
    {
        /// <summary>
        /// The id is the requestId given to InitiateHttpWebRequest, so one subscriber can tell
        /// concurrent requests apart.
        /// </summary>
        public delegate void ResponseReceivedEventHandler(string strResponse, int id);
        public delegate void ErrorHandler(string error, int id);

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly", Justification = "Legacy code")]
        public event ResponseReceivedEventHandler ResponseReceived;
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly", Justification = "Legacy code")]
        public event ErrorHandler ErrorOccured;


        /// <summary>
        /// Maps in-flight requests to their caller ids; an entry is added before its request starts
        /// and removed when its callback runs.
        /// </summary>
        private Dictionary<HttpWebRequest, int> requestList;
        /// <summary>
        /// Static, so the 15-second quiet period after a date/time warning spans all instances of
        /// this class.
        /// </summary>
        private static DateTimeOffset _nextDateTimeNotification;

        public ValrariaServiceRequestResponse()
        {
            requestList = new Dictionary<HttpWebRequest, int>();
        }

        /// <summary>
        /// Uses the default GET method. Errors from creating the request, such as a malformed URL,
        /// or from adding the same request twice are rethrown to the caller at once; everything
        /// after the request starts arrives through the events.
        /// </summary>
        public void InitiateHttpWebRequest(string url, int requestId)
        {
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                // Registered before the request starts so the callback always finds its id; adding
                // the same request twice throws. Callbacks of earlier requests change the list on
                // other threads, so it is only touched under its lock.
                lock (requestList)
                {
                    requestList.Add(httpWebRequest, requestId);
                }
                httpWebRequest.BeginGetResponse(jsonGetRequestStreamCallback, httpWebRequest);

            }
            catch (Exception)
            {
                throw;
            }

        }

        //Initiate Httpwebrequest method for post and delete method types
        public void InitiateHttpWebRequest(string httpUrl, string contentType, string methodType, int requestId)
        {
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(httpUrl);
                // Only the verb differs from the GET overload; nothing is written to the request
                // stream before the response is requested.
                httpWebRequest.Method = methodType;
                lock (requestList)
                {
                    requestList.Add(httpWebRequest, requestId);
                }
                httpWebRequest.BeginGetResponse(jsonGetRequestStreamCallback, httpWebRequest);
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Runs on a background thread when the response completes, which is why every event below
        /// is raised through the dispatcher.
        /// </summary>
        private void jsonGetRequestStreamCallback(IAsyncResult asynchronousResult)
        {

            var responseString = string.Empty;
            // The id stays 0 if the request is not found in the list, so error reports still carry
            // an id.
            var id = 0;
            try
            {
                var request = (HttpWebRequest)asynchronousResult.AsyncState;
                lock (requestList)
                {
                    if (requestList.ContainsKey(request))
                    {
                        requestList.TryGetValue(request, out id);
                        removeRequestFromList(request);
                    }
                }
                WebResponse webResponse;
                try
                {
                    // An HTTP error status surfaces as a WebException whose Response still holds
                    // the server body, so error replies are read and passed on like successes.
                    // With no response at all, e.Response is null, reading it throws, and the
                    // failure ends in ErrorOccured.
                    webResponse = ((HttpWebRequest)asynchronousResult.AsyncState).EndGetResponse(asynchronousResult);
                }
                catch (WebException e)
                {
                    webResponse = e.Response;
                }

                using (var httpWebStreamReader = new StreamReader(webResponse.GetResponseStream()))
                {
                    responseString = httpWebStreamReader.ReadToEnd();
                    httpWebStreamReader.Dispose();
                    httpWebStreamReader.Close();
                }

                // Read before the response is disposed, which .NET's response does not allow after.
                var contentType = webResponse.ContentType;
                webResponse.Dispose();
                webResponse.Close();

                // An empty body is reported through ErrorOccured rather than as an empty result.
                if (string.IsNullOrEmpty(responseString))
                {
                    throw new Exception("EmptyResponse from server");
                }

                // Check for "Response is not JSON"
                if (string.IsNullOrEmpty(contentType) || !contentType.StartsWith("application/", StringComparison.OrdinalIgnoreCase))
                {
                    // The user registration response is accepted whatever its content type.
                    if (!request.RequestUri.PathAndQuery.Contains("valraria.auth.registerNewUser"))
                    {
                        // For example, "application/json; charset=utf-8" passes, while "text/html"
                        // or a missing type lands here, and this message reaches ErrorOccured.
                        throw new Exception("Response is not JSON.");
                    }
                }

                // Example: a first warning at 10:00:00 sets the deadline to 10:00:15. A second
                // such body at 10:00:05 returns with no event at all, while one at 10:00:20 warns
                // again and then still raises ResponseReceived.
                if (responseString.Contains("oauth_timestamp passed"))
                {
                    if (_nextDateTimeNotification > DateTimeOffset.Now)
                    {
                        return;
                    }

                    _nextDateTimeNotification = DateTimeOffset.Now + TimeSpan.FromSeconds(15);
                    Deployment.Current.Dispatcher.BeginInvoke(() => MessageBox.Show("The current date/time of your device is incorrect for the selected time zone.\nIt must be fixed to use this application.", "Incorrect Date/Time", MessageBoxButton.OK));
                }

                Deployment.Current.Dispatcher.BeginInvoke(() => OnResponseReceived(responseString, id));
            }
            catch (Exception e)
            {
                // Only the exception's Message reaches subscribers, paired with the id found
                // earlier or 0.
                Deployment.Current.Dispatcher.BeginInvoke(() => OnErrorOccured(e.Message, id));
            }
        }

        /// <summary>
        /// With no subscribers attached, the result is silently dropped.
        /// </summary>
        protected void OnResponseReceived(string result, int id)
        {
            if (ResponseReceived != null)
            {
                ResponseReceived(result, id);
            }

        }

        protected void OnErrorOccured(string result, int id)
        {
            if (ErrorOccured != null)
            {
                ErrorOccured(result, id);
            }
        }

        /// <summary>
        /// Called only while the callback holds the list's lock.
        /// </summary>
        private void removeRequestFromList(HttpWebRequest r)
        {
            if (requestList != null)
            {
                requestList.Remove(r);
            }
        }
    }
}
