/*
 * Plain implementation of ITransportParams that stores request settings and records the last
 * response state for a connection. A connection calls setupRequest before each attempt, which
 * clears the response code and loads stored cookies. It then calls setupAuthentication, which
 * writes an Authorization entry into the same header dictionary that getHeaders returns. After a
 * reply, setupResponse stores the status code and saves cookies through _cookiesManager. Most
 * other members only store and return values; allowRetryNow always refuses.
 */
using System;
using System.Collections.Generic;
using System.Text;
using com.tortatra.basis;
using com.tortatra.utils;

using Microsoft.Phone.Info;
using com.tortatra.app;

namespace com.tortatra.http
{
    public class BBasicTransportParams : ITransportParams
    {
        private const String TAG = "BBasicTransportParams - ";
        private const String LOG_TAG = "PHONEBACKUP";
        // values to manage
        public BCookiesManager _cookiesManager = new BCookiesManager();

        // configurable values
        private int _maxSize = -1;
        /// <summary>
        /// The size fields and _nMaxAuthAttempts start at -1 and are only stored and returned in
        /// this class.
        /// </summary>
        private int _maxSizeWifi = -1;
        private String _userAgent = BAbstractHttpConnection.DEFAULT_USER_AGENT;
        /// <summary>
        /// Timeouts are in milliseconds: 30 seconds to connect and 60 seconds for the socket unless
        /// set otherwise.
        /// </summary>
        private int _connectionTimeout = 30000;
        private int _connectionTimeoutWifi = 30000;
        private int _socketTimeout = 60000;
        private int _nMaxAuthAttempts = -1;

        private bool _cookiesEnabled;
        /// <summary>
        /// Defaults to 0, so in sendRequest a failed attempt is not retried: cpt becomes 1, which
        /// is greater than 0.
        /// </summary>
        private int _connectionRetries;
        private Dictionary<String, String> _headers;
        private int _retryDelay;
        private bool _proxyManagementEnabled;
        private String _contentType;
        private bool _allowEmptyResponse;
        private bool _forcePOST;
        private bool _forcePUT;
        private bool _requireResponseHeaders;
        private String _login;
        private String _password;
        private String _realm;
        private int _authenticationMode;
        /// <summary>
        /// Starts from BAppConfig.HTTP_COMPRESS. This flag decides both whether request bodies
        /// enter the gzip branch and whether Accept-Encoding gzip is sent.
        /// </summary>
        private bool _compression = BAppConfig.HTTP_COMPRESS;
        private int _transportMode;
        // outgoing values
        private Dictionary<String, String> _replyHeaders;
        /// <summary>
        /// Stays -1 until setupResponse stores a code, and is set back to -1 by setupRequest at the
        /// start of each attempt.
        /// </summary>
        private int _responseCode = -1;

        /// <summary>
        /// An empty dictionary is created here so that Basic authentication always has a header
        /// table to write into.
        /// </summary>
        public BBasicTransportParams()
        {            
            _headers = new Dictionary<String, String>();
        }

        public virtual bool CookiesEnabled
        {
            set
            {
                _cookiesEnabled = value;
            }
        }

        public virtual bool AllowEmptyResponse
        {
            set
            {
                _allowEmptyResponse = value;
            }
        }

        public virtual Dictionary<String, String> ResponseHeaders
        {
            get
            {
                return (_replyHeaders);
            }
            set
            {
                _replyHeaders = value;
            }
        }

        public virtual int ResponseCode
        {
            get
            {
                return (_responseCode);
            }
        }

        public virtual bool ForcePOST
        {
            get
            {
                return _forcePOST;
            }
        }

        public virtual bool ForcePUT
        {
            get
            {
                return _forcePUT;
            }
        }
        public virtual String Login
        {
            set
            {
                _login = value;
            }
        }
        public virtual String Password
        {
            set
            {
                _password = value;
            }
        }
        public virtual String Realm
        {
            set
            {
                _realm = value;
            }
        }
        public virtual int AuthenticationMode
        {
            set
            {
                _authenticationMode = value;
            }
        }

