/*
 * Base class for server calls. Subclasses start a GET, a binary GET or a form POST and receive the
 * reply through whichever HandleResponseString overload they override. A GET runs on a client
 * built by Platform.getWebClient, with headers stored through AddHeader laid on top. Its
 * completion passes through ProcessGetResult, which turns errors and cancellation into OnError or
 * OnCancel plus a WebAPIResultEvent and hands XML error bodies to HandleXMLResults. A POST sends
 * PostBody through HttpWebRequest and reads the whole reply as a UTF-8 string. ServerResults is
 * cleared and FailMessage reset at the start of each request.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;
using System.Xml;
using System.Xml.Linq;


namespace Platform
{
    public delegate void WebAPIResultDelegate(WEBAPI_RESULT result);

    public enum WEBAPI_RESULT
    {
        ERROR,
        FAIL,
        CANCEL,
        SUCCESS
    }


    public abstract class WebAPIWrapper
    {
        // INTERFACE PROPERTIES AND EVENTS

        // Event that is raised when we receive results from the server
        public WebAPIResultDelegate WebAPIResultEvent;
        public XDocument ServerResults { get; protected set; }
        /// <summary>
        /// Reset to empty at each request by ResetError, and set to the network-unavailable text
        /// when no client can be created.
        /// </summary>
        public string FailMessage { get; protected set; }

        // INTERFACE METHODS

        private List<KeyValuePair<string, string>> Headers = new List<KeyValuePair<string,string>>();

        protected WebAPIWrapper() { }

        /// <summary>
        /// Disposes the last web client when the wrapper is finalised.
        /// </summary>
        ~WebAPIWrapper()
        {
            if (MyWebClient != null)
            {
                MyWebClient.Dispose();
                MyWebClient = null;
            }
        }

        // Handles the XML data received from the server
        protected abstract void HandleXMLResults(XDocument Results);

        protected virtual void HandleResponseString(String ResponseString)
        { }

        protected virtual void HandleResponseString(Stream ResponseStream)
        { }

        // Reset all variables related to server errors
        protected virtual void ResetError()
        {
            FailMessage = String.Empty;
        }

        // Called when the server request is canceled
        protected abstract void OnCancel();

        // Called when there is an error contacting the server
        protected abstract void OnError();

        // Called when we receive a failure response from the server
        protected abstract void OnFail();

        // Called when we receive a successful response from the server
        protected abstract void OnSuccess(XDocument Result);

        protected void AddHeader(string key, string value)
        {
            // Headers stored here persist for every later GET and are applied after Platform's
            // default headers, so a matching key overrides the default; e.g. adding
            // X_MIROVIA_MODEL replaces "SIM". If the same key is added twice, the later value
            // wins.
            Headers.Add(new KeyValuePair<string, string>(key, value));
        }

        // Cancel the current request to the server
        public void CancelRequest()
        {
            // Cancelling makes a pending GET complete as cancelled, which ProcessGetResult reports
            // through OnCancel and the CANCEL result. POST requests do not use MyWebClient and are
            // unaffected.
            if (MyWebClient != null)
                MyWebClient.CancelAsync();
        }

        // Send an HTTP Get to the server
        protected void SubmitGet(string parameters, string url)
        {
            if (InitGet() == false) return;

            // The address is plain concatenation, so parameters must carry their own separators,
            // e.g. a base ending in the path and parameters starting with "?".
            String TotalAddress = url + parameters;
            // Each request gets a new client from InitGet, so this handler is attached once per
            // client.
            MyWebClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(MyWebClient_DownloadStringCompleted);
            MyWebClient.DownloadStringAsync(new Uri(TotalAddress));
        }

        protected void SubmitGetBinary(string parameters, string url)
        {
            if (InitGet() == false) return;

            String TotalAddress = url + parameters;
            MyWebClient.OpenReadCompleted += new OpenReadCompletedEventHandler(MyWebClient_OpenReadCompleted);
            MyWebClient.OpenReadAsync(new Uri(TotalAddress));
        }

        /// <summary>
        /// Prepares a fresh client for a GET. When none can be created, it returns false after
        /// reporting through OnFail, and no WebAPIResultEvent is raised in that case.
        /// </summary>
        bool InitGet()
        {
            ResetError();
            ServerResults = null;

            // Cancel any current requests
            if (MyWebClient != null)
            {
                // Any request still running on the previous client is cancelled and that client
                // disposed before the next one is made.
                MyWebClient.CancelAsync();
                MyWebClient.Dispose();
                MyWebClient = null;
            }

            MyWebClient = Platform.getWebClient();

            if (MyWebClient == null)
            {
                FailMessage = PropertiesManager.GetProperty("NetworkUnavailableAlertText") as string;
                OnFail();
                return false;
            }

            foreach (KeyValuePair<string, string> keyvalue in Headers)
            {
                MyWebClient.Headers[keyvalue.Key] = keyvalue.Value;
            }

            return true;
        }

        // Send an HTTP Post to the server
        protected void SubmitPost(string url)
        {
            ResetError();
            ServerResults = null;

            // PostBody must be set before calling, because GetRequestStreamCallback encodes it as
            // UTF-8 and writes it as the body. The url must be absolute, or the Uri constructor
            // throws.
            HttpWebRequest Request = WebRequest.Create(new Uri(url, UriKind.Absolute)) as HttpWebRequest;

            // Set up the request data
            Request.Method = "POST";
            Request.ContentType = "application/x-www-form-urlencoded";

            try
            {
                // Only a WebException from starting the request becomes an ERROR result here;
                // later failures are handled in the callbacks.
                Request.BeginGetRequestStream(new AsyncCallback(GetRequestStreamCallback), Request);
            }
            catch (System.Net.WebException)
            {
                OnError();
                if( WebAPIResultEvent != null)
                    WebAPIResultEvent( WEBAPI_RESULT.ERROR );
            }
        }

        // INTERNAL METHODS

        void MyWebClient_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            // ProcessGetResult must run first, because reading e.Result after a failed or
            // cancelled call throws. The result is touched only once that check has returned true.
            if (ProcessGetResult(e) == false) return;

            if (e.Result == null)
            {
                OnError();
                if (WebAPIResultEvent != null)
                    WebAPIResultEvent(WEBAPI_RESULT.ERROR);

                return;
            }

            // The response stream goes to the subclass, and this method does not close it.
            HandleResponseString(e.Result);
        }

        // Called when a result is received from a Download* call
        void MyWebClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // As with the binary read, e.Result is read only after the error and cancel checks
            // have passed.
            if (ProcessGetResult(e) == false) return;

            if (e.Result == null)
            {
                OnError();
                if (WebAPIResultEvent != null)
                    WebAPIResultEvent(WEBAPI_RESULT.ERROR);
                
                return;
            }
            HandleResponseString(e.Result);
        }

        bool ProcessGetResult(AsyncCompletedEventArgs e)
        {
            Called = true;
            // Check for errors
            if (e.Error != null)
            {
                // The exact type test means only a plain WebException has its response body
                // examined; any other error becomes ERROR.
                if (e.Error.GetType() == typeof(WebException))
                {
                    string result;
                    //if we got a error from the server
                    using (System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)((WebException)(e.Error)).Response)
                    {
                        if (response == null)
                        {
                            OnError();
                            if (WebAPIResultEvent != null)
                                WebAPIResultEvent(WEBAPI_RESULT.ERROR);
                            return false;
                        }

                        using (Stream streamResponse = response.GetResponseStream())
                        using (StreamReader streamRead = new StreamReader(streamResponse, System.Text.Encoding.GetEncoding("utf-8")))
                        {
                            //read the error response
                            result = streamRead.ReadToEnd();
                        }
                    }

                    XDocument doc;
                    try
                    {
                        // The error body is parsed as XML and handed to HandleXMLResults, while a
                        // body that is not XML becomes ERROR. No result event is raised here for a
                        // parsed error body, and returning false stops the completion handler
                        // either way.
                        doc = XDocument.Parse(result);
                    }
                    catch (XmlException)
                    {
                        OnError();
                        if (WebAPIResultEvent != null)
                            WebAPIResultEvent(WEBAPI_RESULT.ERROR);
                        return false;
                    }

                    HandleXMLResults(doc);
                    return false;
                }
                else // if we got a error from the platform layer, we should not reach here, but just in case 
                {
                    OnError();
                    if (WebAPIResultEvent != null)
                        WebAPIResultEvent(WEBAPI_RESULT.ERROR);
                    return false;
                }
            }

            // Check if the network request was canceled
            if (e.Cancelled)
            {
                OnCancel();
                if (WebAPIResultEvent != null)
                    WebAPIResultEvent(WEBAPI_RESULT.CANCEL);
                return false;
            }

            return true;
        }


        // Called when the GetRequestStream finishes
        private void GetRequestStreamCallback(IAsyncResult asynchronousResult)
        {
            Stream PostStream = null;
            // AsyncState is the request that SubmitPost passed to BeginGetRequestStream.
            HttpWebRequest Request = (HttpWebRequest)asynchronousResult.AsyncState;

            try
            {
                // End the stream request operation
                PostStream = Request.EndGetRequestStream(asynchronousResult);
                byte[] PostBytes = UTF8Encoding.UTF8.GetBytes(PostBody);
                PostStream.Write(PostBytes, 0, PostBytes.Length);
                PostStream.Close();
                // Nulled after closing, so the catch block does not close the stream a second
                // time.
                PostStream = null;

                Request.BeginGetResponse(new AsyncCallback(GetResponseCallback), Request);
            }
            catch (WebException)
            {
                // A WebException while opening or writing the body closes any stream still open
                // and reports ERROR.
                if (PostStream != null)
                    PostStream.Close();
                OnError();
                if (WebAPIResultEvent != null)
                    WebAPIResultEvent(WEBAPI_RESULT.ERROR);
                return;
            }
        }

        // Called when the BeginGetResponse completes
        private void GetResponseCallback(IAsyncResult asynchronousResult)
        {
            HttpWebRequest Request = (HttpWebRequest)asynchronousResult.AsyncState;
            HttpWebResponse Response;
            try
            {
                Response = (HttpWebResponse)Request.EndGetResponse(asynchronousResult);
            }
            catch (WebException wresp)
            {
                // An HTTP error status arrives as a WebException that still carries the server's
                // response, so its body is read and handled like a success. Only a failure with no
                // response reports ERROR.
                Response = (HttpWebResponse)wresp.Response;
            }

            if (Response == null)
            {
                OnError();
                if (WebAPIResultEvent != null)
                    WebAPIResultEvent(WEBAPI_RESULT.ERROR);
                return;
            }
            
            // Begin reading the response data
            Stream ResponseStream = Response.GetResponseStream();
            // The body is read in full as UTF-8, the streams and the response are closed, and only
            // then is the text handed to HandleResponseString on the thread that ran this
            // callback.
            StreamReader StreamRead = new StreamReader(ResponseStream, System.Text.Encoding.GetEncoding("utf-8"));
            string ResponseString = StreamRead.ReadToEnd();
            ResponseStream.Close();
            StreamRead.Close();
            Response.Close();
            HandleResponseString(ResponseString);
        }

        // INTERNAL VARIABLES

        protected MiroviaWebClient MyWebClient;
        // Info about the post that was sent
        protected string PostBody;
        /// <summary>
        /// Set by ProcessGetResult whenever a GET completes, whatever the outcome; nothing in this
        /// class clears it.
        /// </summary>
        internal bool Called;

    }
}
