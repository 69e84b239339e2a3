using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net;

#if WINDOWS_PHONE
using Microsoft.Phone.Net.NetworkInformation;
#endif

using com.tortatra.basis;
using com.tortatra.app;
using com.tortatra.service.impl;
using com.tortatra.tools;
using com.tortatra.utils;

namespace com.tortatra.http
{
    public class BHttpConnection : BAbstractHttpConnection, IDisposable
    {

        private const string TAG = "BHttpConnection - ";

        private const string REDIRECT_HEADER = "Location";

        private const int READ_STREAM_OPERATION_MAX_SIZE = 102400;

        public static Dictionary<string, string> headers;

        byte[] _response;
        byte[] _error;
        int _packetCounter;

        protected internal HttpWebRequest _HttpWebRequest;
        protected internal RequestState _RequestState;


        protected internal override Object Request
        {
            get { return _HttpWebRequest; }
        }

        public override byte[] Result
        {
            get { return _response; }
        }

        private int NextPacketCounter
        {
            get
            {
                int n = PreferenceManager.getInt(_context, IPreferenceManager.PREFS_SRV_NAME, "httppacketcounter", 1);
                PreferenceManager.setInt(_context, IPreferenceManager.PREFS_SRV_NAME, "httppacketcounter", n + 1);
                return n;
            }
        }

        /**
	     * Construct a BHttpConnection
	     * Please call connect before sending data 
	     * 
	     * @param aContext the execution context
	     * @param a_Buffer the buffer to send to the server
	     * @param a_HttpParams the HTTP Params
	     */
        public BHttpConnection(Context aContext, byte[] a_Buffer, ITransportParams a_HttpParams) : base(aContext, a_HttpParams)
        {
            this._response = a_Buffer;
        }

        ~BHttpConnection()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _response = null;
                _error = null;
                _HttpWebRequest = null;
            }