        // protected methods
        protected internal virtual String BasicAuthentication
        {
            get
            {
                // Credentials are produced only when both login and password are non-empty.
                // Otherwise null is returned and no Authorization header is set.
                if (_login != null && _login.Length > 0 &&
                    _password != null && _password.Length > 0)
                {
                    // Base64 encoding of "login:password", the form used by HTTP Basic
                    // authentication.
                    return (new String(SupportClass.ToCharArray(Base64.encodeBase64(SupportClass.ToByteArray(_login + ":" + _password)))));
                }

                return null;
            }
        }
        #region public methods setter/getter
        // public methods for setting values
        public static String getUserAgent(String a_AppName)
        {
            // Builds manufacturer/name/hardware version/firmware version/app name from the phone's
            // DeviceStatus, joined by "/".
            StringBuilder sb = new StringBuilder();

            sb.Append(DeviceStatus.DeviceManufacturer).Append("/").
                Append(DeviceStatus.DeviceName).Append("/").
                Append(DeviceStatus.DeviceHardwareVersion).Append("/").
                Append(DeviceStatus.DeviceFirmwareVersion).Append("/").
                Append(a_AppName);

            return sb.ToString();
        }

        public virtual void setConnectionRetries(int a_nRetries)
        {
            _connectionRetries = a_nRetries;
        }

        /// <summary>
        /// The dictionary is kept by reference, not copied. setupAuthentication may later add an
        /// "Authorization" entry to the caller's own dictionary.
        /// </summary>
        public virtual void setHeaders(Dictionary<String, String> a_Headers)
        {
            _headers = a_Headers;
        }

        public virtual void setMaxSize(int a_MaxSize)
        {
            _maxSize = a_MaxSize;
        }

        public virtual void setMaxSizeWifi(int a_MaxSizeWifi)
        {
            _maxSizeWifi = a_MaxSizeWifi;
        }

        public virtual void setRetryDelay(int a_RetryDelay)
        {
            _retryDelay = a_RetryDelay;
        }

        public virtual void setUserAgent(String a_UserAgent)
        {
            _userAgent = a_UserAgent;
        }

        public virtual void setProxyManagementEnabled(bool a_bEnabled)
        {
            _proxyManagementEnabled = a_bEnabled;
        }
        public virtual void setConnectionTimeout(int a_MilliSeconds)
        {
            _connectionTimeout = a_MilliSeconds;
        }

        public virtual void setConnectionTimeoutWifi(int a_MilliSecondsWifi)
        {
            _connectionTimeoutWifi = a_MilliSecondsWifi;
        }

        public virtual void setSocketTimeout(int a_MilliSecondsWifi)
        {
            _socketTimeout = a_MilliSecondsWifi;
        }

        public virtual void setContentType(String a_ContentType)
        {
            _contentType = a_ContentType;
        }
        #endregion public methods setter/getter

        #region implements ITransportParams
        /* REQUEST PARAMETERS */

        public virtual String getContentType()
        {
            return (_contentType);
        }

        public virtual int getConnectionTimeout()
        {
            return (_connectionTimeout);
        }

        public virtual int getConnectionTimeoutWifi()
        {
            return (_connectionTimeoutWifi);
        }

        public virtual int getSocketTimeout()
        {
            return (_socketTimeout);
        }

        public virtual bool areCookiesEnabled()
        {
            return (_cookiesEnabled);
        }

        public virtual int getConnectionRetries()
        {
            return (_connectionRetries);
        }

        public virtual Dictionary<String, String> getHeaders()
        {
            return (_headers);
        }

        public virtual int getMaxSize()
        {
            return (_maxSize);
        }

        public virtual int getMaxSizeWifi()
        {
            return (_maxSizeWifi);
        }

        public virtual int getRetryDelay()
        {
            return (_retryDelay);
        }

        public virtual String getUserAgent()
        {
            return (_userAgent);
        }

        public virtual bool isProxyManagementEnabled()
        {
            return (_proxyManagementEnabled);
        }

        public virtual bool allowsEmptyResponse()
        {
            return (_allowEmptyResponse);
        }

