/*
 * Posts one event's query string to the collection server and records the outcome on the event.
 * SubmitEventToDCAPI builds a POST request and hands it to GetPostResponse. That extension turns
 * the two-stage asynchronous request-stream and response calls into one blocking call by waiting
 * on an AutoResetEvent that the callbacks set. Timeouts and stream-stage failures come back as
 * distinct exceptions, which SubmitEventToDCAPI maps to string codes in the event's ResponseCode
 * instead of a return value.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Browser;
using System.Text;
using Cysarex.Mobile.Analytics.Events;
using Cysarex.Mobile.Analytics.QueueProcessing;
using Cysarex.Mobile.Analytics.Utils;

namespace Cysarex.Mobile.Analytics.QueueProcessing
{
    public static class WTSynchronousGetResponse
    {

        /// <summary>
        /// timeout is in milliseconds, and null waits without limit. The method returns null when
        /// the response stage fails, throws WTNETTimeoutException when the wait runs out and throws
        /// WTNETConnectionException when the request-stream stage fails.
        /// </summary>
        public static HttpWebResponse GetPostResponse(this HttpWebRequest request, string data, int? timeout) {
            if (request == null)
                throw new ArgumentNullException("request");

            // The calling thread blocks on the wait handle until a callback runs, so a call from
            // the UI dispatcher thread is refused.
            if (System.Windows.Deployment.Current.Dispatcher.CheckAccess())
                throw new InvalidOperationException("Invoking this method on the UI thread is forbidden.");

            // Starts unsignaled; the callbacks call Set when the response stage finishes or the
            // stream stage throws, which releases WaitOne.
            System.Threading.AutoResetEvent waitHandle = new System.Threading.AutoResetEvent(false);
            HttpWebResponse response = null;
            Exception exception = null;
            System.IO.Stream postStream = null;
            IAsyncResult asyncResult = null;

            // First stage: obtains the request stream, writes the UTF-8 body and closes it, then
            // starts the response stage from inside this callback.
            AsyncCallback streamCallback = delegate(IAsyncResult ar) {
                try {
                    postStream = request.EndGetRequestStream(ar);
                    byte[] dataBytes = System.Text.Encoding.UTF8.GetBytes(data);
                    postStream.Write(dataBytes, 0, data.Length);
                    postStream.Close();

                    // Second stage: stores the response if one arrives. Any failure leaves
                    // response null, and finally signals the waiting thread in every case.
                    AsyncCallback responseCallback = delegate(IAsyncResult ar2) {
                        try {
                            response = ((HttpWebResponse)(request.EndGetResponse(ar2)));
                        }
                        catch (System.Threading.ThreadAbortException) {
                            WTLogger.d("ThreadAbortException: Most likly the user quit the applicaiton in the middle of our responseCallback lambda call.");
                        }
                        catch (Exception) {
                            // I don't care if the stream closed or got aborted in some way after we tryed to get a response,
                            // its curtains for me then, so step to the next call now.
                        }
                        finally {
                            waitHandle.Set();
                        }
                    };
                    asyncResult = request.BeginGetResponse(responseCallback, null);
                }
                catch (System.Threading.ThreadAbortException) {
                    WTLogger.d("ThreadAbortException: Most likly the user quit the applicaiton in the middle of our streamCallback lambda call.");
                }
                catch (Exception e) {
                    // A failure before the response stage is kept so the waiting thread can turn
                    // it into WTNETConnectionException.
                    exception = e;
                    waitHandle.Set();
                }
            };

            request.BeginGetRequestStream(streamCallback, null);

            if (asyncResult != null && asyncResult.CompletedSynchronously)
                return response;


            // WaitOne(-1) waits indefinitely, so a null timeout never raises the timeout
            // exception.
            if (!waitHandle.WaitOne(timeout != null ? (int) timeout : -1))

                throw new WTNETTimeoutException("No response received in time.");

            if (exception != null)
                throw new WTNETConnectionException("Error opening a connection");

            if (response != null)
            {
                // The body is read for the log only while a debugger is attached, and that read
                // takes it from the response stream before the response is returned.
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    WTLogger.d("Response done: code = " + response.StatusCode + ", response = "
                               + readStream(response));
                }
                else
                {
                    WTLogger.d("Response code is null ");
                }
            }

            return response;
        }

        /// <summary>
        /// Returns the body text, or "No response body" when the response is null, the stream
        /// cannot be read, reading throws or the body is empty.
        /// </summary>
        private static string readStream(HttpWebResponse response)
        {
            string responseText = null;
            if (response != null)
            {
                using (var responseStream = response.GetResponseStream())
                {
                    if (responseStream.CanRead)
                    {
                        try
                        {
                            System.IO.StreamReader streamReader = new System.IO.StreamReader(responseStream);
                            responseText = streamReader.ReadToEnd();
                        }
                        catch
                        {
                            responseText = null;
                        }
                    }
                }
            }
            if (string.IsNullOrEmpty(responseText))
                responseText = "No response body";
            return responseText;
        }
    }

    public class WTTransmitTask
    {
        //WT constants to indicate result failure reasons.  
        //Other constant values returned may be numerics and come from the remote DC API system
        public const string NETWORK_CONN_TIMEOUT       = "WTConnTimeout";
        public const string NETWORK_CONN_HOSTNOTREACHED= "WTNetHostNotReached";
        public const string RESPONSE_CODE_NOT_SET      = "WTRcNotSet";
        /// <summary>
        /// RESPONSE_OK is set only for an HTTP 200 response; the other WT codes record how a post
        /// ended without one.
        /// </summary>
        public const string RESPONSE_OK                = "WTRcOK";
        public const string NETWORK_UNKNOWN_ERROR      = "WTNetErrorUnknown";

        private WTEvent _evt;
        private WTDCConfig _config;
        
        public WTTransmitTask(WTEvent evt, WTDCConfig config) {
            _evt = evt;
            _config = config;

            // registeredURIs is static, so each distinct wt_dc_url is registered with the client
            // HTTP stack once per process, however many tasks are created.
            if (!registeredURIs.ContainsKey(_config.wt_dc_url)) {
                registeredURIs.Add(_config.wt_dc_url, true);
              WebRequest.RegisterPrefix(_config.wt_dc_url, WebRequestCreator.ClientHttp);
            }
        }
        
        protected readonly object padlock = new object();
        
        public object SyncRoot {
            get {
                return padlock;
            }
        }

        /// <summary>
        /// A null response gives RESPONSE_CODE_NOT_SET and status 200 gives RESPONSE_OK. A timeout
        /// gives NETWORK_CONN_TIMEOUT, a stream-stage failure NETWORK_CONN_HOSTNOTREACHED and any
        /// other exception NETWORK_UNKNOWN_ERROR. A non-200 response or a thread abort leaves
        /// ResponseCode as it was.
        /// </summary>
        public void SubmitEventToDCAPI() {
          if (_evt == null) {
              WTLogger.e("WTTransmitTask: handed a null WTEvent obj (NOOP).");
              return;
          }
          
            string dataString = _evt.GetQueryString();

            WTLogger.i("URI: " + _config.dcsDcURI);
            WTLogger.i("Encoded Data: " + dataString);                     
          
          Uri cysarexDataCommandUri = new Uri(_config.dcsDcURI);
          // Posts to dcsDcURI rather than wt_dc_url, with a form-urlencoded body taken from the
          // event's query string.
          HttpWebRequest cysaRexServerRequest = (HttpWebRequest) WebRequestCreator.ClientHttp.Create(cysarexDataCommandUri);

            cysaRexServerRequest.Method = "POST";
            cysaRexServerRequest.UserAgent = _config.UserAgent;
            cysaRexServerRequest.ContentType = "application/x-www-form-urlencoded";

          try {
              // The config timeout goes through SecondsToMilliSecondsAsInt because GetPostResponse
              // waits in milliseconds; the using block disposes any response that comes back.
              using (HttpWebResponse cysaRexServerResponse = WTSynchronousGetResponse.GetPostResponse( 
                cysaRexServerRequest, 
                dataString, 
                WTTimeHelper.SecondsToMilliSecondsAsInt(_config.wt_dc_response_timeout))) {
                
                if (cysaRexServerResponse == null) {
                  /*
                   * Because we are SendAndForget, we can't trigger from a return statement so let the caller know with Recipe pattern
                   */
                  _evt.ResponseCode = RESPONSE_CODE_NOT_SET;	                  
                }
                else if (cysaRexServerResponse.StatusCode == HttpStatusCode.OK) {
                  _evt.ResponseCode = RESPONSE_OK;
                }
              }
            }
            catch (WTNETTimeoutException) {
                // no response to wait for, so nothing to dispose of here as a resource
                WTLogger.d("TimeoutHandled: We were unable to complete the HTTP post to the DC API server before the timeout period expired."); 
                /*
               * Because we are SendAndForget, we can't trigger from a return statement so let the caller know with Recipe pattern
               */
                _evt.ResponseCode =  NETWORK_CONN_TIMEOUT;
            }
            catch (WTNETConnectionException) {
                // Check that the configuration value wt_dc_url is correct and insure that your DC Api server is operating correctly.
                WTLogger.d("WTNETConnectionException: Check that the configuration value wt_dc_url is correct and insure that your DC Api server is operating correctly.");
                _evt.ResponseCode =  NETWORK_CONN_HOSTNOTREACHED;
            }
            catch (System.Threading.ThreadAbortException) {
                WTLogger.d("ThreadAbortException: Most likly the user quit the applicaiton in the middle of our HTTP post.");
                // Don't care if the thread Aborts in the middle of our call because the application was quit, supress this because we
                // will send the message again on our next lifetime load.
            }
            catch (Exception e) {
                WTLogger.e("Unknown Exception catch", e);
              _evt.ResponseCode = NETWORK_UNKNOWN_ERROR;
            }
        }
        /// <summary>
        /// Shared by all instances; keys are the URLs already passed to WebRequest.RegisterPrefix.
        /// </summary>
        private static Dictionary<string, bool> registeredURIs = new Dictionary<string, bool>();
    }
}
