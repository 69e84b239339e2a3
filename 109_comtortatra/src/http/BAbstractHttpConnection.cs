/*
 * Base class for a sync HTTP client. It holds the per-connection state, builds request headers
 * from an ITransportParams, sends a POST inside a retry loop, and reads the reply stream into a
 * byte buffer. Subclasses supply the actual transport: send, addHTTPHeaderField,
 * closeHttpConnection, the Request object, and the buffer hooks getReadableBuffer and
 * setWritableBuffer. sendRequest resets the compression length and then loops over getNextUrl and
 * send. The loop ends when a result comes back, an error is rethrown, or stop() sets _stop.
 * readResponse is the helper that turns a reply stream into bytes and passes them to the subclass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using com.tortatra.sync.client.devices;
using com.tortatra.app;
using com.tortatra.basis;
using com.tortatra.utils;

namespace com.tortatra.http
{
    public abstract class BAbstractHttpConnection
    {
        private const string TAG = "BAbstractHttpConnection - ";
        private const string LOG_TAG = "PHONEBACKUP_SRV";
        //Constant values
        protected internal const string DEFAULT_CONTENT_TYPE = "application/vnd.syncml+wbxml";
        protected internal const string DEFAULT_USER_AGENT = "";
        /// <summary>
        /// Used only when _httpParams is null. A value of 1 allows two attempts in total before the
        /// error is rethrown.
        /// </summary>
        protected internal const int NUMBER_OF_RETRIES = 1;
        protected internal const string ENCODING_GZIP = "gzip";
        /// <summary>
        /// Bodies of 256 bytes or fewer never enter the compression branch of sendRequest.
        /// </summary>
        protected internal const long DEFAULT_SYNC_MIN_GZIP_BYTES = 256;
        protected internal const string HTTP_HEADER_FIELD_CONTENT_ENCODING = "Content-Encoding";
        /// <summary>
        /// The two x-vox headers carry the sent length and the uncompressed length. Which ones are
        /// written depends on _nUncompressPostLen in the HTTPHeaderFields setter.
        /// </summary>
        protected internal const string HTTP_HEADER_FIELD_X_VOX_COMPRESSED_LEN = "x-vox-compressed-len";
        protected internal const string HTTP_HEADER_FIELD_X_VOX_CONTENT_LENGTH = "x-vox-content-length";
        protected internal const string HTTP_HEADER_FIELD_USER_AGENT = "user-agent";
        protected internal const string HTTP_HEADER_FIELD_CONTENT_TYPE = "Content-Type";
        protected internal const string HTTP_HEADER_FIELD_ACCEPT_ENCODING = "Accept-Encoding";
        /// <summary>
        /// Fallback of 60000 ms, one minute. SocketTimeout returns it only when no transport params
        /// are set.
        /// </summary>
        private const int SOCKET_TIMEOUT = 1 * 60 * 1000;
        // Buffer size / read error marker
        private const int BUFFER_SIZE_ERROR = -1;
        // Exception types
        private const int NATIVE_HTTP_NO_DATA = 16;
        /// <summary>
        /// These codes are compared with BHttpException.ExceptionType. CLIENT_CLOSED_CONNECTION
        /// ends the retry loop at once. The two authentication codes are retried only if
        /// allowRetryNow agrees. NATIVE_HTTP_NO_DATA and HTTP_RESPONSE_CODE_INVALID are thrown for
        /// empty replies.
        /// </summary>
        private const int CLIENT_CLOSED_CONNECTION = 23;
        private const int NATIVE_HTTP_AUTHENTICATION_FAILED = 25;
        private const int NATIVE_HTTP_AUTHENTICATION_REQUIRED = 26;
        private const int HTTP_RESPONSE_CODE_INVALID = 27;
        //Members variables
        protected internal static int _msgId = 0;
        /// <summary>
        /// _context is handed to the transport params for cookies, authentication and retry
        /// decisions. The static _msgId above is shared by every connection and goes up by one per
        /// sendRequest call.
        /// </summary>
        protected internal com.tortatra.basis.Context _context = null;
        protected internal int _sizeSent = 0;
        protected internal int _sizeReceived = 0;
        protected internal string _syncType = null;
        protected internal bool _resume = false;
        protected internal bool _stop = false;
        protected internal string _contentType;
        protected internal ITransportParams _httpParams = null;
        /// <summary>
        /// A value of -1 means the body goes out as is. A positive value is the uncompressed length
        /// and switches the header setter to the gzip header set. sendRequest resets it to -1
        /// before each post, so a previous call's value never leaks into the next one.
        /// </summary>
        protected internal long _nUncompressPostLen = -1;
        /// <summary>
        /// When no params are passed, a default set is created with BTransportParamsFactory. This
        /// way the header setter and sendRequest have params to read.
        /// </summary>
        protected internal BAbstractHttpConnection(com.tortatra.basis.Context aContext, ITransportParams a_HttpParams)
        {
            _httpParams = a_HttpParams;
            _sizeSent = 0;
            _sizeReceived = 0;
            _context = aContext;

            if (_httpParams == null)
            {
                _httpParams = BTransportParamsFactory.create();
            }
        }

        public abstract byte[] Result { get; }
        protected internal virtual com.tortatra.basis.Context Context
        {
            get
            {
                return _context;
            }
        }
        public virtual ITransportParams HttpParams
        {
            set
            {
                _httpParams = value;
            }
        }
        public virtual int SizeReceived
        {
            get
            {
                return _sizeReceived;
            }
        }
        public virtual int SizeSent
        {
            get
            {
                return _sizeSent;
            }
        }
        /// <summary>
        /// The subclass's request object. It is passed to setCookies, setupAuthentication and
        /// allowRetryNow so the params can act on it.
        /// </summary>
        protected internal abstract object Request { get; }
        protected internal abstract void closeHttpConnection();
        public virtual string SyncType
        {
            set
            {
                _syncType = value;
            }
        }
        public virtual bool Resume
        {
            set
            {
                _resume = value;
            }
        }
        /// <summary>
        /// Milliseconds to sleep between retries in sendRequest. It is 0 here, so retries follow
        /// each other immediately unless a subclass overrides it.
        /// </summary>
        protected internal virtual int RetryDelay
        {
            get
            {
                return 0;
            }
        }
        protected internal virtual int AdaptativeDelay
        {
            get
            {
                return -1;
            }
        }
        /// <summary>
        /// Prefers the params' value, for example 60000 ms by default in BBasicTransportParams.
        /// Falls back to SOCKET_TIMEOUT only when no params are set.
        /// </summary>
        protected internal virtual int SocketTimeout
        {
            get
            {
                int socketTimeout = (_httpParams != null ? _httpParams.getSocketTimeout() : SOCKET_TIMEOUT);
                return socketTimeout;
            }
        }
        protected internal virtual bool ProxyManagementEnabled
        {
            get
            {
                return _httpParams != null ? _httpParams.isProxyManagementEnabled() : false;
            }
        }
        /// <summary>
        /// Setting this property writes all request headers through addHTTPHeaderField, and the
        /// assigned value is the length of the body as sent. Example: a 4000-byte body sent as 900
        /// gzip bytes gives x-vox-compressed-len 900, Content-Encoding gzip and
        /// x-vox-content-length 4000. A plain 4000-byte body gives only x-vox-content-length 4000.
        /// </summary>
        protected internal virtual int HTTPHeaderFields
        {
            set
            {
                //add header
                string sContentType = DEFAULT_CONTENT_TYPE;
                if (_nUncompressPostLen > 0)
                {
                    addHTTPHeaderField(HTTP_HEADER_FIELD_X_VOX_COMPRESSED_LEN, Convert.ToString(value));
                    addHTTPHeaderField(HTTP_HEADER_FIELD_CONTENT_ENCODING, ENCODING_GZIP);
                    addHTTPHeaderField(HTTP_HEADER_FIELD_X_VOX_CONTENT_LENGTH, Convert.ToString(_nUncompressPostLen));
                }
                else
                {
                    addHTTPHeaderField(HTTP_HEADER_FIELD_X_VOX_CONTENT_LENGTH, Convert.ToString(value));

                }
                // Additional header
                if (_httpParams != null)
                {
                    //add user agent
                    string userAgent = _httpParams.getUserAgent();
                    // With no user agent from the params, no user-agent header is added.
                    if (userAgent != null)
                    {
                        if (BAppConfig.DEBUG)
                        {
                            BSyncDBLogger.debug("setHTTPHeaderFields: User-Agent: " + userAgent);
                        }
                        addHTTPHeaderField(HTTP_HEADER_FIELD_USER_AGENT, userAgent);
                    }

                    //add cookies
                    if (_httpParams.areCookiesEnabled())
                    {
                        // Cookies and authentication are applied directly to the subclass's
                        // Request object rather than through addHTTPHeaderField.
                        _httpParams.setCookies(_context, Request);
                    }

                    //add authentication
                    _httpParams.setupAuthentication(_context, Request);

                    //add any additional headers
                    Dictionary<string, string> headers = _httpParams.getHeaders();

                    // The dictionary is read after setupAuthentication has run. So an
                    // Authorization entry that the params put into their own header dictionary, as
                    // BBasicTransportParams does in Basic mode, is sent by this loop.
                    if (headers != null)
                    {
                        if (headers.Count > 0)
                        {
                            foreach (KeyValuePair<string, string> entry in headers)
                            {
                                string key = entry.Key;
                                string val = entry.Value;

                                // An entry whose value is null is skipped, which lets a caller
                                // cancel a header by setting it to null.
                                if (val != null)
                                {
                                    if (BAppConfig.DEBUG)
                                    {
                                        BSyncDBLogger.debug("setHTTPHeaderFields: HTTP Header Field: " + key + "=" + val);
                                    }
                                    addHTTPHeaderField(key, val);
                                }
                                else
                                {
                                    if (BAppConfig.DEBUG)
                                    {
                                        BSyncDBLogger.debug("setHTTPHeaderFields: HTTP Header Field cancelled as key " + key + " is set to null");
                                    }
                                }
                            }
                        }
                    }

                    // A content type from the params replaces DEFAULT_CONTENT_TYPE.
                    if (_httpParams.getContentType() != null)
                    {
                        sContentType = _httpParams.getContentType();
                    }
                }

                // When TextUtils.isEmpty reports the chosen content type as empty, no Content-Type
                // header is sent.
                if (!TextUtils.isEmpty(sContentType))
                {
                    if (BAppConfig.DEBUG)
                    {
                        BSyncDBLogger.debug("setHTTPHeaderFields: Content-Type: " + sContentType);
                    }
                    addHTTPHeaderField(HTTP_HEADER_FIELD_CONTENT_TYPE, sContentType);
                }

                // Asks the server for gzip replies whenever the params have compression on,
                // independent of whether this body was compressed.
                if (_httpParams.isCompressionEnabled())
                {
                    // allow re-packaging
                    addHTTPHeaderField(HTTP_HEADER_FIELD_ACCEPT_ENCODING, ENCODING_GZIP);
                }
            }
        }
        public virtual void initConnection()
        {
        }
        /// <summary>
        /// Closes the transport first, then sets _stop so the loop in sendRequest returns 0 at its
        /// next check. Nothing here clears _stop, so later sendRequest calls on this object return
        /// 0 without sending.
        /// </summary>
        public virtual void stop()
        {
            closeHttpConnection();
            _stop = true;
        }
        protected internal virtual void onRequestSuccess()
        {
        }
        /// <summary>
        /// Hook that receives the retry count cpt (0 on the first try), so a subclass can pick a
        /// different URL per attempt. The base version always reuses the same URL.
        /// </summary>
        protected internal virtual string getNextUrl(string a_Url, int cpt)
        {
            return a_Url;
        }
        /// <summary>
        /// Shortcut that always asks send to read the response.
        /// </summary>
        public virtual int sendRequest(string a_Url, byte[] a_Data)
        {
            return sendRequest(a_Url, a_Data, true);
        }
        /// <summary>
        /// Connect and send a sync packet (HTTP POST). 
        /// The caller is responsible for gzipping the packet.
        /// </summary>
        public virtual int sendRequest(string a_Url, byte[] a_Data, bool a_ReadResponse)
        {
            string sUrl;
            int cpt = 0;
            int ret;

            _nUncompressPostLen = -1;
            if (_httpParams.isCompressionEnabled() && a_Data != null &&
                a_Data.Length > DEFAULT_SYNC_MIN_GZIP_BYTES)
            {
                // save original size for header
                byte[] zipBuffer = a_Data;
                if (BAppConfig.DEBUG)
                {
                    BSyncDBLogger.debug("sendRequest: gzip POST " + (zipBuffer == null ? "null" : a_Data.Length + " --> " + zipBuffer.Length));
                }

                if (zipBuffer != null && zipBuffer.Length < a_Data.Length)
                {
                    _nUncompressPostLen = a_Data.Length;
                    a_Data = zipBuffer;
                }
            }

            // Counted once per call, not once per attempt, so retries share the same message id.
            _msgId++;

            // Each pass is one attempt. Authentication retries go back here through continue
            // without increasing cpt.
            while (!_stop)
            {
                sUrl = getNextUrl(a_Url, cpt);

                // The device can add its own query parameters, and this is redone for every
                // attempt on the URL from getNextUrl.
                if (DeviceFactory.Instance != null)
                {
                    sUrl = DeviceFactory.Instance.addUrlParameters(sUrl, _httpParams);
                }

                if (_httpParams != null)
                {
                    /*
                     * Allows Client/User to modify Request (eg. to add Authentication headers).
                     */
                    _httpParams.setupRequest(_context, a_Url);
                }

                try
                {
                    // setup cookies, authentication, etc.
                    ret = send(sUrl, a_Data, a_ReadResponse);

                    // A return of 0 counts as an empty reply. Unless the params allow empty
                    // replies, it becomes a BHttpException with HTTP_RESPONSE_CODE_INVALID. That
                    // exception is caught by the handler below, so it is retried like any other
                    // transport error.
                    if (ret == 0)
                    {
                        // empty response
                        if (_httpParams == null || !_httpParams.allowsEmptyResponse())
                        {
                            BSyncDBLogger.error("received 0 bytes. Communication error.");
                            throw new BHttpException(HTTP_RESPONSE_CODE_INVALID,
                            "Empty server response.");
                        }
                    }

                    return ret;
                }
                catch (HttpRedirectException redireciton)
                {
                    // A redirect is rethrown immediately and never retried.
                    throw redireciton;
                }
                catch (BHttpException e)
                {
                    // barrier for authentication retry
                    if ((e.ExceptionType == NATIVE_HTTP_AUTHENTICATION_FAILED)
                        || (e.ExceptionType == NATIVE_HTTP_AUTHENTICATION_REQUIRED))
                    {
                        // Authentication errors do not use the retry counter. They repeat only
                        // while allowRetryNow returns true; BBasicTransportParams always returns
                        // false, so with it they are rethrown at once.
                        if (_httpParams != null && _httpParams.allowRetryNow(Context, Request))
                        {
                            continue;
                        }
                        else
                        {
                            // already tried. Escalate
                            throw e;
                        }
                    }

                    // Example: with getConnectionRetries() = 2, failures bring cpt to 1 and 2 and
                    // the request is retried. The third failure makes cpt 3, which is greater than
                    // 2, so the error is rethrown after three attempts in all.
                    cpt++;

                    if (_httpParams != null)
                    {
                        if (cpt > _httpParams.getConnectionRetries() ||
                            e.ExceptionType == CLIENT_CLOSED_CONNECTION)
                        {
                            throw e;
                        }
                    }
                    else
                    {
                        if (cpt > NUMBER_OF_RETRIES ||
                            e.ExceptionType == CLIENT_CLOSED_CONNECTION)
                        {
                            throw e;
                        }
                    }

                    if (BAppConfig.DEBUG)
                    {
                        BSyncDBLogger.error("redo = " + cpt);
                    }

                    // The wait comes from RetryDelay. Any exception from Thread.Sleep is only
                    // logged, so the loop still goes on to the next attempt.
                    try
                    {
                        Thread.Sleep(TimeSpan.FromMilliseconds(RetryDelay));
                    }
                    catch (Exception ex)
                    {
                        if (BAppConfig.DEBUG)
                        {
                            BSyncDBLogger.error(ex);
                        }
                    }
                }
                catch (IOException e)
                {
                    throw e;
                }
            }

            // Reached only when stop() has set _stop, either before the first attempt or between
            // retries.
            return 0;
        }
        /// <summary>
        /// Returns the number of reply bytes. sendRequest treats 0 as an empty reply.
        /// </summary>
        protected internal abstract int send(string a_Url, byte[] a_Data, bool a_ReadResponse);
        protected internal abstract void addHTTPHeaderField(string a_Name, string a_Value);

        /// <summary>
        /// Optional, Windows version does not use this,
        /// </summary>
        protected internal abstract byte[] getReadableBuffer(bool a_bNoError);
        /// <summary>
        /// Receives the buffer that readResponse filled, whether it is the caller's buffer or a new
        /// array, after a successful read.
        /// </summary>
        protected internal abstract void setWritableBuffer(bool a_bNoError, byte[] buffer);

        /// <summary>
        /// Optional version, Windows version does not use this,
        /// </summary>
        protected internal abstract void logPacket(bool clientLog, int bytesRead, byte[] buffer);

        public virtual System.IO.Stream uncompressResponseIfNeeded(System.IO.Stream a_Stream,
                                                                    string a_encoding)
        {

            if (a_Stream == null)
            {
                if (BAppConfig.DEBUG)
                {
                    BSyncDBLogger.debug("uncompressResponse: no input stream.");
                }
                return a_Stream;
            }


            if (a_encoding == null || a_encoding.IndexOf(ENCODING_GZIP) == -1)
            {
                if (BAppConfig.DEBUG)
                {
                    BSyncDBLogger.debug("uncompressResponse: response not in GZIP - " +
                                            ((a_encoding == null) ? "empty" : a_encoding));
                }

                return (a_Stream);
            }

            return (a_Stream);

        }

        /// <summary>
        /// Reads the reply into the caller's buffer if getReadableBuffer gives one, otherwise into
        /// a new array. It returns the bytes read and adds them to _sizeReceived. Exceptions thrown
        /// inside, including the no-data BHttpException, are logged and passed on to the caller.
        /// </summary>
        protected internal virtual int readResponse(System.IO.Stream input, int aLength, string aContentSize,
                                                    string aContentEncoding, bool a_bNoError)
        {
            int read = 0;
            int bytesRead = 0;
            int size = 0;
            byte[] local_Buffer;

            System.IO.Stream cin = null;

            // Let us know if caller has allocated a Read/Write buffer
            local_Buffer = getReadableBuffer(a_bNoError);

            try
            {
                // From here on, input is replaced by the stream that uncompressResponseIfNeeded
                // returns. So that stream is the one read and the one closed in finally.
                cin = uncompressResponseIfNeeded(input, aContentEncoding);
                // When aLength is -1 and the same stream came back, the length is parsed from
                // aContentSize. Example: -1 with "512" gives size 512. Text that Int32.Parse
                // rejects throws, and the catch below logs and rethrows it.
                size = aLength;
                /* WM7: The stream is already the unencrypted / unencoded stream. */
                if ((size == BUFFER_SIZE_ERROR) &&
                    (cin == input) && (!TextUtils.isEmpty(aContentSize)))
                {
                    size = Int32.Parse(aContentSize);
                }
                input = cin;
                // There are three paths. A known size with no caller buffer reads in chunks. A
                // caller buffer reads into that buffer. No size and no buffer copies the whole
                // stream.
                if (size > 0 || local_Buffer != null)
                {
                    read = 0;
                    bytesRead = 0;

                    if (BAppConfig.DEBUG)
                    {
                        Log.d(LOG_TAG, TAG + "readResponse len " + size);
                    }

                    if (local_Buffer == null)
                    {
                        // we have a length: read in chunks so the buffer only grows with the data received
                        using (System.IO.MemoryStream data = new System.IO.MemoryStream())
                        {
                            // Here size is always positive, so the chunk holds between 1 and 8192
                            // bytes. Example: size 20000 reads up to 8192, 8192 and 3616 bytes. A
                            // read of 0 (end of stream) stops early, and only the bytes already
                            // received are kept.
                            byte[] chunk = new byte[Math.Min(size, 8192)];
                            while (bytesRead < size)
                            {
                                read = input.Read(chunk, 0, Math.Min(chunk.Length, size - bytesRead));
                                if (BAppConfig.DEBUG)
                                {
                                    Log.d(LOG_TAG, TAG + "readResponse input.read " + read);
                                }
                                if (read > 0)
                                {
                                    data.Write(chunk, 0, read);
                                    bytesRead += read;
                                }
                                else
                                {
                                    // end of stream
                                    break;
                                }
                            }
                            local_Buffer = data.ToArray();
                        }
                    }
                    else
                    {
                        // The read never goes past the caller's buffer. Example: with a 4096-byte
                        // buffer, a size of 5000 is cut to 4096 and a size of -1 becomes 4096. A
                        // size of 0 reads nothing.
                        if (size > local_Buffer.Length)
                        {
                            Log.e(LOG_TAG, TAG + "BHttpConnection.send(): size received greater than max expected (" +
                                  size + ", " + local_Buffer.Length + ")");
                            size = local_Buffer.Length;
                        }
                        else
                        {
                            if (size == BUFFER_SIZE_ERROR)
                            {
                                size = local_Buffer.Length;
                            }
                        }

                        // read response in buffer
                        while (bytesRead < size && read != BUFFER_SIZE_ERROR)
                        {
                            read = input.Read(local_Buffer, bytesRead, size - bytesRead);
                            if (BAppConfig.DEBUG)
                            {
                                Log.d(LOG_TAG, TAG + "readResponse input.read " + read);
                            }
                            if (read > 0)
                            {
                                bytesRead += read;
                            }
                            else
                            {
                                // end of stream
                                break;
                            }
                        }
                    }

                    // The running total across calls; sizes are not reset here.
                    _sizeReceived += bytesRead;
                }
                else
                {
                    // we have no length use byte array output stream
                    if (input != null)
                    {
                        if (BAppConfig.DEBUG)
                        {
                            Log.d(LOG_TAG, TAG + "readResponse IoUtils.copy");
                        }
                        // Without a length, IoUtils.copy drains the stream to its end into memory.
                        // size and bytesRead then both equal the number of bytes copied.
                        using (System.IO.MemoryStream data = new System.IO.MemoryStream())
                        {
                            com.tortatra.tools.IoUtils.copy(input, data);
                            local_Buffer = data.ToArray();
                        }
                        size = local_Buffer.Length;
                        bytesRead = size;

                        if (BAppConfig.DEBUG)
                        {
                            Log.d(LOG_TAG, TAG + "readResponse IoUtils.copy len " + size);
                        }
                    }

                    // Also reached when input is null, because size stays at aLength in that case.
                    if (size <= 0)
                    {
                        if (BAppConfig.DEBUG)
                        {
                            Log.d(LOG_TAG, TAG + "We receive no data");
                        }

                        // The no-data error is thrown only when a_bNoError is set and the params
                        // do not allow empty replies. Otherwise the method returns 0.
                        if (a_bNoError)
                        {
                            // barrier
                            if ((_httpParams == null) || (!_httpParams.allowsEmptyResponse()))
                            {
                                throw new BHttpException(NATIVE_HTTP_NO_DATA,
                                    "No data");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The bare throw keeps the original exception and stack for the caller after
                // logging.
                Log.e(LOG_TAG, TAG + "BHttpConnection.send(): uncaught exception", e);
                throw;
            }
            finally
            {
                if (BAppConfig.DEBUG)
                {
                    Log.d(LOG_TAG, TAG + "BHttpConnection.send(): size received = " + size + ", bytesRead = " + bytesRead);
                }
                // release connection input
                if (input != null)
                {
                    // The stream is closed on both success and failure. A failure while closing is
                    // only logged, so it cannot hide the result or the original exception.
                    try
                    {
                        input.Close();
                    }
                    catch (IOException ioe)
                    {
                        Log.e(LOG_TAG, TAG + "IOException on inputStream.close().", ioe);
                    }
                    finally
                    {
                        input = null;
                    }
                }
                // uncompress is the caller's job
            }

            // assign if new buffer has been allocated.
            setWritableBuffer(a_bNoError, local_Buffer);

            // setWritableBuffer above runs only if no exception escaped the try. Packets are
            // logged only when LOG_HTTP_PACKETS is on and at least one byte arrived.
            if ((BAppConfig.LOG_HTTP_PACKETS) && (bytesRead > 0))
            {
                logPacket(false, bytesRead, local_Buffer);
            }
            // With a caller buffer this can be smaller than the buffer's length. Callers should
            // use this count, not the array length.
            return bytesRead;
        }
    }
}