        public virtual void forcePOST()
        {
            _forcePOST = true;
        }

        public virtual void forcePUT()
        {
            _forcePUT = true;
        }

        public virtual void requireResponseHeaders(bool aRequire)
        {
            _requireResponseHeaders = aRequire;
        }

        public virtual bool requireResponseHeaders()
        {
            return _requireResponseHeaders;
        }

        /// <summary>
        /// Always refuses, so an authentication failure in sendRequest is rethrown instead of
        /// retried.
        /// </summary>
        public virtual bool allowRetryNow(Context aContext, Object aClient)
        {
            return (false);
        }

        public virtual void loadCookies(Context aContext)
        {
            _cookiesManager.deserializeCookies(aContext);
        }
        public virtual void saveCookies(Context aContext)
        {
            _cookiesManager.serializeCookies(aContext);
        }

        public virtual bool hasCookie(String aCookieName)
        {
            return _cookiesManager.hasCookie(aCookieName);
        }
        public virtual void removeAllCookies(Context aContext)
        {
            _cookiesManager.removeAllCookies(aContext, null);
        }

        /// <summary>
        /// Runs before every attempt, so a stale response code from an earlier try is never
        /// reported.
        /// </summary>
        public virtual void setupRequest(Context aContext, String aUrl)
        {
            _responseCode = -1;

            if (areCookiesEnabled())
            {
                loadCookies(aContext);
            }
        }

        /// <summary>
        /// Cookies are read from the response object first and then written out with saveCookies.
        /// The next setupRequest can then load them back.
        /// </summary>
        public virtual void setupResponse(Context aContext, Object aRepsonse, int a_ResponseCode)
        {
            _responseCode = a_ResponseCode;

            //save cookies
            if (areCookiesEnabled())
            {
                if (BAppConfig.DEBUG)
                {
                    Log.d(LOG_TAG, TAG + "setupResponse(): saving cookies");
                }

                _cookiesManager.getCookies(aContext, aRepsonse);
                saveCookies(aContext);
            }
        }

        public virtual void setupAuthentication(Context aContext, Object aClient)
        {
            // Any mode other than NONE, BASIC or DIGEST matches no case and adds nothing.
            switch (_authenticationMode)
            {
                case E_AUTHENTICATION_MODE.NONE:
                    {
                        break;
                    }

                case E_AUTHENTICATION_MODE.BASIC:
                    {
                        String sAuthentication = BasicAuthentication;

                        if (sAuthentication != null)
                        {
                            // The entry stays in _headers after this call. Later Basic setups
                            // overwrite it with the current credentials.
                            _headers["Authorization"] = "Basic " + sAuthentication;
                        }
                        else
                        {
                            if (BAppConfig.DEBUG)
                            {
                                Log.d(LOG_TAG, TAG + "setupAuthentication() - Basic: no credentials to send.");
                            }
                        }

                        break;
                    }

                case E_AUTHENTICATION_MODE.DIGEST:
                    {
                        // Digest mode only logs an error; the request goes out without
                        // credentials.
                        Log.e(LOG_TAG, TAG + "setupAuthentication(): Digest authentication NOT SUPPORTED.");
                        break;
                    }
            }
        }

        /// <summary>
        /// Applies the stored cookies to the client object given by the connection.
        /// </summary>
        public virtual void setCookies(Context aContext, Object aClient)
        {
            _cookiesManager.setCookies(aContext, aClient);
        }

        public virtual int getMaxAuthAttempts()
        {
            return _nMaxAuthAttempts;

        }

        public virtual void setMaxAuthAttempts(int aValue)
        {
            _nMaxAuthAttempts = aValue;
        }
        #endregion implements ITransportParams
        #region WM7
        public virtual bool isCompressionEnabled()
        {
            return _compression;
        }

        public virtual void setCompressionEnabled(bool a_Compression)
        {
            _compression = a_Compression;
        }

        public virtual int getTransportMode()
        {
            return _transportMode;
        }

        public virtual void setTransportMode(int a_Mode)
        {
            _transportMode = a_Mode;
        }
        #endregion
    }
}
