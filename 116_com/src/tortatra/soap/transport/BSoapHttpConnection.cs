/*
 * Sends one SOAP request over HTTP and returns the reply asynchronously through a callback. The
 * constructor builds the request and, when there is body text, sets it to POST with an XML content
 * type. SendRequest applies the headers and starts getting the request stream.
 * GetRequestStreamCallback writes the body and starts the response read. ReceiveResponseCallback
 * reads the reply and invokes the callback with either the text or an exception. A separate static
 * helper fetches raw bytes synchronously through BConnectionFactory.
 */
namespace com.tortatra.soap.transport {
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Net;

	using Microsoft.Phone.Net.NetworkInformation;

	using com.tortatra.basis;
	using com.tortatra.http;
    using com.tortatra.app;

	public class BSoapHttpConnection {
        private const string TAG = "BSoapHttpConnection - ";

		/// <summary>
		/// Static, so it holds the status of the most recent successful response from any instance;
		/// it starts as NotFound and is not reset per request.
		/// </summary>
		public static HttpStatusCode _statusCode = HttpStatusCode.NotFound;
		private String _soapURL;
		private String _postData;
		private String _responseData;
		/// <summary>
		/// Receives the response text with a null exception on success, or null text with the
		/// exception on failure.
		/// </summary>
		private Action<String, Exception> _onResponseGot;
        private Dictionary<string, string> _headers;
        private HttpWebRequest _request;


        public BSoapHttpConnection(String aSoapUrl, String aPostData, Action<String, Exception> aResponseGot, Dictionary<string, string> aHeaders)
        {
			_soapURL = aSoapUrl;
			_postData = aPostData;
			_onResponseGot = aResponseGot;
			if (aHeaders != null)
			{
				_headers = aHeaders;
			}

			_request = (HttpWebRequest)HttpWebRequest.Create(aSoapUrl);

			// Prefers the cellular network for this request, a Windows Phone extension on
			// HttpWebRequest.
			_request.SetNetworkPreference(NetworkSelectionCharacteristics.Cellular);


            // With empty post data, Method keeps its GET default; SendRequest then sets headers
            // without sending anything, so the callback is not invoked.
            if (aPostData.Length > 0)
                {
				_request.Method = "POST";
                _request.ContentType = "text/xml;charset=UTF-8";
			}
		}


		public void SendRequest()
		{
			if (_headers != null)
			{
				// Each header value is assigned by key, replacing any value already set under that
				// name.
				foreach (var key in _headers.Keys)
				{
                    _request.Headers[key] = _headers[key];

				}
				
			}


            if (_request.Method.Equals("POST"))
            {
                // UserAgent and Accept are set before BeginGetRequestStream.
				_request.UserAgent = "AAB Client";
				_request.Accept = "*/*";
                // Starts the asynchronous chain; control continues later in
                // GetRequestStreamCallback.
                _request.BeginGetRequestStream(new AsyncCallback(GetRequestStreamCallback), null);

			}

		}


        // this is only to load normal http link from web and get data as byte[]
        public static byte[] getAsBytes(Context aContext, string url, ITransportParams a_Params, byte[] a_PostData){
			// Runs synchronously through a connection from BConnectionFactory and returns its
			// Result; a BHttpException from sendRequest is rethrown to the caller.
			byte[] resData = null;
			// create connection
			BHttpConnection loConn = BConnectionFactory.createConnection (aContext, null, a_Params);
			// send request
			try{
				loConn.sendRequest (url, a_PostData);
			}catch (BHttpException e) {
				   throw e;
			}
			resData = loConn.Result;
			// return result
			return resData;
		}




		private void GetRequestStreamCallback(IAsyncResult asynchronousResult) {
			Stream postStream = null;

			// Obtaining and writing the request stream and starting the response read are
			// guarded here.
			try
			{
				// A failure while obtaining or writing the stream, or while starting the response,
				// is reported as null text with the exception, and no response read begins.
				postStream = _request.EndGetRequestStream(asynchronousResult);

				using (StreamWriter sw = new StreamWriter(postStream))
				{
					// StreamWriter encodes the body as UTF-8, matching the charset in the content
					// type; disposing it also closes the request stream.
					sw.Write(_postData);
				}

				_request.BeginGetResponse(new AsyncCallback(ReceiveResponseCallback), null);
			}
			catch (WebException e)
			{
                Log.e(TAG + "GetRequestStreamCallback WebException " + e.Message); 
				_onResponseGot(null, e);
			}
			catch (Exception e)
			{
				Log.e(TAG + "GetRequestStreamCallback Exception " + e.Message);
				_onResponseGot(null, e);
			}
			finally
			{
				if (postStream != null)
				{
					postStream.Close();
				}

			}
		}


		private void ReceiveResponseCallback(IAsyncResult asynchronousResult) {
			HttpWebResponse response = null;
			
			try
			{
				response = (HttpWebResponse)_request.EndGetResponse(asynchronousResult);
				// Recorded before the body is read, so it reflects this response even if reading
				// later fails.
				_statusCode = response.StatusCode;
				// Get the Stream object from the response.
				using (Stream streamResponse = response.GetResponseStream())
				using (StreamReader streamRead = new StreamReader(streamResponse))
				{

					_responseData = streamRead.ReadToEnd();

					response.Close();
                    
					// The callback runs inside the try, so an exception it throws is caught below
					// and reported through the callback again with null text.
					_onResponseGot(_responseData, null);

				
				}	
			}
			catch (WebException e)
			{
                Log.e(TAG + "ReceiveResponseCallback WebException " + e.Message); 
				HttpWebResponse errorResponse = (HttpWebResponse)e.Response;
				if (errorResponse != null)
				{
					// SOAP 1.1 returns faults with status 500, so that body is passed as normal
					// response text with no exception, and the caller detects the fault, for
					// example with SoapParser.IsFaultResponse.
					if (errorResponse.StatusCode == HttpStatusCode.InternalServerError)
					{
						if (BAppConfig.DEBUG)
							Log.d("BSoapHttpConnection::Received error Internal server error");
						// Handle Soap Fault exception
						var reader = new StreamReader(errorResponse.GetResponseStream());
						var faultResponse = reader.ReadToEnd();
						_onResponseGot(faultResponse, null);
					}
					else {
						_onResponseGot(null, e);
					}
				}
				else {
					// A failure with no response at all, such as a connection error, is reported
					// as null text with the exception.
					_onResponseGot(null, e);
				}
			}
			catch (ProtocolViolationException e) {
                Log.e(TAG + "ReceiveResponseCallback ProtocolViolationException " + e.Message); 
				_onResponseGot(null, e);
			}
			catch (ObjectDisposedException e){
                Log.e(TAG + "ReceiveResponseCallback ObjectDisposedException " + e.Message); 
				_onResponseGot(null, e);
			}
			catch (Exception e) {
                Log.e(TAG + "ReceiveResponseCallback Exception " + e.Message); 
				_onResponseGot(null, e);
			}
			finally
			{
				if (response != null)
				{
					response.Close();
				}
			}
		}

	}
}