            if (_RequestState != null)
            {
                _RequestState.Dispose();
                _RequestState = null;
            }
        }

        public override void initConnection()
        {
            base.initConnection();
            this._RequestState = new RequestState();
            this._RequestState.responseData = this._response;
            headers = new Dictionary<string, string>();
        }

        protected internal override void closeHttpConnection()
        {
            if (_HttpWebRequest != null)
            {
                _HttpWebRequest.Abort();

                if (_RequestState != null)
                {
                    if (_RequestState.allDone != null)
                    {
                        _RequestState.allDone.Set();
                    }

                    if (_RequestState.readDone != null)
                    {
                        _RequestState.readDone.Set();
                    }
                }
            }
        }

        protected internal override void addHTTPHeaderField(string a_Name, string a_Value)
        {
            if (!headers.ContainsKey(a_Name))
            {
                headers.Add(a_Name, a_Value);
            }
            else
            {
                headers[a_Name] = a_Value;
            }
        }

        public static void removeAllCookies(Context aContext)
        {
            new BCookiesManager().removeAllCookies(aContext, null);
        }

        protected internal override int send(string a_Url, byte[] a_Data, bool a_ReadResponse)
        {
            int dataLen = 0;

            try
            {
                if (_stop)
                {
                    return 0;
                }

                if (a_Data != null)
                {
                    dataLen = a_Data.Length;
                }

                if (BAppConfig.LOG_HTTP_PACKETS)
                {
                    try
                    {
                        if (a_Data != null)
                        {
                            _packetCounter = NextPacketCounter;
                            logPacket(true, a_Data.Length, a_Data);
                        }
                    }
                    catch (Exception e)
                    {
                        if (BAppConfig.DEBUG)
                        {
                            Log.debug("send exception loging frame = ", e.Message + " " + e.StackTrace);
                        }
                    }
                }

                _RequestState.requestData = a_Data;

                _HttpWebRequest = WebRequest.CreateHttp(a_Url);

                switch (_httpParams.getTransportMode())
                {
                    case 1:
#if WINDOWS_PHONE
                        _HttpWebRequest.SetNetworkRequirement(NetworkSelectionCharacteristics.NonCellular);
#endif
                        break;
                    case 2:
#if WINDOWS_PHONE
                        _HttpWebRequest.SetNetworkRequirement(NetworkSelectionCharacteristics.Cellular); 
#endif
                        break;
                }

                _RequestState.request = _HttpWebRequest;

                if (_httpParams != null && _httpParams.ForcePUT)
                {
                    _HttpWebRequest.Method = "PUT";
                }
                else if ((dataLen > 0) || (_httpParams != null && _httpParams.ForcePOST))
                {
                    _HttpWebRequest.Method = "POST";
                }
                else
                {
                    _HttpWebRequest.Method = "GET";
                }

                if (_HttpWebRequest.CookieContainer == null)
                {
                    _HttpWebRequest.CookieContainer = new CookieContainer();
                }

                if (_HttpWebRequest.Method.CompareTo("GET") == 0)
                {
                    // for Get method, content length is usually set in header
                    HTTPHeaderFields = dataLen;
                }

                foreach (KeyValuePair<string, string> headerItem in headers)
                {
                    try
                    {
                        // Content-Type should not be setted into header
                        if (String.Compare(headerItem.Key, HTTP_HEADER_FIELD_CONTENT_TYPE) != 0)
                        {
                            _HttpWebRequest.Headers[headerItem.Key] = headerItem.Value;
                        }
                    }
                    catch (Exception)
                    {
                        Log.e("PHONEBACKUP_SRV", TAG + " Can not set header : " + headerItem.Key);
                    }
                }

                if (_HttpWebRequest.Method.CompareTo("GET") == 0)
                {
                    _HttpWebRequest.BeginGetResponse(new AsyncCallback(ReceiveResponseCallback), _RequestState);
                }
                else
                {
                    if (a_Data != null)
                    {
                        _HttpWebRequest.ContentLength = a_Data.Length;
                    }
                    
                    string contentType = null;
                    if (headers.TryGetValue(HTTP_HEADER_FIELD_CONTENT_TYPE, out contentType))
                    {
                        _HttpWebRequest.ContentType = contentType;
                    }

                    _HttpWebRequest.BeginGetRequestStream(new AsyncCallback(GetRequestStreamCallback), _RequestState);
                }

                _RequestState.allDone.WaitOne();
                _RequestState.allDone.Reset();

                _RequestState.requestData = null;

                if (_RequestState.response == null)
                {
                    throw new BHttpException(16, _RequestState.exceptionError);
                }

                HttpStatusCode statusCode = _RequestState.response.StatusCode;

                string statusDescription = _RequestState.response.StatusDescription;

                if (BAppConfig.DEBUG)
                {
                    Log.d("PHONEBACKUP_SRV", TAG + "send() - status code: " + statusCode + "  - status description : " + statusDescription);
                }

                if (_httpParams != null)
                {
                    _httpParams.setupResponse(Context, _RequestState.response, Convert.ToInt32(statusCode));
                }

                if ((statusCode < HttpStatusCode.OK) || (statusCode >= HttpStatusCode.Ambiguous))
                { // Error case
                    if (
                            (statusCode == HttpStatusCode.RedirectKeepVerb) ||
                            (statusCode == HttpStatusCode.Moved) ||
                            (statusCode == HttpStatusCode.MovedPermanently)
                        )
                    {
                        throw new HttpRedirectException(24, "");
                    }
                    else if (statusCode == HttpStatusCode.Unauthorized)
                    {
                        throw new BHttpException(25, (int)statusCode, "Bad credentials (401)", statusDescription);
                    }
                    else if (statusCode == HttpStatusCode.Forbidden)
                    {
                        throw new BHttpException(26, "Forbidden (403)");
                    }
                    else if (statusCode == (HttpStatusCode)412) // HTTP code 412
                    {
                        throw new BHttpException(29, "PRECONDITION_FAILED (412)");
                    }
                    else if ((statusCode == HttpStatusCode.InternalServerError) ||
                             (statusCode == HttpStatusCode.BadGateway) ||
                             (statusCode == HttpStatusCode.ServiceUnavailable) ||
                             (statusCode == HttpStatusCode.GatewayTimeout))
                    {
                        throw new BHttpException(27, (int)statusCode, "Forbidden (500, 502, 503, 504), content=" + statusDescription);
                    }
                    else
                    {
                        throw new BHttpException(16, (int)statusCode, "Commnunication error: " + statusCode + ", content=" + statusDescription);
                    }
                }
                else
                {
                    onRequestSuccess();
                }
            }
            catch (BHttpException e)
            {
                Log.e("PHONEBACKUP_SRV", TAG + "send() - BHttpException ");
                throw e;
            }
            catch (WebException exp)
            {
                Log.e("PHONEBACKUP_SRV", TAG + "send() - WebException ");
                BSyncDBLogger.error(exp);
                throw new BHttpException(16, exp.Message);
            }
            catch (Exception e3)
            {            	
            	Log.e("PHONEBACKUP_SRV", TAG + "send() - Exception ");
                BSyncDBLogger.error(e3);
                throw new BHttpException(16, e3.Message);
            }

            finally
            {
                if (_RequestState.response != null)
                {
                    _RequestState.response.Close();
                    _RequestState.response.Dispose();
                    _RequestState.response = null;
                }

                if (_RequestState.streamResponse != null)
                {
                    _RequestState.streamResponse.Close();
                    _RequestState.streamResponse.Dispose();
                    _RequestState.streamResponse = null;
                }
            }

            int rc = _RequestState.responseDataOffset;

            if (BAppConfig.DEBUG)
            {
                Log.d("PHONEBACKUP_SRV", TAG + "send() - responseDataOffset :  " + rc);
            }

            _RequestState.responseDataOffset = 0;
            _sizeSent += dataLen;
            _sizeReceived += rc;

            if ((BAppConfig.LOG_HTTP_PACKETS) && (rc > 0))
            {
                logPacket(false, rc, _RequestState.responseData);
            }

            return rc;
        }


        protected internal override byte[] getReadableBuffer(bool a_bNoError)
        {
            if (a_bNoError == false)
            {
                return null;
            }

            return _response;
        }

        protected internal override void setWritableBuffer(bool a_bNoError, byte[] buffer)
        {
            if (a_bNoError == true)
            {
                _response = buffer;
            }
            else
            {
                _error = buffer;
            }
        }

        private static void ReceiveResponseCallback(IAsyncResult asynchronousResult)
        {
            RequestState rs = (RequestState)asynchronousResult.AsyncState;
            HttpWebRequest request = rs.request;

            if (asynchronousResult.IsCompleted)
            {

                try
                {
                    rs.response = (HttpWebResponse)request.EndGetResponse(asynchronousResult);

                    if (BAppConfig.DEBUG)
                    {
                        Log.d("PHONEBACKUP_SRV", TAG + "ReceiveResponseCallback StatusCode = " + rs.response.StatusCode);
                    }

                    HttpStatusCode statusCode = rs.response.StatusCode;

                    if ((statusCode >= HttpStatusCode.OK) && (statusCode < HttpStatusCode.Ambiguous))
                    {
                        Stream streamResponse = rs.response.GetResponseStream();
                        rs.streamResponse = streamResponse;
                        rs.responseDataOffset = 0;
                        int readLen = 0;

                        if (rs.responseData != null)
                        {
                            readLen = rs.responseData.Length;

                            if( readLen > READ_STREAM_OPERATION_MAX_SIZE )
                            {
                                readLen = READ_STREAM_OPERATION_MAX_SIZE;
                            }

                            streamResponse.BeginRead(rs.responseData, 0, readLen, new AsyncCallback(ReadCallBack), rs);

                            rs.readDone.WaitOne();
                            rs.readDone.Reset();
                        }
                    }

                    rs.response.Close();

                }
                catch (WebException e)
                {
                    Log.e("PHONEBACKUP_SRV", TAG + "ReceiveResponseCallback - WebException  = " + e);

                    if ((e.Response != null) && (e.Response is HttpWebResponse))
                    {
                        rs.response = (HttpWebResponse)e.Response;
                    }
                    else
                    {
                        rs.response = null;
                    }

                    rs.exceptionError = e.Message;
                }
                catch (Exception e)
                {
                    Log.e("PHONEBACKUP_SRV", TAG + "ReceiveResponseCallback - Exception  = " + e);
                    rs.exceptionError = e.Message;
                }
                finally
                {
                    if (rs.allDone != null)
                    {
                        rs.allDone.Set();
                    }
                }
            }
            else
            {
                BSyncDBLogger.error("ReceiveResponseCallback IsCompleted returns fasle");
                rs.response = null;
                rs.allDone.Set();
            }
        }

        private static void ReadCallBack(IAsyncResult asyncResult)
        {
            RequestState rs = (RequestState)asyncResult.AsyncState;
            Stream streamResponse = rs.streamResponse;

            try
            {
                int read = streamResponse.EndRead(asyncResult);

                if (read > 0)
                {
                    rs.responseDataOffset += read;

                    Log.d( "PHONEBACKUP_SRV", TAG + "ReadCallBack read =  " + read + " count = " + rs.responseDataOffset);

                    int readLen = rs.responseData.Length - rs.responseDataOffset;

                    if (readLen == 0)
                    {
                        streamResponse.Close();
                        rs.readDone.Set();
                    }
                    else
                    {
                        if( readLen > READ_STREAM_OPERATION_MAX_SIZE )
                        {
                            readLen = READ_STREAM_OPERATION_MAX_SIZE;
                        }

                        streamResponse.BeginRead(rs.responseData, rs.responseDataOffset, readLen, new AsyncCallback(ReadCallBack), rs);
                    }
                }
                else
                {
                    // Last part of file has been read
                    if (rs.responseData.Length > 1)
                    {
                        Log.d( "PHONEBACKUP_SRV", TAG + "ReadCallBack count =  " + rs.responseDataOffset + " " + rs.responseData);
                    }

                    if (streamResponse != null)
                    {
                        streamResponse.Close();
                        streamResponse.Dispose();
                        streamResponse = null;
                    }

                    rs.readDone.Set();
                }
            }
            catch (Exception e)
            {
                Log.e("PHONEBACKUP_SRV", TAG + "ReadCallBack - WebException =  " + e);

                if (streamResponse != null)
                {
                    streamResponse.Close();
                    streamResponse.Dispose();
                    streamResponse = null;
                }

                rs.readDone.Set();
            }
        }


        private static void GetRequestStreamCallback(IAsyncResult asynchronousResult)
        {
            try
            {

                RequestState rs = (RequestState)asynchronousResult.AsyncState;

                HttpWebRequest request = rs.request;

                if ((rs.requestData != null) && (rs.requestData.Length > 0))
                {
                    Stream postStream = request.EndGetRequestStream(asynchronousResult);

                    postStream.Write(rs.requestData, 0, rs.requestData.Length);

                    if (postStream != null)
                    {
                        postStream.Close();
                        postStream.Dispose();
                        postStream = null;
                    }
                }

                rs.requestData = null;

                request.BeginGetResponse(new AsyncCallback(ReceiveResponseCallback), rs);

            }
            catch (Exception e)
            {
                Log.e("PHONEBACKUP_SRV", TAG + "GetRequestStreamCallback - Exception : ", e);
                RequestState state = (RequestState)asynchronousResult.AsyncState;
                state.exceptionError = e.Message;
                if (state.allDone != null)
                {
                    state.allDone.Set();
                }
                
            }

        }

        private IsolatedStorageFileStream CreateLogFile(String desiredName)
        {
            IsolatedStorageFileStream fileStream = null;
            IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication();
            if (!userStore.DirectoryExists("phonebackup"))
            {
                userStore.CreateDirectory("phonebackup");
            }
            fileStream = userStore.OpenFile(Path.Combine("phonebackup", desiredName), FileMode.Create, FileAccess.Write);

            return fileStream;
        }

        protected internal override void logPacket(bool clientLog, int bytesRead, byte[] buffer)
        {
            try
            {
                IsolatedStorageFileStream outFileStream = CreateLogFile( clientLog ? "logClient" + _packetCounter : "logServeur" + _packetCounter );

                outFileStream.Write(buffer, 0, bytesRead);
                outFileStream.Close();
                outFileStream.Dispose();
            }
            catch (Exception e)
            {
                if (BAppConfig.DEBUG)
                {
                    BSyncDBLogger.error(e);
                }
            }
        }

    }
}
